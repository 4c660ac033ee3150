/*
 * Drives the star rating with pointer events. Hovering lights the stars up to the hovered one, and
 * release sends a "rate.rated" event and marks this version rated. A high enough rating asks for a
 * store review and opens the store that matches the installer. A low rating does not ask, and an
 * older rated version makes the stars ask again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

public class RatingTest : GameTest
{
    /// <summary>
    /// Star objects are named Star0 and up, so i is zero-based.
    /// </summary>
    static void Star<T>(int i, ExecuteEvents.EventFunction<T> e) where T : IEventSystemHandler => Scenes.Pointer(Find<StarScript>("Star" + i), e);
    static int Lit => Object.FindObjectsOfType<StarScript>().Count(s => s.highlighted);
    static int Rated => server.events.Count(e => e.type == "rate.rated" && e.guid == GameManager.playerUuid.ToString());

    static void Rate(int i)
    {
        Star(i, ExecuteEvents.pointerEnterHandler);
        Star(i, ExecuteEvents.pointerDownHandler);
        // Pressing star i lights i + 1 stars.
        Assert.Equal(i + 1, Lit);
        Star(i, ExecuteEvents.pointerUpHandler);
        // The short run lets the release finish.
        Engine.Run(0.1f);
    }

    [Fact]
    public void ARatingAtTheThresholdAsksForAPlayStoreReview()
    {
        var menu = Boot();
        // Buying and selecting the second world brings the stars on screen.
        GameManager.AddCoins(15000);
        Tap(menu.worldPanel.transform, "Select");
        Input.Tap(KeyCode.RightArrow);
        Engine.Run(0.5f);
        Tap(menu.carPanel.transform, "Select");
        // Index 3 is four stars, which asks for a review.
        Rate(3);
        Assert.Equal(1, Rated);
        Assert.True(GameManager.isVersionRated);
        Assert.Equal("Could you rate the game\nin Google Play store too?", ModalPanel.instance.messageText.text);
        Tap(ModalPanel.instance, "Yes");
        Assert.StartsWith("https://play.google.com/", Application.openedURLs.Single());
    }

    [Fact]
    public void ANewVersionAsksAgainAndOnlyAHighRatingAsksForAReview()
    {
        Boot();
        // Setting only ratedGame does not count as rating this version, so the stars are still
        // offered after the restart.
        GameManagerImpl.PlayerData.ratedGame = true;
        GameManagerImpl.instance.Save();
        Restart();
        Star(4, ExecuteEvents.pointerEnterHandler);
        // Hovering the fifth star lights all five, and leaving it lights none.
        Assert.Equal(5, Lit);
        Star(4, ExecuteEvents.pointerExitHandler);
        Assert.Equal(0, Lit);
        // Three stars marks the version rated but opens no prompt.
        Rate(2);
        Assert.True(GameManager.isVersionRated);
        Assert.False(ModalPanel.instance.panelGameObject.activeSelf);
        Application.platform = RuntimePlatform.Android;
        Application.installerName = "com.amazon.venezia";
        // An older lastRatedVersion makes the current version unrated again.
        GameManagerImpl.PlayerData.lastRatedVersion = "0.9";
        GameManagerImpl.instance.Save();
        Restart();
        // Four stars now asks for the store that matches the installer name set above.
        Rate(4);
        Assert.Equal("Could you rate the game\non Amazon too?", ModalPanel.instance.messageText.text);
        Tap(ModalPanel.instance, "Yes");
        Assert.StartsWith("amzn://", Application.openedURLs.Single());
    }
}
