// Stand-in for the Google Play Games plug-in (namespace GooglePlayGames) as SocialPlatformManager
// calls it: Activate makes it the engine's Social platform. Its local user signs in when asked; the
// scores reported while signed in are kept, and each time a leaderboard or achievements UI was asked
// for is counted, for reading back.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }
        }

        public static PlayGamesPlatform Instance { get; private set; }

        readonly LocalUser user = new LocalUser();

        /// <summary>Leaderboard id and score of each report accepted, in order.</summary>
        public readonly List<KeyValuePair<string, long>> reportedScores = new List<KeyValuePair<string, long>>();
        public int leaderboardUIShown;
        public int achievementsUIShown;

        /// <summary>Each activation starts a new platform with no one signed in, as an app start does.</summary>
        public static PlayGamesPlatform Activate()
        {
            Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        /// <summary>A report is kept only while the user is signed in; otherwise it fails.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool accepted = user.authenticated;
            if (accepted)
            {
                reportedScores.Add(new KeyValuePair<string, long>(board, score));
            }
            if (callback != null)
            {
                callback(accepted);
            }
        }

        public void ShowLeaderboardUI()
        {
            leaderboardUIShown++;
        }

        public void ShowAchievementsUI()
        {
            achievementsUIShown++;
        }
    }
}
