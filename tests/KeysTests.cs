/*
 * Checks keyboard routing. Escape goes to the topmost panel that takes it, and with no taker it
 * opens a quit prompt that Return confirms. Arrow keys and Return drive the world carousel, which
 * does not move past its first item.
 */
using UnityEngine;
using Xunit;

public class KeysTests : GameTest
{
    [Fact]
    public void TheTopmostPanelTakesTheKeyAndEscapeWithNoTakerAsksToQuit()
    {
        var menu = Boot();
        var modal = ModalPanel.instance;

        Input.Tap(KeyCode.Escape);
        Engine.Step();
        Assert.True(modal.panelGameObject.activeSelf);
        Assert.Equal("Do you want\nto quit the game?", modal.messageText.text);

        // Return triggers the yes action of the open prompt, which requests quit.
        Input.Tap(KeyCode.Return);
        Engine.Step();
        Assert.True(Application.quitRequested);

        // The converter, above the world panel, takes Escape through its keyboard button, which clicks Close.
        Application.quitRequested = false;
        // The quit prompt is hidden by hand so it is no longer the topmost taker.
        modal.panelGameObject.SetActive(false);
        menu.converterScript.gameObject.SetActive(true);
        Input.Tap(KeyCode.Escape);
        Engine.Step();
        Assert.False(menu.converterScript.gameObject.activeSelf);
        Assert.False(modal.panelGameObject.activeSelf);
    }

    [Fact]
    public void TheCarouselStopsAtItsFirstItemAndReturnSelects()
    {
        var menu = Boot();
        var carousel = menu.worldPanel.GetComponentInChildren<ScrollRectScript>();

        // Left on the first world stays on it.
        Input.Tap(KeyCode.LeftArrow);
        Engine.Run(0.5f);
        Assert.Equal("easyone", carousel.GetSelected().identifier);
        Input.Tap(KeyCode.Return);
        Engine.Run(0.5f);
        Assert.Equal("easyone", GameManager.world.identifier);
        Assert.True(menu.carPanel.activeSelf);
    }
}
