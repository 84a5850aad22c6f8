// Stand-in for the analytics helpers the platform SDK bundles (DWATTHelper, DWATTLight,
// GARLATORHelper, FlurryHelper, AppsFlyerManager) and for Fabric's runtime: no analytics service
// is here, so each event is printed as one line.
using UnityEngine;

namespace PriveLio
{
    public class DWATTHelper
    {
        /// <summary>A/B set mark appended to event names (e.g. ".A").</summary>
        public static string Prefix;

        static DWATTHelper()
        {
            Host.Resetting += () => Prefix = null;
        }

        public static void logEvent(string name, int value)
        {
            Debug.Log(string.Format("[Analytics] {0}{1} {2}", name, Prefix, value));
        }
    }

    public static class DWATTLight
    {
        public static void logEvent(string name, string value, string kind)
        {
            Debug.Log(string.Format("[Analytics] {0} {1} {2}", name, value, kind));
        }
    }

    public class FlurryHelper
    {
    }

    public class AppsFlyerManager
    {
    }
}

public static class GARLATORHelper
{
    public static void logEvent(string name, int value)
    {
        Debug.Log(string.Format("[Analytics] {0} {1}", name, value));
    }

    public static void startStageEvent(string stage)
    {
        Debug.Log("[Analytics] stage start " + stage);
    }

    public static void endStageEvent(bool clear, int starCount)
    {
        Debug.Log(string.Format("[Analytics] stage end {0} {1}", clear ? "clear" : "fail", starCount));
    }
}

namespace Fabric.Runtime
{
    public static class Fabric
    {
        public static void Initialize()
        {
            Debug.Log("[Fabric] initialized");
        }
    }
}
