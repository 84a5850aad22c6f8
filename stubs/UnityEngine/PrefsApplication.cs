// Stand-in for UnityEngine's PlayerPrefs, Application, RuntimePlatform, SystemLanguage, Handheld and Debug
// (Unity is not here). PlayerPrefs live in one JSON file in Host.PrefsFolder, read on first use and
// written on every change; Application reads its settings from Host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // 값은 자료형과 함께 둔다: "i:3", "f:0.5", "s:text"
        static Dictionary<string, string> data;

        static string FilePath { get { return Path.Combine(Host.PrefsFolder, "prefs.json"); } }

        static Dictionary<string, string> Data
        {
            get
            {
                if (data == null)
                {
                    data = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        data = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? data;
                }
                return data;
            }
        }

        internal static void Drop() { data = null; }

        static string Get(string key, char kind)
        {
            return Data.TryGetValue(key, out var v) && v.Length >= 2 && v[0] == kind ? v.Substring(2) : null;
        }

        static void Set(string key, char kind, string value)
        {
            Data[key] = kind + ":" + value;
            // Each set and each deletion writes the whole file at once; Unity keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString()); }
        public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }

        public static bool HasKey(string key) { return Data.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Data.Remove(key)) Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Host.PrefsFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown,
    }

    public static class Application
    {
        static readonly Dictionary<string, SystemLanguage> languages = new Dictionary<string, SystemLanguage>
        {
            { "af", SystemLanguage.Afrikaans }, { "ar", SystemLanguage.Arabic }, { "eu", SystemLanguage.Basque },
            { "be", SystemLanguage.Belarusian }, { "bg", SystemLanguage.Bulgarian }, { "ca", SystemLanguage.Catalan },
            { "zh", SystemLanguage.Chinese }, { "cs", SystemLanguage.Czech }, { "da", SystemLanguage.Danish },
            { "nl", SystemLanguage.Dutch }, { "en", SystemLanguage.English }, { "et", SystemLanguage.Estonian },
            { "fo", SystemLanguage.Faroese }, { "fi", SystemLanguage.Finnish }, { "fr", SystemLanguage.French },
            { "de", SystemLanguage.German }, { "el", SystemLanguage.Greek }, { "he", SystemLanguage.Hebrew },
            { "hu", SystemLanguage.Hungarian }, { "is", SystemLanguage.Icelandic }, { "id", SystemLanguage.Indonesian },
            { "it", SystemLanguage.Italian }, { "ja", SystemLanguage.Japanese }, { "ko", SystemLanguage.Korean },
            { "lv", SystemLanguage.Latvian }, { "lt", SystemLanguage.Lithuanian }, { "no", SystemLanguage.Norwegian },
            { "nb", SystemLanguage.Norwegian }, { "pl", SystemLanguage.Polish }, { "pt", SystemLanguage.Portuguese },
            { "ro", SystemLanguage.Romanian }, { "ru", SystemLanguage.Russian }, { "sr", SystemLanguage.SerboCroatian },
            { "hr", SystemLanguage.SerboCroatian }, { "sk", SystemLanguage.Slovak }, { "sl", SystemLanguage.Slovenian },
            { "es", SystemLanguage.Spanish }, { "sv", SystemLanguage.Swedish }, { "th", SystemLanguage.Thai },
            { "tr", SystemLanguage.Turkish }, { "uk", SystemLanguage.Ukrainian }, { "vi", SystemLanguage.Vietnamese },
        };

        public static string dataPath { get { return Host.DataPath; } }
        /// <summary>
        /// A fixed value in this stub: Android is reported on every machine, while Unity reports
        /// the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Always true here; Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>Host.Locale의 언어 부분("ko-KR"의 "ko")으로 정한다.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = (Host.Locale ?? "").Split('-', '_')[0].ToLowerInvariant();
                return languages.TryGetValue(lang, out var l) ? l : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Only prints the address to the console; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }

        public static void Quit() { Host.QuitRequested = true; }
    }

    /// <summary>기기 표시기: 아무 일도 하지 않는다.</summary>
    public static class Handheld
    {
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("[Error] " + message); }
    }
}
