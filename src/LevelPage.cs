/*
 * Level-select page. On entering, it fills the scroll view with pooled level widgets in a snaking
 * five-column grid, then after one frame scrolls to the player's current row; on leaving, it
 * returns the widgets to the pool and unsubscribes from widget clicks. After entry it may chain an
 * update popup and a daily reward popup. Its buttons open settings, store and quit popups,
 * refreshing the coin count when they close, and a widget click opens PlayPage with that level's
 * data.
 */
using System.Collections;
using System.Collections.Generic;
using Alpha;
using Data;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelPage : APPageHandler
{
    [SerializeField] private CanvasScaler canvasScaler;
    [SerializeField] private TextMeshProUGUI coinText;
    [SerializeField] private ScrollRect scrollRect;
    private List<LevelWidget> widgets = new List<LevelWidget>();
    private const int width = 5;
    private const float cellDistance = 167.68f;
    private float viewHeight;
    private float beforeScrollValue;
    private float totalValue;
    private float levelHeight;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }
    /// <summary>
    /// Accumulates vertical scroll movement and zeroes it whenever its size reaches levelHeight,
    /// which is one row's share of the normalised scroll range as set in CoMoveScroll.
    /// </summary>
    public void OnValueChanged(Vector2 value)
    {
        totalValue += value.y - beforeScrollValue;
        beforeScrollValue = value.y;

        if (Mathf.Abs(totalValue) >= levelHeight)
        {
            totalValue = 0f;
        }
    }
    public override void OnWillEnter(object param)
    {
        beforeScrollValue = 0f;
        totalValue = 0f;
        coinText.text= $"{PriveLio.Wallet.GetItemCount("coin")}";
        LevelWidget.OnClickWidget += OnClickWidget;
        LevelWidget w = null;
        // Only whole rows are built: with 23 levels remainLevel is 3, so only the first 20 levels
        // get widgets.
        int remainLevel = DataContainer<Data.Root>.Data.pack.levels.Count % width;
        int totalLevel = DataContainer<Data.Root>.Data.pack.levels.Count - remainLevel;

        int x = 0;
        int y = 0;

        viewHeight = scrollRect.GetComponent<RectTransform>().rect.height;

        for (int i = 0; i < totalLevel; i++)
        {

            x = i % width;
            y = i / width;

            w = ObjectPoolManager.Instance.GetObject<LevelWidget>(nameof(LevelWidget));
            if (w != null)
            {
                w.transform.SetParent(scrollRect.content);
                w.transform.localPosition = new Vector3( x * 100, y * 100, 0 );
                w.transform.localScale = new Vector3( 1, -1, 1 );
                w.transform.localEulerAngles = Vector3.zero;
                int levelIndex = i;
                // Even rows run left to right; odd rows are reversed so the order snakes. For i =
                // 5 the formula gives 5 + 5 - 1 = 9, and i = 6, 7, 8 and 9 give 8, 7, 6 and 5.
                if (i / width % 2 == 0)
                {
                    w.Init(i, i, DataContainer<Data.Root>.Data.pack.levels[levelIndex]);
                }
                else
                {
                    levelIndex = i + (width - (i % width)) - ((i % width) + 1);
                    w.Init(i, levelIndex, DataContainer<Data.Root>.Data.pack.levels[levelIndex]);
                }
                widgets.Add(w);
            }
        }

        StartCoroutine(CoMoveScroll());
    }
    private IEnumerator CoMoveScroll()
    {
        // Waiting until the end of the frame lets the content rect include the widgets added on
        // entry before its height is read.
        yield return new WaitForEndOfFrame();
        // Divides a pixel offset by the scrollable height to get a normalised position. At
        // currentLevelIndex 17 (row 3), with a content height of 2000 and a view height of 1000,
        // this gives 167.68 * 0.5 / 1000 ≈ 0.084.
        float scrollValue = cellDistance * ((float)(DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex / width) - 2.5f) / (scrollRect.content.rect.height - viewHeight);
        levelHeight = cellDistance / (scrollRect.content.rect.height - viewHeight);
        scrollRect.verticalNormalizedPosition = scrollValue;
    }
    /// <summary>
    /// When both apply, the daily reward popup opens after the update popup closes; otherwise it
    /// opens on its own. Either way the coin count is refreshed when it closes.
    /// </summary>
    public override void OnDidEnter(object param)
    {
        if (UpdatePopup.CheckUpdatePopup())
        {
            APPopupManager.Show(nameof(UpdatePopup), this, delegate (object p1)
            {
                if (DailyRewardPopup.IsGetDailyReward())
                {
                    APPopupManager.Show(nameof(DailyRewardPopup), this, delegate (object p)
                    {
                        coinText.text = $"{PriveLio.Wallet.GetItemCount("coin")}";
                    });
                }
            });
        }
        else
        {
            if (DailyRewardPopup.IsGetDailyReward())
            {
                APPopupManager.Show(nameof(DailyRewardPopup), this, delegate (object p)
                {
                    coinText.text = $"{PriveLio.Wallet.GetItemCount("coin")}";
                });
            }
        }
    }
    public override void OnWillLeave()
    {
        // OnClickWidget is a static event subscribed on each entry, so it must be removed here or
        // later clicks would reach this handler more than once.
        LevelWidget.OnClickWidget -= OnClickWidget;
        for (int i = 0; i < widgets.Count; i++)
        {
            ObjectPoolManager.Instance.Release(widgets[i].gameObject);
        }
        widgets.Clear();
    }
    public override void OnDidLeave()
    {
    }

    public void OnClickWidget(LevelData levelData)
    {
        APSound.Play("btn");
        APPageManager.Change(nameof(PlayPage), levelData);
    }
    public void OnClickSetting()
    {
        APSound.Play("btn");
        APPopupManager.Show(nameof(LevelSettingPopup), this, delegate (object p)
        {
            if (p != null)
            {
                if (p.Equals("help"))
                {
                    APPopupManager.Show(nameof(HowToPlayPopup), this);
                }
            }
            
        });
    }
    public void OnClickStore()
    {
        APSound.Play("btn");
        APPopupManager.Show(nameof(StorePopup), this, delegate (object p)
        {
            coinText.text = $"{PriveLio.Wallet.GetItemCount("coin")}";
        });
    }
    /// <summary>
    /// Ignored during a page transition or while any popup is open.
    /// </summary>
    private void OnEscape()
    {
        if (APPageManager.IsPlayingTransition)
        {
            return;
        }
        if (APPopupManager.CurrentPopup != null)
        {
            return;
        }

        APPopupManager.Show(nameof(QuitPopup), this, "level");
    }   
}
