/*
 * Checks that the music and sound toggles persist across a restart and drive the mixer. It also
 * checks that button taps play the click source, that ad playback switches mixer snapshots, and
 * that without a prefab the wrapper falls back to a silent manager.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AudioTest : GameTest
{
    [Fact]
    public void TogglesKeptAcrossRunsSnapshotsMuteAndClick()
    {
        var menu = Boot();
        var audio = Object.FindObjectOfType<AudioManagerImpl>();
        Assert.Equal("menu", audio.audioMixer.activeSnapshot.name);
        int clicks = audio.clickAudioSource.playCount;
        Tap(menu.canvas, "SettingsButton");
        Assert.Equal(clicks + 1, audio.clickAudioSource.playCount);
        var settings = menu.canvas.GetComponentInChildren<AudioSettingsScript>();
        // On a fresh profile both toggles are off while sound plays, so a toggle that is on means
        // muted.
        Assert.False(settings.musicToggle.isOn || settings.sfxToggle.isOn);
        Scenes.Tap(settings.musicToggle);
        Scenes.Tap(settings.sfxToggle);

        menu = Restart();
        audio = Object.FindObjectOfType<AudioManagerImpl>();
        Assert.False(AudioManager.musicOn || AudioManager.sfxOn || audio.musicSources[1].enabled);
        // Muted effects show up as the mixer's exposed "sfxVolume" parameter at -80.
        Assert.True(audio.audioMixer.GetFloat("sfxVolume", out float volume) && volume == -80);
        Tap(menu.canvas, "SettingsButton");
        settings = menu.canvas.GetComponentInChildren<AudioSettingsScript>();
        Assert.True(settings.musicToggle.isOn && settings.sfxToggle.isOn);

        AdManager.Fetch("free-gift");
        // An ad switches to the "off" snapshot; it ends on the next step and "on" is restored.
        AdManager.Show("free-gift");
        Assert.Equal("off", audio.audioMixer.activeSnapshot.name);
        Engine.Step();
        Assert.Equal("on", audio.audioMixer.activeSnapshot.name);
    }

    [Fact]
    public void ASilentManagerWithoutAPrefab()
    {
        var menu = Boot();
        // With the prefab cleared, the next audio use creates a NullAudioManagerImpl and no
        // AudioManagerImpl.
        ManagerWrapper<BaseAudioManagerImpl, NullAudioManagerImpl>.SetPrefab(null);
        Tap(menu.canvas, "SettingsButton");
        Assert.NotNull(Object.FindObjectOfType<NullAudioManagerImpl>());
        Assert.Null(Object.FindObjectOfType<AudioManagerImpl>());
    }
}
