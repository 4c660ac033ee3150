// Stands in for the Google Play Games plugin's social platform (GooglePlayGames.PlayGamesPlatform).
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;

        /// <summary>The leaderboard id last asked for by ShowLeaderboardUI(id).</summary>
        public string shownLeaderboard;

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        /// <summary>Makes this platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            shownLeaderboard = leaderboardId;
        }
    }
}
