/*
 * Plays rides on the first world with the rusty car. It covers running out of fuel and a head
 * crash, pause and resume, refuelling by ad or by jams, giving up, the game-over ad reward, and
 * reaching the finish. The checks cover the title, meters, saved best and total distances, banked
 * coins, heat, the posted score and the ride the server received.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

public class RideTest : GameTest
{
    /// <summary>
    /// With no menu it boots a new profile and picks the first world and car; otherwise it only
    /// presses Start. Two seconds of running let the ride scene load.
    /// </summary>
    static UIScript Start(MenuScript menu = null)
    {
        if (!menu)
        {
            menu = Boot();
            Tap(menu.worldPanel.transform, "Select");
            Tap(menu.carPanel.transform, "Select");
        }
        Tap(menu.upgradePanel.transform, "Start");
        Engine.Run(2);
        return Object.FindObjectOfType<UIScript>();
    }

    static PlayerData Data { get { return GameManagerImpl.PlayerData; } }

    [Fact]
    public void ARideEndsOutOfFuelThenWasted()
    {
        // Android with this installer makes the Play Games score post checkable below.
        Application.platform = RuntimePlatform.Android;
        Application.installerName = "com.android.vending";
        var ui = Start();
        // Pointer down with no matching up keeps the gas held.
        Scenes.Pointer(ui.transform.Find("Gas"), ExecuteEvents.pointerDownHandler);
        Engine.Run(1);
        Scenes.Reach(50);
        Engine.Run(22);
        int coins = int.Parse(ui.coinsText.text);
        Assert.True(coins > 0);
        // The low-fuel warning is up and some coins have been collected.
        Assert.True(ui.fuelLowWarning.activeSelf);
        Scenes.Reach(61);
        Engine.Run(20);
        // The ride is still going here and ends within the next 9 seconds.
        Assert.False(ui.gameOverPanel.activeSelf);
        Engine.Run(9);
        Assert.Equal("OUT OF FUEL", ui.titleText.text);
        Assert.Equal("91 m", ui.gameOverMetersText.text);
        // All the coins shown during the ride are banked on top of the initial 2500.
        Assert.Equal(2500 + coins, GameManager.coins);
        Assert.Equal(91, Data.bestDistances["easyone"]);
        Assert.Equal(91, Data.bestDistances["easyone-rusty"]);
        Assert.Equal(91, Data.totalDistances["rusty"]);
        var ride = server.rides.Last(r => r.guid == GameManager.playerUuid.ToString());
        Assert.Equal(("easyone", "rusty", "fuel", 91, coins), (ride.world, ride.vehicle, ride.reason, ride.meters, ride.coins));
        // Heat reads 1 after the first ride and 2 once the second has started.
        Assert.Equal(1, GameManagerImpl.instance.GetTemperature("rusty")[0]);
        Assert.Contains(("easyone", 91L), GooglePlayGames.PlayGamesPlatform.Instance.scores);

        Tap(ui.gameOverPanel.transform, "Menu");
        Engine.Run(2);
        ui = Start(Object.FindObjectOfType<MenuScript>());
        Assert.Equal(2, GameManagerImpl.instance.GetTemperature("rusty")[0]);
        // A head collision ends the ride as WASTED, and the best distance stays 91.
        Object.FindObjectOfType<HeadCollisionScript>().SendMessage("OnCollisionEnter2D", new Collision2D());
        Engine.Run(4);
        Assert.Equal("WASTED", ui.titleText.text);
        Assert.Equal(91, Data.bestDistances["easyone"]);
        Assert.Equal(1, GameManagerImpl.instance.GetTemperature("rusty")[0]);
        // Both rides reached the server.
        Assert.Equal(2, server.rides.Count(r => r.guid == GameManager.playerUuid.ToString()));
    }

    [Fact]
    public void PauseRefuelGiveUpAndTheGameOverReward()
    {
        var ui = Start();
        Tap(ui.transform, "Pause");
        // Pausing stops time and switches the mixer to the "paused" snapshot.
        Assert.True(ui.pausePanel.activeSelf && Time.timeScale == 0);
        Assert.Equal("paused", Object.FindObjectOfType<AudioManagerImpl>().audioMixer.activeSnapshot.name);
        Tap(ui.pausePanel.transform, "Resume");
        Assert.True(!ui.pausePanel.activeSelf && Time.timeScale == 1);
        // Press, release, then press again: the rear motor is on after the second press.
        Input.Press(KeyCode.RightArrow);
        Engine.Run(0.1f);
        Input.Release(KeyCode.RightArrow);
        Engine.Run(0.1f);
        Input.Press(KeyCode.RightArrow);
        Engine.Run(0.1f);
        Assert.True(Find<HingeJoint2D>("axel_rear").useMotor);
        Engine.Run(20);
        // At about 20 s the refuel ad is not offered yet; by 23 s it can be tapped.
        Assert.False(ui.refuelAdButton.gameObject.activeSelf);
        Engine.Run(3);
        Tap(ui.transform, "RefuelAd");
        Engine.Step();
        Assert.False(ui.fuelLowWarning.activeSelf);
        Engine.Run(23);
        // When fuel runs low the second time the ad button stays hidden, which leaves the jam
        // refuel.
        Assert.False(ui.refuelAdButton.gameObject.activeSelf);
        Tap(ui.transform, "RefuelJams");
        Engine.Step();
        Assert.False(ui.fuelLowWarning.activeSelf);
        // The jam refuel costs 5: 15 - 5 = 10.
        Assert.Equal(10, GameManager.jams);
        Tap(ui.transform, "Pause");
        Tap(ui.pausePanel.transform, "GiveUp");
        Assert.Equal("YOU GAVE UP", ui.titleText.text);
        // Pause does nothing once the game-over panel is up.
        Tap(ui.transform, "Pause");
        Assert.False(ui.pausePanel.activeSelf);
        Tap(ui.gameOverPanel.transform, "WatchAd");
        // The game-over ad adds 7500 coins and hides its button.
        Assert.Equal(2500 + 7500, GameManager.coins);
        Assert.False(ui.gameOverAdButton.gameObject.activeSelf);
        Tap(ui.gameOverPanel.transform, "Menu");
        Engine.Run(2);
        Assert.True(Scenes.Loaded("Main"));
    }

    [Fact]
    public void NoRefuelWithoutJamsAndTheFinishHoldsTheCamera()
    {
        var ui = Start();
        // 15 - 11 leaves 4 jams, fewer than the 5 a refuel costs, so the refuel fails and the
        // warning stays.
        GameManagerImpl.SpendJams(11);
        Input.Press(KeyCode.RightArrow);
        Engine.Run(23);
        Tap(ui.transform, "RefuelJams");
        Engine.Step();
        Assert.True(ui.fuelLowWarning.activeSelf && GameManager.jams == 4);
        // Finishing shows 600 m, and the camera holds at x = 400.
        Scenes.Reach(420);
        Engine.Run(4);
        Assert.Equal("FINISHED", ui.titleText.text);
        Assert.Equal("600 m", ui.gameOverMetersText.text);
        Assert.Equal(400, Object.FindObjectOfType<CameraScript>().transform.position.x);
    }
}
