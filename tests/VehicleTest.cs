/*
 * Checks the car panel after a world is chosen. The default car opens four upgrades at tier 1
 * priced 1000. The next car is locked, must be paid for before its own upgrades appear, and stays
 * selected after a Restart.
 */
using UnityEngine;
using Xunit;

public class VehicleTest : GameTest
{
    [Fact]
    public void AChosenVehicleOpensItsUpgrades()
    {
        var menu = Boot();
        Tap(menu.worldPanel.transform, "Select");
        Tap(menu.carPanel.transform, "Select");
        Assert.True(menu.upgradePanel.activeSelf);
        Assert.Equal(new[] { "Engine", "Suspension", "Tires", "4x4" }, System.Array.ConvertAll(menu.upgradeScripts, u => u.nameText.text));
        Assert.All(menu.upgradeScripts, u => Assert.Equal("1/10", u.levelText.text));
        Assert.All(menu.upgradeScripts, u => Assert.Equal("1000", u.priceText.text));
        Assert.Equal(new Vector2(200, 100), menu.vehiclePreviewImage.rectTransform.sizeDelta);
    }

    [Fact]
    public void ALockedVehicleIsBoughtWithItsOwnPartsAndTiersAndRemembered()
    {
        var menu = Boot();
        Tap(menu.worldPanel.transform, "Select");
        Input.Tap(KeyCode.RightArrow);
        Engine.Run(0.5f);
        Tap(menu.carPanel.transform, "Select");
        // With too few coins, the Select tap opens the converter instead of buying, and the
        // converter shows 4 jams.
        Assert.Equal("4", menu.converterScript.jamsText.text);
        Tap(menu.converterScript, "Close");

        GameManagerImpl.PlayerData.temperatures["oldjohnny"] = new long[] { 9, System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
        // 2500 plus 12500 gives 15000, and the balance of 0 after Select shows the car took all of
        // it.
        GameManager.AddCoins(12500);
        Tap(menu.carPanel.transform, "Select");
        Assert.Equal(0, GameManager.coins);
        Assert.Equal("oldjohnny", GameManager.vehicle.identifier);
        // This car's fourth part and its engine price of 2000 differ from the first car's, which
        // shows its own upgrade table is loaded.
        Assert.Equal("Fuel Tank", menu.upgradeScripts[3].nameText.text);
        Assert.Equal("2000", menu.upgradeScripts[0].priceText.text);

        menu = Restart();
        Tap(menu.worldPanel.transform, "Select");
        Assert.Equal("oldjohnny", menu.carPanel.GetComponentInChildren<ScrollRectScript>().GetSelected().identifier);
    }
}
