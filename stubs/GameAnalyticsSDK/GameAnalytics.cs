// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK) as GameManager calls it. It sends
// nothing; each call is recorded in GameAnalytics.calls, in order, for reading back.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete }

    public static class GameAnalytics
    {
        /// <summary>One line per call, e.g. "Initialize" or "NewProgressionEvent Complete game 42".</summary>
        public static readonly List<string> calls = new List<string>();

        public static void Initialize()
        {
            calls.Add("Initialize");
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            calls.Add("NewProgressionEvent " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            calls.Add("NewProgressionEvent " + progressionStatus + " " + progression01 + " " + score);
        }
    }
}
