/*
 * Checks one upgrade's purchase flow: the first Plus takes 1000 coins and leaves 1500, stepping
 * down and back up costs nothing, and buying stops at tier 10.
 */
using Xunit;

public class UpgradeTest : GameTest
{
    [Fact]
    public void AnUpgradeIsBoughtAtItsTierPriceReEquippedForFreeAndStopsAtTheMaximum()
    {
        var menu = Boot();
        Tap(menu.worldPanel.transform, "Select");
        Tap(menu.carPanel.transform, "Select");
        var part = menu.upgradeScripts[1];
        Tap(part, "Plus");
        Assert.Equal(1500, GameManager.coins);
        Assert.Equal("2/10", part.levelText.text);
        Assert.Equal("2000", part.priceText.text);
        Tap(part, "Minus");
        Assert.Equal("1/10", part.levelText.text);
        Assert.Equal("FREE", part.priceText.text);
        Tap(part, "Plus");
        Assert.Equal(1500, GameManager.coins);
        Assert.Equal("2000", part.priceText.text);

        // This brings the balance to 45500. Eight paid tiers, 3 to 10, must together cost exactly
        // 44000, because the ninth tap hits MAX, leaves 1500 and opens no converter.
        GameManager.AddCoins(44000);
        for (int i = 0; i < 9; i++) Tap(part, "Plus");
        Assert.Equal("10/10", part.levelText.text);
        Assert.Equal("MAX", part.priceText.text);
        Assert.Equal(1500, GameManager.coins);
        Assert.False(menu.converterScript.gameObject.activeSelf);
    }
}
