// The engine player's part: loads the settings asset, loads the scene, runs its installer as the
// scene context does, then the frame loop until the launcher quits. A line on standard input names
// a button on the screen to click.
using System;
using System.Threading;
using SyneLix;
using UnityEngine;
using Zenject;

public static class Program
{
    public static void Main()
    {
        var config = ScriptableObject.CreateInstance<ServerConfig>();
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("ServerConfig").text, config);

        using var context = new SceneContext(Scene.Load(config));
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
            {
                var name = line.Trim();
                PlayerLoop.Post(() => PlayerLoop.Click(name));
            }
        }) { IsBackground = true }.Start();
        PlayerLoop.Run();
    }
}
