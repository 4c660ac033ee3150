/*
 * Exercises vehicle heat, stored as [level, timestamp]. The level drops by one per
 * coolDownInterval elapsed since the timestamp. A car at level 10 opens the overheated dialog,
 * which lowers the level by one for jams or for an ad.
 */
#pragma warning disable 612
using Xunit;

public class HeatTest : GameTest
{
    [Fact]
    public void HeatCoolsOneStepPerIntervalAndByJamsOrTheAd()
    {
        var menu = Boot();
        var game = GameManagerImpl.instance;
        var heat = game.playerData.temperatures;
        long now = game.GetTimestamp(), step = server.configuration.coolDownInterval;
        // Less than one interval has passed, so the pair is unchanged.
        heat["rusty"] = new[] { 3, now - step + 5 };
        Assert.Equal(new[] { 3, now - step + 5 }, game.GetTemperature("rusty"));
        // Two intervals plus 10 s take level 3 to 1. The timestamp moves forward by whole
        // intervals only, keeping the 10 s remainder.
        heat["rusty"] = new[] { 3, now - 2 * step - 10 };
        Assert.Equal(new[] { 1, now - 10 }, game.GetTemperature("rusty"));
        // Three intervals cool level 3 to zero, and the pair reads back as all zeros.
        heat["rusty"] = new[] { 3, now - 3 * step };
        Assert.Equal(new long[2], game.GetTemperature("rusty"));

        Tap(menu.worldPanel.transform, "Select");
        var dialog = menu.overheatedScript;
        heat["rusty"] = new[] { 10, now };
        Tap(menu.carPanel.transform, "Select");
        // Cooling costs 4 jams here: 15 - 4 = 11.
        Assert.Equal("4", dialog.jamsText.text);
        Tap(dialog, "UseJams");
        Assert.Equal(11, GameManager.jams);
        Assert.Equal(9, game.GetTemperature("rusty")[0]);
        Assert.False(dialog.gameObject.activeSelf);
        Assert.True(menu.upgradePanel.activeSelf);

        Tap(menu.upgradePanel.transform, "Back");
        heat["rusty"] = new[] { 10, now };
        Tap(menu.carPanel.transform, "Select");
        Assert.True(dialog.watchAdButton.gameObject.activeSelf);
        Tap(dialog, "WatchAd");
        // The ad path gives the same one-level drop and leaves jams at 11.
        Assert.Equal(11, GameManager.jams);
        Assert.Equal(9, game.GetTemperature("rusty")[0]);
        Assert.True(menu.upgradePanel.activeSelf);
    }
}
