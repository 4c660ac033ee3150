/*
 * Exercises the ad manager through a booted game. Interstitials become available only after a
 * finished ride or enough fetches, and are shown when the player leaves the game-over panel. A
 * game-over ad reports its states one engine step later and lowers the saved throttle counter.
 * Premium and underage players get no ads. Results are read from the fake server's event log and
 * from the "ads" JSON file in the persistent data folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using Xunit;
using Object = UnityEngine.Object;

public class AdsTest : GameTest
{
    /// <summary>
    /// Reads the ad data back from disk on every call, so it reflects what was last written there.
    /// </summary>
    static int Throttle() { return JsonUtility.FromJson<AdData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "ads"))).postponeGameOverAd; }

    /// <summary>
    /// True when the fake server got an event of this type for the current player that carries a
    /// "tag" property equal to tag.
    /// </summary>
    static bool Logged(string type, string tag)
    {
        return server.events.Any(e => e.guid == GameManager.playerUuid.ToString() && e.type == type && e.properties.Any(p => p.key == "tag" && p.value == tag));
    }

    [Fact]
    public void InterstitialCountdownGameOverThrottleAndFetchAndShow()
    {
        var menu = Boot();
        // Two fetches alone do not make an interstitial available.
        for (int i = 0; i < 2; i++) AdManager.Fetch("interstitial");
        Assert.False(AdManager.IsAvailable("interstitial"));
        // The next ride's end fetches it, and leaving the game-over panel for the menu shows it.
        Tap(menu.worldPanel.transform, "Select");
        Tap(menu.carPanel.transform, "Select");
        Tap(menu.upgradePanel.transform, "Start");
        Engine.Run(2);
        var ui = Object.FindObjectOfType<UIScript>();
        Tap(ui.transform, "Pause");
        Tap(ui.pausePanel.transform, "GiveUp");
        Assert.True(AdManager.IsAvailable("interstitial"));
        Tap(ui.gameOverPanel.transform, "Menu");
        Assert.True(Logged("ad.show", "interstitial"));
        // After a show, two fetches again leave it unavailable, so the count starts over.
        for (int i = 0; i < 2; i++) AdManager.Fetch("interstitial");
        Assert.False(AdManager.IsAvailable("interstitial"));

        AdManager.Fetch("game-over");
        var states = new System.Collections.Generic.List<AdManager.State>();
        // Show reports nothing synchronously; Completed and then Hide arrive on the next engine
        // step.
        AdManager.Show("game-over", states.Add);
        Assert.Empty(states);
        Engine.Step();
        Assert.Equal(new[] { AdManager.State.Completed, AdManager.State.Hide }, states);
        Assert.True(Logged("ad.completed", "game-over"));
        // The throttle reads 4 after the completed game-over ad, and 3 after a restart and one
        // more fetch.
        Assert.Equal(4, Throttle());

        AdManager.FetchAndShow("bonus");
        Assert.True(Logged("ad.show", "bonus"));

        Restart();
        AdManager.Fetch("game-over");
        Assert.Equal(3, Throttle());
        // Premium keeps interstitials unavailable even after three fetches.
        GameManagerImpl.SetPremium();
        for (int i = 0; i < 3; i++) AdManager.Fetch("interstitial");
        Assert.False(AdManager.IsAvailable("interstitial"));
    }

    [Fact]
    public void NothingForAnUnderagePlayer()
    {
        // With the Game Center local user flagged underage, neither fetch path makes an ad
        // available and Show never calls back.
        Social.Active = new GameCenterPlatform();
        ((LocalUser)Social.localUser).underage = true;
        Boot();
        AdManager.Fetch("game-over");
        Assert.False(Heyzap.HZIncentivizedAd.IsAvailable("game-over"));
        Heyzap.HZIncentivizedAd.Fetch("refuel");
        bool called = false;
        AdManager.Show("refuel", s => called = true);
        Assert.False(AdManager.IsAvailable("refuel") || called);
    }
}
