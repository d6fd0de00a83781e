/*
 * Static utilities. It provides Unity data paths and extension methods that return copies of Unity
 * structs with one component changed. It also holds JSON helpers that write files or read from
 * Resources and the persistent data folder.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class Helpers
{
    /// <summary>
    /// When IsEditor is false this is Application.dataPath; otherwise "/Assets" is stripped to get
    /// the project root. IsEditor returns false here, so the first branch is taken.
    /// </summary>
    public static string DataPath {
        get
        {
            if (IsEditor() == false)
            {
                return Application.dataPath;
            }

            return Application.dataPath.Replace("/Assets", "");
        }
    }

    public static string PersistentDataPath => Application.persistentDataPath;

    public static bool IsEditor() => false;

    #region Extension Methods
    /// <summary>
    /// Color and the vector types are structs, so these return a new value that the caller must
    /// assign, as in pos = pos.SetX(0).
    /// </summary>
    public static Color SetAlpha(this Color color, float value)
    {
        return new Color(color.r, color.g, color.b, value);
    } 

    public static Vector2 SetX(this Vector2 vec, float x) => new Vector2(x, vec.y);

    public static Vector2 SetY(this Vector2 vec, float y) => new Vector2(vec.x, y);

    public static Vector3 SetX(this Vector3 vec, float x) => new Vector3(x, vec.y, vec.z);
    
    public static Vector3 SetY(this Vector3 vec, float y) => new Vector3(vec.x, y, vec.z);

    public static Vector3 SetZ(this Vector3 vec, float z) => new Vector3(vec.x, vec.y, z);
    
    /// <summary>
    /// Components are set raw, without normalizing the quaternion.
    /// </summary>
    public static Quaternion SetX(this Quaternion quaternion, float x) => new Quaternion(x, quaternion.y, quaternion.z, quaternion.w);
    
    public static Quaternion SetY(this Quaternion quaternion, float y) => new Quaternion(quaternion.x, y, quaternion.z, quaternion.w);
    
    public static Quaternion SetZ(this Quaternion quaternion, float z) => new Quaternion(quaternion.x, quaternion.y, z, quaternion.w);
    
    public static Quaternion SetW(this Quaternion quaternion, float w) => new Quaternion(quaternion.x, quaternion.y, quaternion.z, w);

    #endregion

    /// <summary>
    /// Overwrites any existing file at path.
    /// </summary>
    public static void SaveData<T>(T data, string path)
    {
        var json = JsonConvert.SerializeObject(data);
        File.WriteAllText(path, json);
    }

    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Empties the folder but keeps it, and subfolders are removed recursively; a missing folder is
    /// a no-op.
    /// </summary>
    public static void DeleteFilesFromFolder(string path)
    {
        if (!Directory.Exists(path))
            return;

        var directoryInfo = new DirectoryInfo(path);
        
        foreach (FileInfo file in directoryInfo.GetFiles()) file.Delete(); 
        foreach (DirectoryInfo subDirectory in directoryInfo.GetDirectories()) subDirectory.Delete(true);
    }

    public static T LoadData<T>(string path)
    {
        // Turns an asset path into a Resources path, e.g. "Assets/Resources/Config/app.json"
        // becomes "Config/app"; default is returned when no asset is found.
        var textAsset = Resources.Load<TextAsset>(path.Replace("Assets/Resources/", "").Replace(".json", ""));

        if (textAsset != null)
        {
            var result = JsonConvert.DeserializeObject<T>(textAsset.text);

            return result;
        }

        return default;
    }

    public static T LoadPersistentData<T>(string path)
    {
        // path is relative to the persistent data folder; a missing file yields default rather
        // than an exception.
        path = Path.Combine(Application.persistentDataPath, path);

        if (File.Exists(path))
        {
            var authInfo = File.ReadAllText(path);

            return JsonConvert.DeserializeObject<T>(authInfo);
        }

        return default;
    }
}
