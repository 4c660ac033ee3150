/*
 * Static facade whose properties and PlayClick forward to the instance held by ManagerWrapper. The
 * instance type is either an audio implementation or NullAudioManagerImpl. BaseAudioManagerImpl
 * defines the contract as virtual auto-properties, and the null version only stores values and
 * logs clicks.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : ManagerWrapper<BaseAudioManagerImpl, NullAudioManagerImpl>
{
    #region Static properties

    public static MusicMode musicMode
    {
        get { return instance.musicMode; }
        set { instance.musicMode = value; }
    }

    public static void PlayClick() { instance.PlayClick(); }

    public static bool musicOn
    {
        get { return instance.musicOn; }
        set { instance.musicOn = value; }
    }

    public static bool sfxOn
    {
        get { return instance.sfxOn; }
        set { instance.sfxOn = value; }
    }

    public static bool mute
    {
        get { return instance.mute; }
        set { instance.mute = value; }
    }
    #endregion
}

abstract public class BaseAudioManagerImpl : MonoBehaviour
{  
    #region Member properties
    
    virtual public MusicMode musicMode { get; set; }
    virtual public bool musicOn { get; set; }
    virtual public bool sfxOn { get; set; }
    virtual public bool mute { get; set; }
    #endregion
    
    abstract public void PlayClick();
}

/// <summary>
/// Fallback implementation: the settings are kept in the inherited auto-properties, and no sound is
/// played.
/// </summary>
public class NullAudioManagerImpl : BaseAudioManagerImpl
{
    public override void PlayClick () {
        Debug.Log("PlayClick");
    }
}
