// Stands in for the Heyzap ads SDK's entry point (HeyzapAds).
using System;

namespace Heyzap
{
    public class HeyzapAds
    {
        static Action<string, string> networkCallbackListener;

        /// <summary>Unless the options hold the flag that disables automatic fetching (1), interstitials are fetched by the SDK.</summary>
        public static void Start(string publisherId, int options)
        {
            HZInterstitialAd.automatic = (options & 1) == 0;
        }

        /// <summary>Forgets the fetched ads and the listeners, as a quit does.</summary>
        internal static void Reset()
        {
            networkCallbackListener = null;
            HZVideoAd.Reset();
            HZIncentivizedAd.Reset();
            HZInterstitialAd.Reset();
        }

        public static void SetNetworkCallbackListener(Action<string, string> listener)
        {
            networkCallbackListener = listener;
        }

        public static void ShowMediationTestSuite()
        {
        }

        /// <summary>Reports a callback from the network that served the ad (this stand-in).</summary>
        internal static void NetworkCallback(string callback)
        {
            if (networkCallbackListener != null) networkCallbackListener("heyzap", callback);
        }
    }
}
