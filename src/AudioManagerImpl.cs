/*
 * Applies music mode, music and sound-effect toggles, and muting to an audio mixer and its
 * sources. The toggles persist in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManagerImpl : BaseAudioManagerImpl
{
    #region Inspector parameters

    /// <summary>
    /// Needs an exposed "sfxVolume" parameter, which the sfxOn setter writes.
    /// </summary>
    public AudioMixer audioMixer;

    public AudioMixerSnapshot audioOnSnapshot;
    public AudioMixerSnapshot audioOffSnapshot;
    public AudioMixerSnapshot menuSnapshot;
    public AudioMixerSnapshot gameplaySnapshot;
    public AudioMixerSnapshot pausedSnapshot;
    public AudioMixerSnapshot wastedSnapshot;

    public AudioSource[] musicSources;
    public AudioSource clickAudioSource;
    #endregion

    #region Member variables

    private MusicMode _musicMode;
    private bool _musicOn;
    private bool _sfxOn;
    private bool _mute;
    #endregion

    #region MonoBehaviour callbacks

    void Awake()
    {
        // The field is assigned before the property. The setter still enables or disables the
        // sources, but it sees no change and skips rewriting PlayerPrefs. The stored value
        // defaults to 1, meaning on.
        musicOn = _musicOn = PlayerPrefs.GetInt("music_on", 1) == 1;
        sfxOn = _sfxOn = PlayerPrefs.GetInt("sfx_on", 1) == 1;
        foreach (var source in musicSources)
        {
            // Music keeps playing and keeps its volume when the AudioListener is paused or turned
            // down.
            source.ignoreListenerPause = true;
            source.ignoreListenerVolume = true;
        }
        clickAudioSource.ignoreListenerPause = true;
    }
    #endregion

    #region Object properties

    override public MusicMode musicMode
    {
        get { return _musicMode; }

        set
        {
            // Stores the mode and then switches on it. A value with no case is only stored.
            switch (_musicMode = value)
            {
                case MusicMode.Menu:
                    SetMusicMixerSnapshot(menuSnapshot);
                    break;

                case MusicMode.Play:
                    SetMusicMixerSnapshot(gameplaySnapshot);
                    break;

                case MusicMode.Paused:
                    SetMusicMixerSnapshot(pausedSnapshot);
                    break;

                case MusicMode.Finished:
                    SetMusicMixerSnapshot(wastedSnapshot);
                    break;
            }
        }
    }

    public override void PlayClick()
    {
        clickAudioSource.Play();
    }

    override public bool musicOn {
        get { return _musicOn; }

        set
        {
            // The sources are updated on every set, but PlayerPrefs is written only when the value
            // changes.
            foreach (AudioSource source in musicSources)
            {
                source.enabled = value;
            }

            if (_musicOn != value)
            {
                PlayerPrefs.SetInt("music_on", value ? 1 : 0);
                PlayerPrefs.Save();
                _musicOn = value;
            }
        }
    }

    override public bool sfxOn
    {
        get { return _sfxOn; }

        set
        {
            // 0 dB when on and -80 dB when off.
            audioMixer.SetFloat("sfxVolume", value ? 0 : -80);

            if (_sfxOn != value)
            {
                PlayerPrefs.SetInt("sfx_on", value ? 1 : 0);
                PlayerPrefs.Save();
                _sfxOn = value;
            }
        }
    }

    override public bool mute
    {
        get { return _mute; }

        set
        {
            // Assigns and then tests: true selects the audio-off snapshot and false selects
            // audio-on.
            if (_mute = value)
            {
                SetMusicMixerSnapshot(audioOffSnapshot);
            }
            else
            {
                SetMusicMixerSnapshot(audioOnSnapshot);
            }
        }
    }
    #endregion

    #region Member functions

    public void SetMusicMixerSnapshot(AudioMixerSnapshot snapshot)
    {
        // timeScale is forced to 1 only around the zero-length transition and then restored. The
        // caller's scale, for example 0 while paused, is left as it was.
        float previousTimeScale = Time.timeScale;
        Time.timeScale = 1;
        snapshot.TransitionTo(0);
        Time.timeScale = previousTimeScale;
    }
    #endregion
}
