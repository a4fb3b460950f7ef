// Stand-in for the AdColony ads plug-in (namespace AdColony) as AdColonyManager calls it. A request
// for a configured zone is filled at once (OnRequestInterstitial); a request before Configure or for
// a zone not configured fails (OnRequestInterstitialFailedWithZone). ShowAd raises what the SDK raises
// for a watched ad: OnOpened, OnRewardGranted, then OnClosed.
using System;
using System.Collections.Generic;

namespace AdColony
{
    public enum AdOrientationType { AdColonyOrientationPortrait }

    public class AppOptions
    {
        public string UserId;
        public AdOrientationType AdOrientation;
    }

    public class AdOptions
    {
        public bool ShowPrePopup;
        public bool ShowPostPopup;
    }

    public class InterstitialAd
    {
        public string ZoneId { get; private set; }
        public bool Expired { get; private set; }

        internal InterstitialAd(string zoneId)
        {
            ZoneId = zoneId;
        }
    }

    public static class Ads
    {
        static readonly List<string> configuredZones = new List<string>();

        public static event Action<InterstitialAd> OnRequestInterstitial;
        public static event Action<string> OnRequestInterstitialFailedWithZone;
        public static event Action<InterstitialAd> OnOpened;
        /// <summary>Zone id, success, reward name, reward amount.</summary>
        public static event Action<string, bool, string, int> OnRewardGranted;
        public static event Action<InterstitialAd> OnClosed;
        public static event Action<InterstitialAd> OnExpiring;

        /// <summary>An engine reset is a new app start: the listeners and zones of the last one are gone.</summary>
        static Ads()
        {
            UnityEngine.Frames.onReset += () =>
            {
                configuredZones.Clear();
                OnRequestInterstitial = null; OnRequestInterstitialFailedWithZone = null; OnOpened = null;
                OnRewardGranted = null; OnClosed = null; OnExpiring = null;
            };
        }

        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
        {
            configuredZones.Clear();
            configuredZones.AddRange(zoneIds);
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
            if (configuredZones.Contains(zoneId))
            {
                OnRequestInterstitial?.Invoke(new InterstitialAd(zoneId));
            }
            else
            {
                OnRequestInterstitialFailedWithZone?.Invoke(zoneId);
            }
        }

        /// <summary>The reward's name and amount are set on the zone, not known here: they come as "" and 0.</summary>
        public static void ShowAd(InterstitialAd ad)
        {
            OnOpened?.Invoke(ad);
            OnRewardGranted?.Invoke(ad.ZoneId, true, string.Empty, 0);
            OnClosed?.Invoke(ad);
        }
    }
}
