// Stands in for the Heyzap ads SDK's ad formats (HZVideoAd, HZIncentivizedAd, HZInterstitialAd).
using System;
using System.Collections.Generic;

namespace Heyzap
{
    /// <summary>
    /// One ad format: a fetched tag is available until it is shown once. Each format keeps its own
    /// tags and display listener.
    /// </summary>
    public class HZAd<T>
    {
        static HashSet<string> fetched = new HashSet<string>();
        static Action<string, string> displayListener;
        /// <summary>Set while the SDK fetches this format by itself: an ad is then at hand for every tag.</summary>
        internal static bool automatic;

        public static void Fetch(string tag)
        {
            fetched.Add(tag);
            Display("available", tag);
        }

        public static bool IsAvailable(string tag)
        {
            return automatic || fetched.Contains(tag);
        }

        internal static void Reset()
        {
            fetched.Clear();
            displayListener = null;
            automatic = false;
        }

        public static void SetDisplayListener(Action<string, string> listener)
        {
            displayListener = listener;
        }

        public static void ShowWithOptions(HZShowOptions options)
        {
            string tag = options.Tag;
            if (!fetched.Remove(tag) && !automatic)
            {
                Display("show_failed", tag);
                return;
            }
            Display("show", tag);
            HeyzapAds.NetworkCallback("show");
            Display("audio_starting", tag);
            // The ad plays until the next frame.
            UnityEngine.Engine.Later(() =>
            {
                Display("audio_finished", tag);
                if (typeof(T) == typeof(HZIncentivizedAd))
                {
                    Display("incentivized_result_complete", tag);
                    HeyzapAds.NetworkCallback("incentivized_result_complete");
                }
                Display("hide", tag);
            });
        }

        static void Display(string state, string tag)
        {
            if (displayListener != null) displayListener(state, tag);
        }
    }

    public class HZVideoAd : HZAd<HZVideoAd> { }

    public class HZIncentivizedAd : HZAd<HZIncentivizedAd> { }

    public class HZInterstitialAd : HZAd<HZInterstitialAd> { }
}
