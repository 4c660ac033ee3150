/*
 * Boots into the main scene and checks that each manager exists exactly once and that a new
 * profile starts with the configured jams and coins, which the menu shows.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BootTest : GameTest
{
    [Fact]
    public void ManagersComeUpOnceAndTheMenuOpensOnANewProfile()
    {
        var menu = Boot();

        Assert.True(Scenes.Loaded("Main"));
        Assert.NotNull(menu);
        Assert.Single(Object.FindObjectsOfType<ServerManager>());
        Assert.Single(Object.FindObjectsOfType<StoreManager>());
        Assert.Single(Object.FindObjectsOfType<AdManager>());
        Assert.Single(Object.FindObjectsOfType<AudioManagerImpl>());
        Assert.Single(Object.FindObjectsOfType<NotificationManagerImpl>());
        Assert.Single(Object.FindObjectsOfType<GameManagerImpl>());
        Assert.Equal(GameManager.settings.jamsInitial, GameManager.jams);
        Assert.Equal(GameManager.settings.coinsInitial, GameManager.coins);
        // The label shows the initial jam count, 15 with the default settings.
        Assert.Equal("15", menu.jamsText.text);
    }
}
