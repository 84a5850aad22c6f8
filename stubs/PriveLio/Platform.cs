// Stand-in for the publisher's platform SDK (PriveLio.Platform, PlatformContext, Profile,
// NativeInterface; the SDK is not here): Init fills PriveLio.Context, settings come from the
// host's locale and environment, and saved state lives in PlayerPrefs.
using System;
using UnityEngine;

namespace PriveLio
{
    public static class Platform
    {
        const string KeyLaunched = "PriveLio.Launched";
        const string KeyGDPR = "PriveLio.GDPRAgreed";

        // EU 회원국 국가 코드
        static readonly string[] euRegions =
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE",
            "IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE"
        };

        static Platform()
        {
            Host.Resetting += () =>
            {
                Context.BMPlatform = null;
                Context.UncleBill = null;
                Context.Flurry = null;
                Context.DWATT = null;
                Context.AdManager = null;
                Context.AppsFlyerHelper = null;
            };
        }

        /// <summary>
        /// Fills Context once per run. isFirstRun is true only when this device has never started
        /// the game before; the mark is saved at once.
        /// </summary>
        public static void Init()
        {
            if (Context.BMPlatform != null)
                return;

            bool firstRun = PlayerPrefs.GetInt(KeyLaunched, 0) == 0;
            if (firstRun)
            {
                PlayerPrefs.SetInt(KeyLaunched, 1);
                PlayerPrefs.Save();
            }

            Context.BMPlatform = new PlatformContext { isFirstRun = firstRun, appID = "0001" };
            Context.UncleBill = new UncleBillContext();
            Context.Flurry = new FlurryHelper();
            Context.DWATT = new DWATTHelper();
            Context.AdManager = new AdManager();
            Context.AppsFlyerHelper = new AppsFlyerManager();
            Debug.Log(string.Format("[Platform] init (first run: {0}, adid {1})", firstRun, Profile.ADID));
        }

        /// <summary>True when the locale's region (e.g. "de-DE" -> DE) is an EU member state.</summary>
        public static bool IsEU()
        {
            string locale = Host.Locale ?? string.Empty;
            int dash = locale.LastIndexOfAny(new[] { '-', '_' });
            if (dash < 0)
                return false;
            string region = locale.Substring(dash + 1).ToUpperInvariant();
            return Array.IndexOf(euRegions, region) >= 0;
        }

        public static bool IsGDPRAgreed
        {
            get { return PlayerPrefs.GetInt(KeyGDPR, 0) == 1; }
            set
            {
                PlayerPrefs.SetInt(KeyGDPR, value ? 1 : 0);
                PlayerPrefs.Save();
                Debug.Log("[Platform] GDPR agreed: " + value);
            }
        }

        public static void SetRecoverPoint(string name)
        {
            Debug.Log("[Platform] recover point: " + name);
        }
    }

    public class PlatformContext
    {
        public bool isFirstRun;
        public string appID;
    }

    public static class Profile
    {
        const string KeyADID = "PriveLio.ADID";

        /// <summary>A device id made on first use and saved; a test may preset the pref to pick the A/B set.</summary>
        public static string ADID
        {
            get
            {
                string adid = PlayerPrefs.GetString(KeyADID, string.Empty);
                if (adid == string.Empty)
                {
                    adid = Guid.NewGuid().ToString();
                    PlayerPrefs.SetString(KeyADID, adid);
                    PlayerPrefs.Save();
                }
                return adid;
            }
        }

        public static bool IsEnableCheat
        {
            get { return false; }
        }
    }

    public static class NativeInterface
    {
        public static string GetBundleVersion()
        {
            return Setting("GAME_BUNDLE_VERSION", "1.0.0");
        }

        public static string GetBundleIdentifier()
        {
            return Setting("GAME_BUNDLE_ID", "com.publisher.app");
        }

        static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
