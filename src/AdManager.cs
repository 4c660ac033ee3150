/*
 * Wraps an ad SDK in a singleton that survives scene loads. Its static Fetch, IsAvailable, Show
 * and FetchAndShow calls choose an ad format from the tag string: "interstitial" uses video ads,
 * "static" uses interstitial ads, and every other tag uses rewarded ads. Callers are expected to
 * Fetch a tag, check IsAvailable and then Show it, and Show also restarts the countdown that skips
 * interstitial fetches. After a game-over rewarded ad completes, the next game-over ads are
 * thinned out, and the count that controls this is stored as JSON in AdData so it survives
 * restarts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

/// <summary>
/// Written to and read from disk with JsonUtility, which needs [Serializable] and public fields.
/// </summary>
[Serializable]
public class AdData
{
    /// <summary>
    /// Number of upcoming game-over fetches that only happen at random. Each game-over fetch
    /// decrements it, and a completed game-over reward resets it.
    /// </summary>
    public int postponeGameOverAd = 0;
}

public class AdManager : MonoBehaviour 
{

    #region Static members
    /// <summary>
    /// Set by the first Awake. The static wrappers do nothing, or return false, while it is null.
    /// </summary>
    public static AdManager instance;
    #endregion

    #region Public enums
    /// <summary>
    /// Value passed to a Show callback. Completed is sent when the rewarded ad for the same tag
    /// reports completion, and Hide is sent when the ad is hidden.
    /// </summary>
    public enum State
    {
        Completed = 0,
        Hide = 1  
    }
    #endregion

    #region Public types
    public delegate void Callback(State state);
    #endregion

    #region Private members
    /// <summary>
    /// Tag and format of the most recent show. Each logged network event is labelled with them.
    /// </summary>
    string lastAdTag;
    string lastAdFormat;

    string dataFilePath;
    AdData data;

    /// <summary>
    /// Whether the latest game-over request really fetched, so IsAvailable does not report a
    /// game-over ad that the random skip declined.
    /// </summary>
    bool gameOverFetched = false;
    /// <summary>
    /// Interstitial fetch requests still to skip. With an interval of 2, the first two
    /// Fetch("interstitial") calls only count down and the third one fetches.
    /// </summary>
    int postponeInterstitial = 0;
    /// <summary>
    /// Gates availability of both "interstitial" and "static". It is cleared when an interstitial
    /// is shown, when a game-over reward completes, or for premium players.
    /// </summary>
    bool interstitialFetched = false;
    #endregion

    #region MonoBehaviour
    void Awake()
    {
        // The first instance is kept across scene loads, and any later duplicate destroys its own
        // GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Load();
            postponeInterstitial = ServerManager.RemoteConfiguration.adsInterstitialInterval;
            // Underage players and Android TV never start the SDK. For underage players, Fetch,
            // IsAvailable and Show also return early.
            if (!GameManagerImpl.IsPlayerUnderage() && !AndroidHelper.isAndroidTV)
            {
                Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 16);

                // Only the three callback names below are logged. Any other callback returns
                // before an event is built.
                Heyzap.HeyzapAds.SetNetworkCallbackListener((network, callback) =>
                {
                    string type = null;
                    if (callback == "show")
                    {
                        type = "ad.show";
                    }
                    else if (callback == "incentivized_result_complete")
                    {
                        type = "ad.completed";
                    }
                    else if (callback == "click")
                    {
                        type = "ad.click";
                    }
                    else
                    {
                        return;
                    }

                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    properties.Add("tag", lastAdTag);
                    properties.Add("format", lastAdFormat);
                    properties.Add("network", network);

                    ServerManager.LogEvent(type, 0, properties);
                });
            }
        }
        else if (instance != this)
            Destroy(gameObject);
    }
    #endregion

    void Save()
    {
        // Overwrites the whole file with the current data.
        File.WriteAllText(dataFilePath, JsonUtility.ToJson(data));
    }
    void Load()
    {
        dataFilePath = Utility.DataFilePath("ads");
        if (File.Exists(dataFilePath))
        {
            // Malformed JSON throws ArgumentException, which is swallowed so that defaults are
            // used. Other exceptions, such as IO errors, still propagate.
            try
            {
                data = JsonUtility.FromJson<AdData>(File.ReadAllText(dataFilePath));
            }
            catch (ArgumentException) {}
        }
        // A missing or unparsable file gives a fresh AdData with no postponement.
        if (data == null)
        {
            data = new AdData();
        }
    }
    public static void Fetch(string tag)
    {
        if (instance != null) instance._Fetch(tag);
    }

    void _Fetch(string tag)
    {
        if (GameManagerImpl.IsPlayerUnderage()) return;
        if (tag == "interstitial")
        {
            // Premium players never fetch interstitials, and the flag is cleared so none is
            // reported as available.
            if (GameManagerImpl.premium)
            {
                interstitialFetched = false;
            }
            else
            {
                if (postponeInterstitial > 0)
                {
                    postponeInterstitial--;
                    return;
                }
                else
                {
                    interstitialFetched = true;
                    Heyzap.HZVideoAd.Fetch(tag);
                }
            }
        }
        else
        {
            bool fetch = true;
            if (tag == "game-over")
            {
                // While postponement is active, a fetch only happens with probability
                // adsGameOverRewardProbability. The counter drops and is saved whether or not the
                // fetch happens.
                if (data.postponeGameOverAd > 0)
                {
                    fetch = UnityEngine.Random.Range(0f, 1f) < ServerManager.RemoteConfiguration.adsGameOverRewardProbability;
                    data.postponeGameOverAd--;
                    Save();
                }
                gameOverFetched = fetch;
            }
            // Rewarded tags other than "game-over" are always fetched.
            if (fetch)
            {
                Heyzap.HZIncentivizedAd.Fetch(tag);
            }
        }
    }
    
    public static bool IsAvailable(string tag)
    {
        if (instance != null) return instance._IsAvailable(tag);
        else return false;
    }
    
    bool _IsAvailable(string tag)
    {
        if (GameManagerImpl.IsPlayerUnderage()) return false;
        if (tag == "interstitial")
        {
            return interstitialFetched && Heyzap.HZVideoAd.IsAvailable(tag);
        }
        else if(tag == "static")
        {
            // Static ads are gated by the same interstitialFetched flag as video interstitials.
            return interstitialFetched && Heyzap.HZInterstitialAd.IsAvailable(tag);   
        }
        else
        {
            bool fetched = true;
            if (tag == "game-over")
            {
                fetched = gameOverFetched;
            }
            return fetched && Heyzap.HZIncentivizedAd.IsAvailable(tag);
        }
    }

    public static void Show(string tag, Callback callback = null )
    {
        if (instance != null) instance._Show(tag, callback);
    }

    void _Show(string tag, Callback callback)
    {
        if (GameManagerImpl.IsPlayerUnderage()) return;
        lastAdTag = tag;
        // Showing any format restarts the interstitial countdown.
        postponeInterstitial = ServerManager.RemoteConfiguration.adsInterstitialInterval;
        Heyzap.HZIncentivizedShowOptions showOptions = new Heyzap.HZIncentivizedShowOptions();

        showOptions.Tag = tag;

        if (tag == "interstitial")
        {
            lastAdFormat = "video";
            Heyzap.HZVideoAd.ShowWithOptions(showOptions);
            // Cleared after showing, so the next interstitial needs a new successful Fetch.
            interstitialFetched = false;
        }
        else if(tag == "static")
        {
            lastAdFormat = "static";
            Heyzap.HZInterstitialAd.ShowWithOptions(showOptions);
        }
        else
        {
            lastAdFormat = "rewarded";
            // The listener is replaced on every rewarded show and captures this call's tag and
            // callback. A completion only counts when its tag matches, but hide reaches the
            // callback for any tag.
            Heyzap.HZIncentivizedAd.SetDisplayListener((string adState, string adTag) =>
            {

                // Music is muted while the ad plays audio and restored when it finishes.
                if (adState == "audio_starting")
                {
                    AudioManager.mute = true;
                }
                else if (adState == "audio_finished")
                {
                    AudioManager.mute = false;
                }
                else if (adState == "incentivized_result_complete")
                {
                    if (adTag == tag)
                    {
                        if (adTag == "game-over")
                        {
                            gameOverFetched = false;
                            interstitialFetched = false;
                            // Postpones the next round(1/p) game-over fetches. For example, p =
                            // 0.25 gives 4 and p = 0.3 gives 3.
                            data.postponeGameOverAd = Mathf.RoundToInt(1f / ServerManager.RemoteConfiguration.adsGameOverRewardProbability);
                            Save();
                        }
                        if (callback != null) callback(State.Completed);
                    } 
                }
                else if (adState == "hide")
                {
                    if (callback != null) callback(State.Hide);
                }
            });

            Heyzap.HZIncentivizedAd.ShowWithOptions(showOptions);
        }
    }

    public static void FetchAndShow(string tag)
    {
        if (instance != null) instance._FetchAndShow(tag);
    }

    /// <summary>
    /// Shows at once if a video for the tag is cached. Otherwise it installs a listener that shows
    /// the ad when "available" arrives for this tag, and then starts the fetch.
    /// </summary>
    void _FetchAndShow(string tag)
    {
        Heyzap.HZShowOptions showOptions = new Heyzap.HZShowOptions();

        showOptions.Tag = tag;

        lastAdTag = tag;
        // Recorded as video so that events logged for this show carry that format.
        lastAdFormat = "video";
        if (Heyzap.HZVideoAd.IsAvailable(tag))
        {
            Heyzap.HZVideoAd.ShowWithOptions(showOptions);
        }
        else
        {
            Heyzap.HZVideoAd.SetDisplayListener((string adState, string adTag) =>
            {

                if (adTag == tag)
                {
                    if (adState == "available")
                    {
                        Heyzap.HZVideoAd.ShowWithOptions(showOptions);
                    }
                } 
            });
            Heyzap.HZVideoAd.Fetch(tag);
        }
     }
}
