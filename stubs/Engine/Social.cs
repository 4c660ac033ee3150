// Stand-in for the engine's social platform API and analytics: a local user that authenticates on the next frame;
// scores and leaderboard requests are recorded, not shown; progress and analytics events are accepted, not sent.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { AllTime = 2 }

    public interface ILocalUser
    {
        bool authenticated { get; }
        bool underage { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public bool underage { get; set; }
        /// <summary>Answers on the next frame, as a platform's sign-in does.</summary>
        public void Authenticate(Action<bool> callback) { Engine.Later(() => { authenticated = true; callback?.Invoke(true); }); }
    }

    public class Local : ISocialPlatform
    {
        public readonly List<(string board, long score)> scores = new List<(string, long)>();
        public int leaderboardsShown;
        public ILocalUser localUser { get; } = new LocalUser();
        public virtual void ReportScore(long score, string board, Action<bool> callback) { scores.Add((board, score)); callback?.Invoke(true); }
        public virtual void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(true); }
        public virtual void ShowLeaderboardUI() { leaderboardsShown++; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : Local
    {
        /// <summary>
        /// Both do nothing here, unlike Unity on iOS, where they set the achievement banner and
        /// open Game Center's leaderboard view.
        /// </summary>
        public static void ShowDefaultAchievementCompletionBanner(bool value) { }
        public static void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope) { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Drops the event and returns nothing, unlike Unity's, which returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) { }
    }
}
