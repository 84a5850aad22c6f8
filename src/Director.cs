/*
 * Boots the game: Awake initializes platform services, disables multitouch and picks the data set,
 * then Start wires alarm and wallet callbacks, configures ads by UncleBill.IsRich and opens the
 * first page. First runs go straight to PlayPage with the first level after an update check, and
 * later runs open LevelPage. Pausing registers alarms through Alpha.APLNManager, and resuming
 * clears them again.
 */
using UnityEngine;
using System.Collections;
using PriveLio;
using PriveLio.Store;
using System;


public class Director : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        PriveLio.Platform.Init();
        Fabric.Runtime.Fabric.Initialize();

        Input.multiTouchEnabled = false;

        SetABTest();
    }

    void SetABTest()
    {
        string set;
        // On the first run, an index from GetUniqueIndex(10) below 5 picks set A and anything else
        // picks B; later runs reuse the stored DataSet, falling back to A when it is empty.
        if (Context.BMPlatform.isFirstRun)
        {
            var random = new Alpha.MSRandom();
            int n = random.GetUniqueIndex(10);
            if (n < 5)
                set = "A";
            else
                set = "B";
        }
        else
        {
            var value = PlayerPrefs.GetString("DataSet", string.Empty);
            if (value == String.Empty)
                set = "A";
            else
                set = value;
        }

        // This runs in Awake, so the postfix is set before Start reads
        // DataContainer<Data.Root>.Data.
        DataContainer<Data.Root>.SetPostfix(set);

        PlayerPrefs.SetString("DataSet", set);
        PlayerPrefs.Save();
        //계측을 위한 세팅
        DWATTHelper.Prefix = "." + set;
    }

    // Use this for initialization
    void Start()
    {
        Alpha.APLNManager.OnRegister.AddListener(OnRegister);
        Alpha.APLNManager.OnUnregister.AddListener(OnUnregister);
        // Clears any alarms left pending, since they are only registered again on pause.
        Alpha.APLNManager.Unregister();
        Wallet.itemChangedCallback += OnMsgItemChange;

        //PLA여부에 따라 다르게 옵션 설정
        if (!UncleBill.IsRich)
        {
            AdManager.Run(AdManager.Option.DEFAULT_DONT_AD_PLAYER);

            if (Context.BMPlatform.isFirstRun)
                AdManager.SkipInterstitial(60 * 3);
        }
        else
        {
            AdManager.Stop();
        }

        Alpha.APPageManager.Transition = new FadeTransition(1f);

        if (Context.BMPlatform.isFirstRun)
        {
            UpdatePopup.CheckUpdatePopup();
            Alpha.APPageManager.Change("PlayPage", DataContainer<Data.Root>.Data.pack.levels[0]);
        }
        else
        {
            Alpha.APPageManager.Change("LevelPage", null);
        }
        StartCoroutine(StopActiveIndicator());
    }

    void OnRegister(string key, string title, string description, System.DateTime time)
    {
        PriveLio.Alarm.Register("ALARM_" + key, title, description, time, true);
    }

    void OnUnregister()
    {
        PriveLio.Alarm.AllUnregister();
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            if (Alpha.APLNManager.IsEnabled)
            {
                Alpha.APLNManager.RegisterInOrder();
            }
        }
        else
        {
            Alpha.APLNManager.Unregister();
        }
    }

    void OnApplicationQuit()
    {
    }

    void OnMsgItemChange(InventoryItem item, int count)
    {
        // Logs UNDER_100_COINS with the 1-based level number, so index 4 logs 5.
        if (item.id.Equals("coin") && PriveLio.Wallet.GetItemCount(item.id) < 100)
        {
            DWATTHelper.logEvent("UNDER_100_COINS", DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex + 1);
        }
    }

    System.Collections.IEnumerator StopActiveIndicator()
    {
        // Waits one frame before stopping the activity indicator and logging the load time.
        yield return null;

        Handheld.StopActivityIndicator();
        DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "OUT");
    }
}
