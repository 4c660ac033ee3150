/*
 * Runs one scripted session from start to finish. It clears the saved data folder, resets the
 * engine and registers the built scenes against a local GameServer. Then it alternates simulated
 * key presses, taps and pointer events with runs of frames, printing the texts the game shows
 * after each step. It returns 0 when the engine recorded no exceptions and 1 otherwise, so the
 * whole session doubles as a check.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part (the server, the data folder, the first scene, the frames) and one
/// session as a player would, printing what the game shows at each step.
/// </summary>
public static class Program
{
    /// <summary>
    /// First throws when no loaded component of type T has that name, so a label or button missing
    /// from a built scene ends the run with an exception instead of printing a blank.
    /// </summary>
    static T Find<T>(string name) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    static void Frames(float seconds) { Engine.Run(seconds); }

    static string Shown(string name) { return Find<Text>(name).text; }

    public static int Main()
    {
        var server = new GameServer();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "hill-game-example");
        // Deleting the folder first means nothing saved by an earlier run is read back, so the
        // figures printed for the menu start from what the game sets up on a fresh install.
        if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
        // Reset comes before Register because Register builds the prefabs anew and the scene
        // builders read those fields.
        Engine.Reset();
        Scenes.Register(server.url);

        // Only Loader is loaded by name; the menu's MenuScript must exist after these two seconds
        // of frames, or every later use of menu fails.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Loader");
        Frames(2);
        var menu = Object.FindObjectOfType<MenuScript>();
        Console.WriteLine("Menu open: jams " + Shown("Jams") + ", coins " + Shown("Coins") + ", player number " + GameManagerImpl.PlayerData.playerId);

        // The world carousel: arrow to the priced world and back, then select the free one.
        Input.Tap(KeyCode.RightArrow);
        Frames(0.5f);
        Console.WriteLine("World shown: " + Find<Text>("Select").text);
        Input.Tap(KeyCode.LeftArrow);
        Frames(0.5f);
        Input.Tap(KeyCode.Return);
        Frames(0.5f);
        Console.WriteLine("World chosen: " + GameManager.world.identifier);

        // Buttons are found by their object names, which Scenes.Click also writes into their
        // caption Text; First throws if the panel holds no such button.
        Scenes.Tap(menu.carPanel.GetComponentsInChildren<Button>().First(b => b.name == "Select"));
        Frames(0.5f);
        Console.WriteLine("Vehicle chosen: " + GameManager.vehicle.identifier);
        Scenes.Tap(menu.upgradeScripts[0].GetComponentsInChildren<Button>().First(b => b.name == "Plus"));
        Frames(0.2f);
        Console.WriteLine("Upgrades: " + string.Join(", ", menu.upgradeScripts.Select(u => u.nameText.text + " " + u.levelText.text)) + "; coins " + Shown("Coins"));

        Scenes.Tap(menu.upgradePanel.GetComponentsInChildren<Button>().First(b => b.name == "Start"));
        Frames(2);
        var ui = Object.FindObjectOfType<UIScript>();
        Console.WriteLine("Ride in " + SceneName() + ", best so far " + GameManagerImpl.instance.GetBestDistance() + " m");

        // The gas pedal held; the car moves 4 units a second and the physics sends the pickups it reaches.
        var gas = ui.transform.Find("Gas");
        Scenes.Pointer(gas, ExecuteEvents.pointerDownHandler);
        float x = 0;
        // Stops at the game-over panel or after 120 seconds of level time, whichever comes first,
        // so a ride that never ends cannot keep the program running.
        while (!ui.gameOverPanel.activeSelf && Time.timeSinceLevelLoad < 120)
        {
            Frames(0.1f);
            // While ui.go is false the car stays where it is; from the first go frame on, x grows
            // by 0.4 per step.
            if (ui.go) Scenes.Reach(x += 0.4f);
        }
        // Sends the matching pointer-up, so the trigger's release entry runs GoPressed(false).
        Scenes.Pointer(gas, ExecuteEvents.pointerUpHandler);
        Console.WriteLine("Game over: " + ui.titleText.text + ", " + ui.gameOverMetersText.text + ", coins " + ui.gameOverCoinsText.text);

        Scenes.Tap(ui.gameOverPanel.GetComponentsInChildren<Button>().First(b => b.name == "Menu"));
        Frames(2);
        Console.WriteLine("Back in the menu: coins " + Shown("Coins") + ", best distance " + GameManagerImpl.instance.GetBestDistance() + " m, rides on the server " + server.rides.Count);

        // Counted before Engine.Reset and server.Stop, so only exceptions raised during the
        // session decide the exit code.
        int errors = Engine.exceptions.Count;
        Engine.Reset();
        server.Stop();
        Console.WriteLine(errors == 0 ? "Session ended." : "Session ended with " + errors + " errors.");
        return errors == 0 ? 0 : 1;
    }

    static string SceneName() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
}
