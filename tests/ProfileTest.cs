/*
 * Checks profile persistence. A save, compared as JSON, reloads unchanged after a restart. A
 * truncated file, or one holding another serialized type, gives a new profile with a new uuid and
 * default balances. Upgrade levels saved under the legacy vehicle key carry over once.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class ProfileTest : GameTest
{
    /// <summary>
    /// IncludeFields makes System.Text.Json serialize public fields, which it otherwise skips.
    /// </summary>
    static string Json => JsonSerializer.Serialize(GameManagerImpl.PlayerData, new JsonSerializerOptions { IncludeFields = true });
    static int[] Levels => GameManagerImpl.PlayerData.availableUpgradeLevels["oldjohnny"];

    [Fact]
    public void ASaveReloadsAfterARestart()
    {
        var menu = Boot();
        Tap(menu.worldPanel.transform, "Select");
        Tap(menu.carPanel.transform, "Select");
        Tap(menu.upgradeScripts[0], "Plus");
        string saved = Json;
        // One Plus on the first upgrade makes the rusty levels [2,1,1,1].
        Assert.Contains("\"rusty\":[2,1,1,1]", saved);
        Restart();
        Assert.Equal(saved, Json);
    }

    [Fact]
    public void ADamagedSaveOrOneOfAnotherTypeGivesANewProfile()
    {
        Boot();
        var old = GameManager.playerUuid;
        GameManager.AddJams(5);
        string path = Utility.DataFilePath("data");
        var bytes = File.ReadAllBytes(path);
        // Half the bytes makes the file unreadable; that is the null pass. The AdData pass then
        // writes a readable file of the wrong type with BinaryFormatter.
        File.WriteAllBytes(path, bytes[..(bytes.Length / 2)]);
        foreach (var other in new object[] { null, new AdData() })
        {
            if (other != null) using (var file = File.Create(path)) new BinaryFormatter().Serialize(file, other);
            Restart();
            Assert.NotEqual(old, GameManager.playerUuid);
            // The new profile has 15 jams and 2500 coins; the 5 added jams are lost.
            Assert.Equal((15, 2500), (GameManager.jams, GameManager.coins));
        }
    }

    [Fact]
    public void TheLegacyVehicleNameCarriesItsLevelsOverOnce()
    {
        Boot();
        // "oldjohny", spelled with one n, is the legacy key; its levels are read back under
        // "oldjohnny".
        GameManagerImpl.PlayerData.unlockedVehicles.Add("oldjohny");
        GameManagerImpl.PlayerData.availableUpgradeLevels["oldjohny"] = new[] { 3, 2, 4, 1 };
        GameManagerImpl.instance.Save();
        var menu = Restart();
        Assert.Equal(new[] { 3, 2, 4, 1 }, Levels);
        Tap(menu.worldPanel.transform, "Select");
        Input.Tap(KeyCode.RightArrow);
        Engine.Run(0.5f);
        Tap(menu.carPanel.transform, "Select");
        Tap(menu.upgradeScripts[3], "Plus");
        Restart();
        // Only the fourth level rose, so the legacy entry did not overwrite the levels again on
        // the next restart.
        Assert.Equal(new[] { 3, 2, 4, 2 }, Levels);
    }
}
