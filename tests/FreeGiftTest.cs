/*
 * Claims the free gift, doubles it with an ad, checks that a notification is scheduled four hours
 * ahead, and follows the countdown. Rewinding the saved claim timestamp makes the gift free again.
 */
using System;
using UnityEngine;
using Xunit;

public class FreeGiftTest : GameTest
{
    [Fact]
    public void TheGiftIsFreeWhenDueDoubledByTheAdAndCountsDownToTheNext()
    {
        var menu = Boot();
        var gift = menu.dailyGift.transform;
        Assert.Equal("FREE", menu.freeGiftText.text);
        Tap(menu.freeGiftButton, "FreeGift");
        Assert.Equal("5", Find<UnityEngine.UI.Text>("Jams", gift).text);
        Tap(gift, "Double");
        Assert.Equal("10", Find<UnityEngine.UI.Text>("Jams", gift).text);
        int sent = OneSignal.notifications.Count;
        Tap(gift, "Close");
        // 15 initial jams plus the doubled 10 gives 25.
        Assert.Equal(25, GameManager.jams);
        var due = DateTime.Parse((string)OneSignal.notifications[sent]["send_after"]).ToUniversalTime();
        // 14400 seconds, with slack for time spent in the test; the countdown reads 4:00:00, or
        // 3:59:59 if a second has passed.
        Assert.InRange((due - DateTime.UtcNow).TotalSeconds, 14397, 14401);
        Assert.Contains(menu.freeGiftText.text, new[] { "4:00:00", "3:59:59" });
        Tap(menu.freeGiftButton, "FreeGift");
        Assert.False(menu.dailyGift.activeSelf);
        // Moving the claim back by 14400 - 3725 leaves 3725 seconds, shown as 1:02:05. Another
        // 3725 makes the gift due.
        GameManagerImpl.PlayerData.lastFreeGiftTimestamp -= 14400 - 3725;
        Engine.Step();
        Assert.Contains(menu.freeGiftText.text, new[] { "1:02:05", "1:02:04" });
        GameManagerImpl.PlayerData.lastFreeGiftTimestamp -= 3725;
        Engine.Step();
        Assert.Equal("FREE", menu.freeGiftText.text);
        Assert.True(menu.freeGiftButton.interactable);
    }
}
