using System;
using System.IO;
using Steamworks;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a new session of the engine stand-in on its own PlayerPrefs file.
public abstract class GameTest : IDisposable
{
    protected readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

    protected GameTest()
    {
        Host.EchoLog = false;
        SteamHost.User = null;
        Restart();
    }

    // A new session on the same PlayerPrefs file (and the same signed-in Steam user), as when the game starts again.
    protected void Restart()
    {
        string user = SteamHost.User;
        SteamHost.Reset();
        SteamHost.User = user;
        Host.Reset(PrefsPath);
        GamePad.Reset();
        Host.ExecutionOrder.Clear();
        Host.ExecutionOrder.Add(typeof(Xbox360ControllerManagerScript));
        Host.ExecutionOrder.Add(typeof(GameManagerScript));
        Host.ExecutionOrder.Add(typeof(GameplayManagerScript));
    }

    protected static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i + 1 < fields.Length; i += 2) Host.SetField(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    protected static T Make<T>(string name, params object[] fields) where T : Component
    {
        return Add<T>(new GameObject(name), fields);
    }

    // How many pooled particles of a folder are playing.
    protected static int Playing(Transform folder)
    {
        int n = 0;
        for (int i = 0; i < folder.childCount; i++) if (folder.GetChild(i).gameObject.activeSelf) n++;
        return n;
    }

    // An obstacle tagged "Obstacle" touches the ship, then goes.
    protected static void Hit(PlayerShipControlScript ship)
    {
        GameObject wall = new GameObject("Wall");
        wall.tag = "Obstacle";
        ship.SendMessage("OnTriggerEnter", wall.AddComponent<BoxCollider>());
        UnityEngine.Object.DestroyImmediate(wall);
    }

    public void Dispose()
    {
        Host.Reset(null);
        foreach (string file in new string[] { PrefsPath, PrefsPath + ".leaderboards" })
            if (File.Exists(file)) File.Delete(file);
    }
}
