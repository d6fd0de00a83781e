/*
 * Generic JSON persistence base. Write and Read serialize objects to files with Json.NET, and
 * ReadResource loads JSON from Resources. Before touching files, Write and Read make sure a
 * RepoFiles folder exists under the persistent data path.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class RepositoryBase <T> where T: class, new()
{
    public virtual void Write<U>(U obj, string path)
    {
        InitFolders();

        var json = JsonConvert.SerializeObject(obj);
        File.WriteAllText(path, json);
    }

    /// <summary>
    /// A missing file returns default, which is null for reference types.
    /// </summary>
    public virtual U Read<U>(string path)
    {
        InitFolders();

        if (File.Exists(path))
        {
            var authInfo = File.ReadAllText(path);

            return JsonConvert.DeserializeObject<U>(authInfo);
        }

        return default;
    }

    /// <summary>
    /// path is a Resources path without extension; a missing asset returns default.
    /// </summary>
    public virtual U ReadResource<U>(string path)
    {
        var jsonTextFile = Resources.Load<TextAsset>(path);

        if (jsonTextFile != null)
        {
            return JsonConvert.DeserializeObject<U>(jsonTextFile.text);
        }

        return default;
    }

    private void InitFolders()
    {
        var path = Path.Combine(Helpers.PersistentDataPath, "RepoFiles");

        // Created only when absent, so repeated calls cost one existence check.
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }
}
