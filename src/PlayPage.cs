/*
 * Gameplay page. On entering, it subscribes to GameManager's ball count, result and coin events,
 * then starts the level passed in by releasing the previous game, opening an analytics stage event
 * and calling Init; the same sequence runs again for reset and result choices. A loss offers
 * revival first, while a clear updates and saves progress before the result popup, whose answer
 * chooses the next level, a replay or a return to LevelPage. stageLog pairs each start event with
 * one end event, and pause and store respond only in CAN_INPUT outside the tutorial.
 */
using Alpha;
using Data;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayPage : APPageHandler
{
    [SerializeField] private CanvasScaler canvasScaler;
    [SerializeField] private TextMeshPro ballText;
    [SerializeField] private TextMeshProUGUI levelInfo;
    [SerializeField] private TextMeshProUGUI coinText;
    private LevelData currentLevelData;
    /// <summary>
    /// Set while a stage event is open, so start and end are each logged once per play.
    /// </summary>
    private bool stageLog = false;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }
    public override void OnWillEnter(object param)
    {
        coinText.text = $"{PriveLio.Wallet.GetItemCount("coin")}";
        GameManager.Instance.OnUpdateBallCount += UpdateBallCount;
        GameManager.Instance.OnGameResult += OnGameResult;
        GameManager.Instance.OnUpdateCoin += OnUpdateCoin;

        currentLevelData = param as LevelData;
        UpdateLevelInfo(currentLevelData.index + 1);
        // Release comes before Init so state from a previous level is cleared first.
        GameManager.Instance.Release();
        StartStageEvent(currentLevelData);
        GameManager.Instance.Init(currentLevelData);
    }
    public override void OnWillLeave()
    {
        // If the result popup already ended the event, stageLog is false and this call does
        // nothing.
        EndStageEvent(false, 0);
        GameManager.Instance.OnUpdateBallCount -= UpdateBallCount;
        GameManager.Instance.OnGameResult -= OnGameResult;
        GameManager.Instance.OnUpdateCoin -= OnUpdateCoin;
        GameManager.Instance.Release();
    }
    private void OnGameResult(bool isClear, int starCount)
    {
        if (isClear)
        {
            ShowResultPopup(isClear, starCount);
        }
        else
        {
            // Any answer other than "no" counts as accepting revival; the coin count is refreshed
            // afterwards in both cases.
            APPopupManager.Show(nameof(RevivalPopup), this, delegate (object p)
            {
                string message = p as string;
                if (message.Equals("no"))
                {
                    ShowResultPopup(isClear, starCount);
                }
                else
                {
                    // The first level at which the player ever revives is stored once, 1-based,
                    // and logged; later revivals leave the key unchanged.
                    if (!PlayerPrefs.HasKey(RevivalPopup.FIRST_REVIVAL_LEVEL))
                    {
                        PlayerPrefs.SetInt(RevivalPopup.FIRST_REVIVAL_LEVEL, currentLevelData.index + 1);
                        PlayerPrefs.Save();

                        GARLATORHelper.logEvent("FIRST_REVIVAL_LEVEL", (currentLevelData.index + 1));
                    }
                    GameManager.Instance.Revival();
                }
                coinText.text = $"{PriveLio.Wallet.GetItemCount("coin")}";
            });
        }
    }
    private void StartStageEvent(LevelData level)
    {
        if (stageLog) return;
        stageLog = true;

        // Zero-pads the 1-based level number to two digits: index 4 gives "05", while index 120
        // gives "121".
        string stageName = string.Format("{0:D2}", (level.index + 1));
        GARLATORHelper.startStageEvent(stageName);
    }
    private void EndStageEvent(bool isClear, int starCount)
    {
        if (!stageLog) return;
        stageLog = false;
        
        GARLATORHelper.endStageEvent(isClear, starCount);
    }
    private void OnUpdateCoin()
    {
        coinText.text = $"{PriveLio.Wallet.GetItemCount("coin")}";
    }
    private void ShowResultPopup(bool isClear, int starCount)
    {
        int nextIndex = currentLevelData.index + 1;
        // Clamped so the final level points at itself: with 50 levels, clearing index 49 makes
        // nextIndex 49 again.
        if (nextIndex >= DataContainer<Data.Root>.Data.pack.levels.Count)
        {
            nextIndex = DataContainer<Data.Root>.Data.pack.levels.Count - 1;
        }

        // Read before the record is updated, so the popup can tell a first clear from a repeat.
        var alreadyCleared = currentLevelData.record.isClear;

        if (isClear)
        {
            // currentLevelIndex only ever moves forward, and the best star count is kept rather
            // than the latest.
            if(DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex < nextIndex)
            {
                DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex = nextIndex;
            }
            currentLevelData.record.isClear = isClear;
            if(currentLevelData.record.starCount < starCount)
            {
                currentLevelData.record.starCount = starCount;
            }
            currentLevelData.SaveContext();
            DataContainer<Data.Root>.Data.gameData.SaveContext();
        }

        EndStageEvent(isClear, starCount);

        // Popup arguments in order: stars, clear flag, 1-based level number, previous clear state
        // and reward.
        var args = new object[]{ starCount, isClear, currentLevelData.index + 1, alreadyCleared, currentLevelData.reward };

        APPopupManager.Show(nameof(ResultPopup), this, args,
            delegate(object p)
            {
                coinText.text = $"{PriveLio.Wallet.GetItemCount("coin")}";
                string message = p as string;
                // "next" switches to nextIndex and "close" returns to LevelPage; any other answer,
                // including null or empty, restarts whichever level is currently held.
                if (!string.IsNullOrEmpty(message))
                {
                    if (message.Equals("next"))
                    {
                        currentLevelData = DataContainer<Data.Root>.Data.pack.levels[nextIndex];
                    }
                    else if (message.Equals("close"))
                    {
                        APPageManager.Change(nameof(LevelPage));
                        return;
                    }
                }
              
                UpdateLevelInfo(currentLevelData.index + 1);
                GameManager.Instance.Release();
                StartStageEvent(currentLevelData);
                GameManager.Instance.Init(currentLevelData);
        });
    }
    private void UpdateBallCount(int count, int bonusCount)
    {
        // Shows "x5+2" when there are 2 bonus balls, otherwise "x5".
        if(bonusCount > 0)
        {
            ballText.text = $"x{count}+{bonusCount}";
        }
        else
        {
            ballText.text = $"x{count}";
        }
    }
    private void UpdateLevelInfo(int levelIndex)
    {
        levelInfo.text = $"LEVEL\n{levelIndex}";
    }
    public void OnClickStopAllBall()
    {
        APSound.Play("btn");
        GameManager.Instance.StopAllBall();
    }
    public void OnClickPuase()
    {
        // Ignored during the tutorial or whenever the game is not in CAN_INPUT.
        if (GameManager.Instance.tutorialHandler.IsTutorial) return;
        if (GameManager.Instance.State != GameManager.STATE.CAN_INPUT) return;

        APSound.Play("btn");
        APPopupManager.Show(nameof(PlaySettingPopup), this,
            delegate(object p)
            {
                if (p != null)
                {
                    if (p.Equals("home"))
                    {
                        APPopupManager.Show(nameof(QuitPopup), this, "play");
                    }
                    else if (p.Equals("help"))
                    {
                        APPopupManager.Show(nameof(HowToPlayPopup), this);
                    }
                    else if (p.Equals("reset"))
                    {
                        // Reset closes the current stage event as a failure with zero stars before
                        // restarting the same level.
                        EndStageEvent(false, 0);
                        GameManager.Instance.Release();
                        StartStageEvent(currentLevelData);
                        GameManager.Instance.Init(currentLevelData);
                    }
                }
            });
    }

    public void OnClickStore()
    {
        // Same guards as the pause button.
        if (GameManager.Instance.tutorialHandler.IsTutorial) return;
        if (GameManager.Instance.State != GameManager.STATE.CAN_INPUT) return;

        APSound.Play("btn");
        APPopupManager.Show(nameof(StorePopup), this, delegate (object p)
        {
            coinText.text = $"{PriveLio.Wallet.GetItemCount("coin")}";
        });
    }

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
        if(GameManager.Instance.State != GameManager.STATE.CAN_INPUT)
        {
            return;
        }

        // During the tutorial, Escape is forwarded to the tutorial handler instead of opening
        // settings.
        if (GameManager.Instance.tutorialHandler.IsTutorial)
        {
            GameManager.Instance.tutorialHandler.OnEscape();
        }
        else
        {

            // Offers the same settings popup and choices as the pause button.
            APPopupManager.Show(nameof(PlaySettingPopup), this,
                delegate (object p)
                {
                    if (p != null)
                    {
                        if (p.Equals("home"))
                        {
                            APPopupManager.Show(nameof(QuitPopup), this, "play");
                        }
                        else if (p.Equals("help"))
                        {
                            APPopupManager.Show(nameof(HowToPlayPopup), this);
                        }
                        else if (p.Equals("reset"))
                        {
                            EndStageEvent(false, 0);
                            GameManager.Instance.Release();
                            StartStageEvent(currentLevelData);
                            GameManager.Instance.Init(currentLevelData);
                        }
                    }
                });
        }
    }
}
