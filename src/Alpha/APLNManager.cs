/*
 * Schedules repeating daily local notifications from a settings asset loaded from Resources. It
 * does not call any platform API itself: it raises OnRegister once per message per day, and
 * listeners on OnRegister and OnUnregister do the actual scheduling. Both register paths first
 * raise OnUnregister, then walk every message that has at least one description and emit
 * _registerDays consecutive daily entries at that message's hour and minute. Register picks a
 * random starting description, while RegisterInOrder starts from a counter kept in PlayerPrefs
 * that advances once per call. The enabled flag lives in PlayerPrefs under LOCAL_NOTIFICATION, and
 * both register calls set it to 1.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

namespace Alpha       
{
public class APLNManager : ScriptableObject
{
     private const string settingsAssetName = "LocalNotification";
     private const string settingsPath = "Resources";
     private const string settingsAssetExtension = ".asset";
    [SerializeField] private APLNMessageData[] _messages;
    
    private static APLNManager _instance;

    /// <summary>
    /// Number of daily entries emitted per message; the inspector limits it to 1..30.
    /// </summary>
    [SerializeField, Range(1, 30)] private int _registerDays = 30;

    public static bool IsEnabled {
            get {
                // A missing key counts as enabled: the first read stores 1 and returns true, so
                // notifications default to on.
                if(PlayerPrefs.HasKey("LOCAL_NOTIFICATION")) {
                    return PlayerPrefs.GetInt("LOCAL_NOTIFICATION", 0) == 1;
                } else {
                    PlayerPrefs.SetInt("LOCAL_NOTIFICATION", 1);
                    PlayerPrefs.Save();
                    return true;
                }
            }

            set {
                PlayerPrefs.SetInt("LOCAL_NOTIFICATION", value == true ? 1 : 0);
                PlayerPrefs.Save();
            }
    }
    public static APLNRegistEvent OnRegister {
        get { return _onRegister; }
    }
    
    public static APLNUnregistEvent OnUnregister {
        get { return _onUnregister; }
    }

    public static APLNManager Instance {
        get {
            if(_instance == null) {
                // Loads the asset named LocalNotification from any Resources folder; when none
                // exists, it falls back to a new in-memory instance that has none of the asset's
                // configured messages.
                _instance = Resources.Load(settingsAssetName) as APLNManager;
                if(_instance == null) {
                    _instance = CreateInstance<APLNManager>();
                }
            }

            return _instance;
        }
    }
    
    public static void Register() {
        Instance._Register();
        PlayerPrefs.SetInt("LOCAL_NOTIFICATION", 1);
        PlayerPrefs.Save();
    }

    public static void RegisterInOrder() {
        Instance._RegisterInOrder();
        PlayerPrefs.SetInt("LOCAL_NOTIFICATION", 1);
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Only raises OnUnregister; unlike the register calls, it leaves the LOCAL_NOTIFICATION flag
    /// unchanged.
    /// </summary>
    public static void Unregister() {
        Instance._Unregister();
    }

    private void _Register() {
        // Clearing first means re-registering replaces the earlier schedule instead of adding to
        // it, as long as the listeners clear everything on OnUnregister.
        _Unregister();
        
        DateTime now = DateTime.Now;
        for(int i = 0; i < _messages.Length; ++i) {
            if(_messages[i].Descriptions.Length == 0)
                continue;

            int days = _registerDays;

            var index = UnityEngine.Random.Range(0, _messages[i].Descriptions.Length);
            // Builds today's date at the message's hour and minute with seconds at zero; if now is
            // strictly later, the series starts tomorrow. Example: at 20:00 a 19:30 message first
            // fires tomorrow at 19:30, while a 21:00 message fires today.
            DateTime targetTime = new DateTime(now.Year, now.Month, now.Day, _messages[i].Hour, _messages[i].Minute, 0);
            int compareFlag = DateTime.Compare(now, targetTime);
            if(compareFlag > 0)
                targetTime = targetTime.AddDays(1);

            // Counts j down, so the key suffix falls as time advances: with key "daily" and 30
            // days, "daily30" is the first slot and "daily1" the last one.
            for(int j = days; j > 0; --j) {
                if(OnRegister != null) {
                    OnRegister.Invoke(_messages[i].Key + j.ToString(), _messages[i].Title, _messages[i].Descriptions[index], targetTime);
                }

                // Cycles through the descriptions: with 3 descriptions, index 2 becomes 3 and
                // Mathf.Repeat wraps it to 0.
                index = (int)Mathf.Repeat(++index, _messages[i].Descriptions.Length);
                targetTime = targetTime.AddDays(1);
            }
        }
    }

    private void _RegisterInOrder() {
        _Unregister();
        
        DateTime now = DateTime.Now;

        // Persisted rotation counter, kept at 0..6 by the code below; a missing key reads as 0.
        int lastPushMessageDay = PlayerPrefs.GetInt("LAST_PUSH_MESSAGE", 0);
        for(int i = 0; i < _messages.Length; ++i) {
            if(_messages[i].Descriptions.Length == 0)
                continue;

            int days = _registerDays;
            // Example: counter 5 with 3 descriptions starts at index 2, and the next call (counter
            // 6) starts at index 0.
            int index = lastPushMessageDay % _messages[i].Descriptions.Length;

            DateTime targetTime = new DateTime(now.Year, now.Month, now.Day, _messages[i].Hour, _messages[i].Minute, 0);
            int compareFlag = DateTime.Compare(now, targetTime);
            if(compareFlag > 0)
                targetTime = targetTime.AddDays(1);

            for(int j = days; j > 0; --j) {
                if(OnRegister != null) {
                    var message = _messages[i].Descriptions[index];
                    // Turns escape sequences written in the asset, such as \n, into real
                    // characters; the random path does not do this.
                    string messageContent = Regex.Unescape(message);
                    OnRegister.Invoke(_messages[i].Key + j.ToString(), _messages[i].Title, messageContent, targetTime);
                }
                ++index;
                index = index % _messages[i].Descriptions.Length;
                targetTime = targetTime.AddDays(1);
            }   
        }

        ++lastPushMessageDay;
        // Wraps after 7 calls, so the stored value stays 0..6 whatever the description counts are.
        if(lastPushMessageDay >= 7) {
            lastPushMessageDay = 0;
        }

        PlayerPrefs.SetInt("LAST_PUSH_MESSAGE", lastPushMessageDay);
        PlayerPrefs.Save();
    }
    
    private void _Unregister() {
        if(OnUnregister != null) {
            OnUnregister.Invoke();
        }
    }

    #region Fields
    /// <summary>
    /// Static, so listeners attached through OnRegister or OnUnregister stay with the type even if
    /// the asset instance is reloaded.
    /// </summary>
    private static APLNRegistEvent _onRegister = new APLNRegistEvent();
    private static APLNUnregistEvent _onUnregister = new APLNUnregistEvent();
    #endregion //Fields
}
}
