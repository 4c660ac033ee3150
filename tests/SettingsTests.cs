/*
 * Drives the menu and in-game UI through Boot, named button taps and engine steps, then checks the
 * settings screen, the ride's dials and the menu camera. Each test starts from its own Boot call
 * and reaches its screen by tapping, then reads the resulting UI text and transforms.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : GameTest
{
    [Fact]
    public void SettingsShowTheVersionAndChangeTheQuality()
    {
        var menu = Boot();
        Tap(menu.canvas, "SettingsButton");
        var settings = Find<SettingsScript>("Settings");

        Assert.Equal("Version: " + Application.version, settings.versionText.text);

        // The current level is read first so the expectations stay relative: one step down and two
        // steps up must leave the level where it began, and the FPS label must show that level.
        int level = QualitySettings.GetQualityLevel();
        Tap(settings, "QualityDown");
        Assert.Equal(level - 1, QualitySettings.GetQualityLevel());
        Tap(settings, "QualityUp");
        Tap(settings, "QualityUp");
        Assert.Equal(level, QualitySettings.GetQualityLevel());
        Assert.Equal("FPS: 60\nQuality: " + level, Find<Text>("FPS", settings).text);
    }

    [Fact]
    public void TheRidesDialsShowSpeedDistanceAndFuel()
    {
        var menu = Boot();
        Scenes.Tap(menu.worldPanel.GetComponentsInChildren<Button>().First(b => b.name == "Select"));
        Scenes.Tap(menu.carPanel.GetComponentsInChildren<Button>().First(b => b.name == "Select"));
        // Seeds the stored distance before the GameUI scene loads additively, so the odometer
        // starts from a known total.
        GameManagerImpl.PlayerData.totalDistances["rusty"] = 1234567;
        SceneManager.LoadScene("GameUI", LoadSceneMode.Additive);
        Engine.Step();
        var ui = Object.FindObjectOfType<UIScript>();

        ui.meters = 2000;
        ui.speed = 1;
        ui.fuel = 0.26f;
        Engine.Run(3);
        Assert.Equal("0 0 1 2 3 6", ui.speedometer.odometerText.text);
        Assert.InRange(ui.speedometer.needle.transform.localEulerAngles.z, -134, 134.3f - 268.3f * 0.9f);
        Assert.Equal(2, Enumerable.Range(0, 4).Count(i => ui.fuelGauge.transform.GetChild(i).gameObject.activeSelf));
        Assert.Equal("2000 m", ui.metersText.text);
    }

    [Fact]
    public void TheMenuCameraPansWithTheWorldCarousel()
    {
        var menu = Boot();
        var camera = Object.FindObjectOfType<MenuCameraScript>().camera;
        Input.Tap(KeyCode.RightArrow);
        Engine.Run(0.5f);
        // The expected x is the product as written, compared to three decimal places after half a
        // second of panning.
        Assert.Equal(-220 * -0.0195f, camera.transform.position.x, 3);
        Assert.True(camera.enabled);
    }
}
