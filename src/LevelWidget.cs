/*
 * Shows one level button on a level map with its number, earned stars, lock, reward ruby and a
 * path arrow. Init must run before a click, because clicks forward the stored LevelData to the
 * static OnClickWidget callback.
 */
using Alpha;
using System;
using TMPro;
using UnityEngine;

public class LevelWidget : MonoBehaviour
{
    [SerializeField]
    GameObject[] stars;

    [SerializeField]
    TextMeshProUGUI textLevel;

    [SerializeField]
    GameObject goLock;

    [SerializeField]
    GameObject[] arrows;

    [SerializeField]
    PuddingAnimation puddingAnimation;

    [SerializeField]
    GameObject arrow;

    [SerializeField]
    GameObject pudding;

    [SerializeField]
    GameObject ruby;

    bool isLock;

    Data.LevelData levelData;
    /// <summary>
    /// levelIndex is zero-based and shown plus one; the level counts as locked when the saved
    /// current level index is below it.
    /// </summary>
    public void Init(int orderIndex, int levelIndex, Data.LevelData levelData)
    {
        puddingAnimation.enabled = true;

        this.levelData = levelData;

        textLevel.text = string.Format("{0}", levelIndex + 1);

        goLock.SetActive(false);

        // Assumes arrows has at least as many entries as stars.
        for(int i = 0; i < stars.Length; i++)
        {
            arrows[i].SetActive(false);
            stars[i].SetActive(false);
        }

 
        isLock = DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex < levelIndex;

        ruby.SetActive(levelData.reward > 0);

        // A cleared level shows starCount stars, which must not exceed stars.Length, and no ruby;
        // an uncleared one shows the lock only when it is locked.
        if (levelData.record.isClear)
        {
            for (int i = 0; i < levelData.record.starCount; i++)
            {
                stars[i].SetActive(true);
            }

            puddingAnimation.enabled = false;
            ruby.SetActive(false);
        }
        else
        {
            goLock.SetActive(isLock);
            puddingAnimation.enabled = !isLock;

        }


        // Every level except the last gets one arrow: arrows[2] after each fifth level (levelIndex
        // 4, 9, ...), otherwise orderIndex 0–4 uses arrows[1], 5–9 uses arrows[0], and the pattern
        // repeats.
        if (levelIndex < DataContainer<Data.Root>.Data.pack.levels.Count - 1)
        {
            if ((levelIndex + 1) % 5 == 0)
                arrows[2].SetActive(true);
            else if ((orderIndex / 5) % 2 == 0)
                arrows[1].SetActive(true);
            else
                arrows[0].SetActive(true);
        }

        ShowText(!isLock);

    }

    void ShowText(bool isShow)
    {
        textLevel.gameObject.SetActive(isShow);
    }

    void OnBecameVisible()
    {
        arrow.SetActive(true);
        pudding.SetActive(true);
    }

    void OnBecameInvisible()
    {
        arrow.SetActive(false);
        pudding.SetActive(false);
    }

    public static Action<Data.LevelData> OnClickWidget = null;

    public void OnClickLevelWidget()
    {
        // Clicks on locked levels are ignored unless the cheat flag is on.
        if (isLock && !PriveLio.Profile.IsEnableCheat)
            return;

        if (OnClickWidget != null)
            OnClickWidget(levelData);
    }
}
