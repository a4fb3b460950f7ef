// Stand-in for the engine's social API (UnityEngine.Social and UnityEngine.SocialPlatforms) as
// SocialPlatformManager calls it. Social forwards to the active platform, which a plug-in sets (the
// GooglePlayGames stand-in does in PlayGamesPlatform.Activate).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active;

        /// <summary>The platform the calls go to; none is set until a plug-in activates one.</summary>
        public static ISocialPlatform Active
        {
            get
            {
                if (active == null)
                {
                    throw new InvalidOperationException("No social platform is active");
                }
                return active;
            }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}
