using System.IO;
using Data.Models;

public class Repository : RepositoryBase<LauncherData>
{
    private static string LauncherDataPath => Path.Combine(Helpers.PersistentDataPath, "RepoFiles", "LauncherData.json");

    /// <summary>
    /// Read once when the repository is made; a new one when nothing was saved yet.
    /// </summary>
    public LauncherData LauncherData { get; }

    public Repository()
    {
        LauncherData = Read<LauncherData>(LauncherDataPath) ?? new LauncherData();
    }

    public void Save()
    {
        Write(LauncherData, LauncherDataPath);
    }
}
