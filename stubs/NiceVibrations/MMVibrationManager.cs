// Stand-in for the Nice Vibrations haptics plug-in (namespace MoreMountains.NiceVibrations) as the
// game calls it. Nothing vibrates; each haptic asked for is recorded in MMVibrationManager.hapticCalls.
using System.Collections.Generic;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Failure, MediumImpact, HeavyImpact }

    public static class MMVibrationManager
    {
        /// <summary>The haptics asked for, in order.</summary>
        public static readonly List<HapticTypes> hapticCalls = new List<HapticTypes>();

        /// <summary>What HapticsSupported answers: the device here takes haptics unless a test says otherwise.</summary>
        public static bool hapticsSupported = true;

        public static bool HapticsSupported()
        {
            return hapticsSupported;
        }

        public static void Haptic(HapticTypes type)
        {
            hapticCalls.Add(type);
        }
    }
}
