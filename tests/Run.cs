using System.Security.Cryptography;
using System.Text.Json;
using SyneLix;
using UnityEngine;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the launcher as the start makes it, in a home of its own, against the server
/// stand-in that stubs/run.sh starts on SERVER_DATA.
/// </summary>
public sealed class Run : IDisposable
{
    private static readonly string Data = Environment.GetEnvironmentVariable("SERVER_DATA");
    private SceneContext _context;

    public Run()
    {
        var home = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("HOME", home);
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
    }

    public static string Game => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DalmeVan", "DalmeVanWindows");

    /// <summary>
    /// The release the server answers; with a folder, a game that notes its version when started,
    /// and as many megabytes of filler as asked.
    /// </summary>
    public static void Release(string version, bool folder = true, bool force = false, string notes = "Fixes.", int megabytes = 0)
    {
        File.WriteAllText(Path.Combine(Data, "release.json"), JsonSerializer.Serialize(new Dictionary<string, object>
        {
            ["version"] = version, ["force_update"] = force, ["message"] = "Out now.", ["release_notes"] = notes
        }));
        if (!folder) return;
        var game = Path.Combine(Data, version, "DalmeVanWindows");
        WriteGame(game, version);
        File.WriteAllBytes(Path.Combine(game, "filler"), RandomNumberGenerator.GetBytes(megabytes * 1024 * 1024));
    }

    /// <summary>
    /// A game already installed where the launcher starts it, with its version stored.
    /// </summary>
    public static void Install(string version)
    {
        WriteGame(Game, version);
        var repository = new Repository();
        repository.LauncherData.AppVersion = version;
        repository.Save();
    }

    private static void WriteGame(string folder, string version)
    {
        Directory.CreateDirectory(folder);
        var game = Path.Combine(folder, "DalmeVan.exe");
        File.WriteAllText(game, $"#!/bin/sh\necho {version} > \"$(dirname \"$0\")/started\"\n");
        File.SetUnixFileMode(game, (UnixFileMode)0b111_101_101);
    }

    /// <summary>
    /// The shipped settings, as the start loads them.
    /// </summary>
    public static ServerConfig Settings()
    {
        var config = ScriptableObject.CreateInstance<ServerConfig>();
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("ServerConfig").text, config);
        return config;
    }

    /// <summary>
    /// Loads the scene and runs its installer, with settings overwritten by the given JSON.
    /// </summary>
    public DI.Installers.MainInstaller Start(string settings = "{}")
    {
        var config = Settings();
        JsonUtility.FromJsonOverwrite(settings, config);
        var installer = Scene.Load(config);
        _context = new SceneContext(installer);
        return installer;
    }

    public static bool Shows(string text, double seconds = 10) => PlayerLoop.RunUntil(() => PlayerLoop.Screen.Contains(text), seconds);

    public static void Click(string button) => PlayerLoop.Click(button);

    /// <summary>
    /// The version of the game that was started, once the launcher has quit; null if none.
    /// </summary>
    public static string Started()
    {
        var note = Path.Combine(Game, "started");
        PlayerLoop.RunUntil(() => PlayerLoop.Quitting && File.Exists(note), 5);
        return PlayerLoop.Quitting && File.Exists(note) ? File.ReadAllText(note).Trim() : null;
    }

    public void Dispose() => _context?.Dispose();
}
