// Stand-in for the lzip plug-in: unpacks a zip archive with System.IO.Compression.
using System.IO;
using System.IO.Compression;

public static class lzip
{
    /// <summary>
    /// Unpacks every entry into outPath, counting them in progress[0]; 1 on success, -1 when the
    /// archive is corrupt.
    /// </summary>
    public static int decompress_File(string zipArchive, string outPath, int[] progress)
    {
        try
        {
            using var archive = ZipFile.OpenRead(zipArchive);
            archive.ExtractToDirectory(outPath, true);
            progress[0] = archive.Entries.Count;
            return 1;
        }
        catch (InvalidDataException)
        {
            return -1;
        }
    }
}
