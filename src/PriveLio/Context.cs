/*
 * Static fields hold shared service helpers so any script can reach them without lookups. Each
 * field is null until something assigns it.
 */
using UnityEngine;

namespace PriveLio
{
    public static class Context
    {
        public static PlatformContext BMPlatform;
        public static UncleBillContext UncleBill;
        public static FlurryHelper Flurry;
        public static DWATTHelper DWATT;
        public static AdManager AdManager;
        public static AppsFlyerManager AppsFlyerHelper;
    }
}
