/*
 * Runs against the fake GameServer. Each new player gets its own persistent data folder and a
 * Facebook identity. The tests cover remote configuration and a player number on login, device
 * registration, ride reports and boards, event shapes, per-world native leaderboards, the friends
 * board with invite and photos, the one-time inviter reward, and defaults when the server cannot
 * be reached.
 */
using System;
using System.Linq;
using System.Text.Json;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ServerTest : GameTest
{
    static string Me => GameManager.playerUuid.ToString();
    static string NewId => Guid.NewGuid().ToString();
    /// <summary>
    /// The board for the second world, "mountains".
    /// </summary>
    static LeaderboardScript Board => Object.FindObjectsOfType<LeaderboardScript>().First(b => b.world == "mountains");
    /// <summary>
    /// IncludeFields makes public fields part of the comparison.
    /// </summary>
    static string Json(object o) => JsonSerializer.Serialize(o, new JsonSerializerOptions { IncludeFields = true });

    // Starts a new player on its own data folder, with the Facebook user id (signed out).
    static LeaderboardScript Start(string id, string name = null)
    {
        // With the token cleared the player starts signed out, so Login uses the fake Facebook
        // user set next.
        AccessToken.CurrentAccessToken = null;
        FacebookUser.id = id;
        FacebookUser.firstName = name ?? id;
        // Appending "+" gives each call a distinct data folder, so Restart opens a brand-new
        // profile. A test can save the path to return to an earlier player.
        Application.persistentDataPath += "+";
        Restart();
        return Board;
    }

    [Fact]
    public void ANewPlayerGetsANumberTheServersConfigurationAndItsRideTopsTheBoard()
    {
        // The configuration is replaced right after login, so the assert proves the client kept
        // the one it got at login.
        var config = server.configuration = new GameServer.Configuration { freeGift = 9, coolDownInterval = 60 };
        string id = NewId;
        Tap(Start(id), "Login");
        server.configuration = new GameServer.Configuration();
        Assert.Equal(Json(config), Json(ServerManager.RemoteConfiguration));
        var menu = Object.FindObjectOfType<MenuScript>();
        Tap(menu.canvas, "SettingsButton");
        Assert.True(GameManagerImpl.PlayerData.playerId > 0);
        Assert.Equal("Player ID: " + GameManagerImpl.PlayerData.playerId, Find<Text>("PlayerId").text);
        Assert.Contains(server.devices, d => d.guid == Me && d.userId == OneSignal.userId && d.pushToken == OneSignal.pushToken);
        Tap(menu.worldPanel.transform, "Select");
        Tap(menu.carPanel.transform, "Select");
        Tap(menu.upgradePanel.transform, "Start");
        Engine.Run(2);
        // 401 is past the terrain end, so the ride finishes at 600 m.
        Scenes.Reach(401);
        Engine.Run(4);
        var ride = server.rides.Last();
        Assert.Equal(Me + " easyone rusty finish 600", string.Join(" ", ride.guid, ride.world, ride.vehicle, ride.reason, ride.meters));
        Assert.Equal(id, server.Board("easyone")[0].id);
    }

    [Fact]
    public void EventsReachTheServerInTheirThreeFormsWithTheGuid()
    {
        var menu = Boot();
        GameManagerImpl.PlayerData.temperatures["rusty"] = new[] { 10L, GameManagerImpl.instance.GetTimestamp() };
        Tap(menu.worldPanel.transform, "Select");
        Tap(menu.carPanel.transform, "Select");
        Tap(menu.overheatedScript, "WatchAd");
        // Flattens each event to "type:value key=value …" so events with and without properties
        // compare as plain strings.
        var sent = server.events.Where(e => e.guid == Me).Select(e => e.type + ":" + e.value + string.Concat(e.properties?.Select(p => " " + p.key + "=" + p.value) ?? new string[0])).ToList();
        Assert.Contains("freeGift.available:0", sent);
        Assert.Contains("overheated.show:0 vehicle=rusty", sent);
        Assert.Contains("ad.show:0 tag=cool-down format=rewarded network=heyzap", sent);
    }

    [Fact]
    public void TheLeaderboardShownIsTheSelectedWorlds()
    {
        var menu = Boot();
        Tap(menu.worldPanel.transform, "Leaderboard");
        // With the local platform one native board is shown. On Android with Play Games, the shown
        // board is the selected world's.
        Assert.Equal(1, ((Local)Social.Active).leaderboardsShown);
        Application.platform = RuntimePlatform.Android;
        Application.installerName = "com.android.vending";
        menu = Restart();
        Tap(menu.worldPanel.transform, "Leaderboard");
        Assert.Equal("easyone", PlayGamesPlatform.Instance.shownLeaderboard);
        Input.Tap(KeyCode.RightArrow);
        Engine.Run(0.5f);
        Tap(menu.worldPanel.transform, "Leaderboard");
        Assert.Equal("mountains", PlayGamesPlatform.Instance.shownLeaderboard);
    }

    [Fact]
    public void TheFriendsBoardConnectsInvitesAndShowsTheTopThreeWithPictures()
    {
        var board = Start(NewId);
        Engine.Step();
        Assert.True(board.connectPrompt.activeSelf);
        // Login connects first; afterwards the button reads INVITE and the invite prompt shows.
        Tap(board, "Login");
        Engine.Step();
        Assert.True(board.invitePrompt.activeSelf);
        Assert.Equal("INVITE", board.loginButton.GetComponentInChildren<Text>().text);
        // Four players finish mountains with 100 to 400 m. The first is already logged in, and
        // each later one starts and logs in.
        for (int meters = 100; meters <= 400; meters += 100)
        {
            if (meters > 100) Tap(board = Start(NewId), "Login");
            // The ride is sent straight through the server manager instead of being played.
            ServerManager.instance.SendRide(GameManager.playerUuid, "mountains", "rusty", new[] { 1, 1, 1, 1 }, "finish", meters, 0, 60);
        }
        Engine.Step();
        var top = server.Board("mountains");
        for (int i = 0; i < 3; i++)
        {
            var row = board.rows[i].GetComponentInChildren<LeaderboardRowScript>();
            // Each row's position, name and "meters m" must match the server board in order, and
            // each has a photo sprite.
            Assert.Equal(i + 1 + top[i].name + top[i].meters + "m", row.positionText.text + row.nameText.text + row.scoreText.text);
            Assert.NotNull(row.photoImage.sprite);
        }
    }

    [Fact]
    public void AnInvitedFriendsConnectingRewardsTheInviterOnce()
    {
        string friend = NewId;
        FacebookUser.friends = new[] { friend };
        var board = Start(NewId);
        Tap(board, "Login");
        // The first tap connects and the second sends the invite to the friend listed above.
        Tap(board, "Login");
        string inviter = Application.persistentDataPath;
        Tap(Start(friend, "Bob"), "Login");
        // Returns to the inviter's folder so the restart loads the inviter.
        Application.persistentDataPath = inviter;
        var menu = Restart();
        Assert.True(menu.friendRewardPanel.activeSelf);
        Assert.Equal("BOB HAS JOINED!", menu.friendRewardTitleText.text);
        // 15 plus a 50-jam reward gives 65. The next restart shows no panel and credits nothing
        // more.
        Assert.Equal(65, GameManager.jams);
        Assert.False(Restart().friendRewardPanel.activeSelf);
        Assert.Equal(65, GameManager.jams);
    }

    [Fact]
    public void WithoutTheServerANewRunHoldsTheDefaults()
    {
        Boot();
        // After the reset, the url of a stopped server is registered so every request fails.
        Engine.Reset();
        var stopped = new GameServer();
        stopped.Stop();
        Scenes.Register(stopped.url);
        var menu = Boot();
        Tap(menu.freeGiftButton, "FreeGift");
        // Without the server the gift is 3 jams, the cool-down interval 600 and the ad reward
        // probability 0.2.
        Assert.Equal("3", Find<Text>("Jams", menu.dailyGift.transform).text);
        var c = ServerManager.RemoteConfiguration;
        Assert.Equal((600, 0.2f), (c.coolDownInterval, c.adsGameOverRewardProbability));
    }
}
