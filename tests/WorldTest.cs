/*
 * Walks a priced world from locked to owned. With too few coins, Select opens the converter. With
 * enough coins, Select spends them and moves to the car panel, and Restart must keep the world
 * selected and owned.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTest : GameTest
{
    [Fact]
    public void APricedWorldIsBoughtWithCoinsOrOpensTheConverterAndIsRemembered()
    {
        var menu = Boot();
        var panel = menu.worldPanel.transform;
        Input.Tap(KeyCode.RightArrow);
        Engine.Run(0.5f);
        Assert.Equal("20000", Find<Text>("Select", panel).text);
        Tap(panel, "Select");
        Assert.True(menu.converterScript.gameObject.activeSelf);
        Assert.Equal("5", menu.converterScript.jamsText.text);
        Assert.Equal(2500, GameManager.coins);
        Tap(menu.converterScript, "Close");

        // 2500 plus 17500 equals the 20000 price shown on the button, so the purchase leaves 0.
        GameManager.AddCoins(17500);
        Tap(panel, "Select");
        Assert.Equal(0, GameManager.coins);
        Assert.True(menu.carPanel.activeSelf);
        Assert.False(menu.worldPanel.activeSelf);
        Assert.Equal("mountains", GameManager.world.identifier);
        Assert.False(panel.GetComponentsInChildren<WorldScript>(true)[1].lockIcon.activeSelf);

        menu = Restart();
        Assert.Equal("mountains", PlayerPrefs.GetString("last_world"));
        Assert.Equal("mountains", menu.worldPanel.GetComponentInChildren<ScrollRectScript>().GetSelected().identifier);
        // Once the world is owned, its button reads PLAY instead of a price.
        Assert.Equal("PLAY", Find<Text>("Select", menu.worldPanel.transform).text);
        Assert.Equal(0, GameManager.coins);
    }
}
