using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine afresh on its own data folder, with the example's scenes and one server for all.
/// Disposing fails the test when the game logged an exception.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected static readonly GameServer server = new GameServer();

    protected GameTest()
    {
        Engine.Reset();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.installerName = null;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "hill-game-tests", Guid.NewGuid().ToString());
        Scenes.Register(server.url);
    }

    public void Dispose()
    {
        var errors = Engine.exceptions.ToList();
        Engine.Reset();
        Assert.Empty(errors);
    }

    /// <summary>Starts the game as the engine does and waits for the menu.</summary>
    protected static MenuScript Boot()
    {
        SceneManager.LoadScene("Loader");
        Engine.Run(2);
        return Object.FindObjectOfType<MenuScript>();
    }

    /// <summary>Quits and starts again on the same data folder.</summary>
    protected static MenuScript Restart()
    {
        string path = Application.persistentDataPath;
        Engine.Reset();
        Application.persistentDataPath = path;
        Scenes.Register(server.url);
        return Boot();
    }

    protected static T Find<T>(string name, Component under = null) where T : Component
    {
        return (under ? under.GetComponentsInChildren<T>(true) : Object.FindObjectsOfType<T>()).First(c => c.name == name);
    }

    /// <summary>Taps the named button under the component and lets a frame pass.</summary>
    protected static void Tap(Component under, string button)
    {
        Scenes.Tap(Find<Button>(button, under));
        Engine.Step();
    }
}
