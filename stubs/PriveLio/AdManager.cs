// Stand-in for the publisher SDK's ad manager (PriveLio.AdManager; no ad network is here): a
// test-ad player. While running, a rewarded video can always be shown and reports that it was
// watched; an interstitial can be shown unless stopped or inside the skip window. Each ad shown
// prints a line.
using System;
using UnityEngine;

namespace PriveLio
{
    public class AdManager
    {
        public enum Option
        {
            DEFAULT_DONT_AD_PLAYER,
        }

        static bool running;
        static float skipUntil;

        static AdManager()
        {
            Host.Resetting += () =>
            {
                running = false;
                skipUntil = 0f;
            };
        }

        public static void Run(Option option)
        {
            running = true;
            Debug.Log("[Ad] run: " + option);
        }

        /// <summary>No interstitial for the next seconds (unscaled time).</summary>
        public static void SkipInterstitial(float seconds)
        {
            skipUntil = Time.realtimeSinceStartup + seconds;
            Debug.Log(string.Format("[Ad] interstitials skipped for {0} s", seconds));
        }

        public static void Stop()
        {
            running = false;
            Debug.Log("[Ad] stopped");
        }

        public bool IsPossibleToShowVideo()
        {
            return running;
        }

        /// <summary>Calls back true once the test video has been watched, false when no ad runs.</summary>
        public void ShowVideo(string place, Action<bool> callback)
        {
            if (!running)
            {
                Debug.Log("[Ad] video not available: " + place);
                callback(false);
                return;
            }
            Debug.Log("[Ad] video shown: " + place);
            callback(true);
        }

        public bool IsPossibleToShowInterstitial(string place, bool ignoreCount)
        {
            return running && Time.realtimeSinceStartup >= skipUntil;
        }

        public void ShowInterstitial(string place, bool ignoreCount)
        {
            if (!IsPossibleToShowInterstitial(place, ignoreCount))
                return;
            Debug.Log("[Ad] interstitial shown: " + place);
        }
    }
}
