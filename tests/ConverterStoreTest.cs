/*
 * Covers buying the second world without enough jams. The converter either trades coins for the
 * missing jams and retries the purchase, or, when coins are short, opens the store. In the store
 * only paid purchases credit jams, premium persists across a restart, and a paid jam pack
 * completes the pending world purchase.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ConverterStoreTest : GameTest
{
    /// <summary>
    /// Adds the given deltas to the initial 15 jams and 2500 coins, scrolls the carousel right to
    /// the next world, selects it, and asks the converter to convert.
    /// </summary>
    static MenuScript BuyMountains(int coins, int jams)
    {
        var menu = Boot();
        GameManager.AddCoins(coins);
        GameManager.AddJams(jams);
        Input.Tap(KeyCode.RightArrow);
        Engine.Run(0.5f);
        Tap(menu.worldPanel.transform, "Select");
        Tap(menu.converterScript, "Convert");
        return menu;
    }

    [Fact]
    public void TheConverterConvertsTheShortfallAndRetriesThePurchase()
    {
        // With 5000 coins the converter shows 4 missing jams; after converting, jams read 11 and
        // all coins are spent.
        var menu = BuyMountains(2500, 0);
        Assert.Equal("4", menu.converterScript.jamsText.text);
        Assert.Equal(11, GameManager.jams);
        Assert.Equal(0, GameManager.coins);
        Assert.False(menu.converterScript.gameObject.activeSelf);
        Assert.True(menu.carPanel.activeSelf);
        Assert.Equal("mountains", GameManager.world.identifier);
    }

    [Fact]
    public void TooFewJamsOpenTheStoreThatCreditsOnlyPaidPurchasesKeepsPremiumAndCompletesTheWait()
    {
        // -15 leaves zero jams, so converting opens the store.
        var menu = BuyMountains(0, -15);
        var store = menu.converterScript.storeScript;
        Assert.True(store.gameObject.activeSelf);
        // Without PayNextPurchase the purchase is not paid, so nothing is credited and the store
        // stays open.
        Tap(store, "jams_small");
        Assert.Equal(0, GameManager.jams);
        Assert.True(store.gameObject.activeSelf);

        UnityPurchasing.PayNextPurchase();
        Tap(store, "premium");
        Assert.True(GameManagerImpl.premium);
        Assert.Equal(0, GameManager.jams);
        Assert.True(store.gameObject.activeSelf);

        UnityPurchasing.PayNextPurchase();
        Tap(store, "jams_small");
        Assert.Equal(15, GameManager.jams);
        // The paid pack finishes the world purchase, leaving 15 jams and 1250 coins and returning
        // to the car panel.
        Assert.Equal(1250, GameManager.coins);
        Assert.False(store.gameObject.activeSelf);
        Assert.False(menu.converterScript.gameObject.activeSelf);
        Assert.True(menu.carPanel.activeSelf);
        Restart();
        Assert.True(GameManagerImpl.premium);
    }
}
