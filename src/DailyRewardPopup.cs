/*
 * Popup for a seven-day coin reward cycle. OnWillEnter reads the stored claim count, advances it
 * to the current day, and marks earlier days as checked and the current day as highlighted. Claim,
 * close and Escape all reach GetReward at most once per opening, guarded by isGet. GetReward
 * credits the wallet and saves the new count and today's date, then flies a RubyItem to the coin
 * icon and hides the popup when it lands. IsGetDailyReward is a static check that reports whether
 * a new claim is due.
 */
using System;
using UnityEngine;
using TMPro;

public class DailyRewardPopup : Alpha.APPopupHandler
{
    [SerializeField]
    private TextMeshProUGUI coinText;
    [SerializeField]
    private Transform coinIcon;
    [SerializeField]
    private TextMeshProUGUI[] days;
    [SerializeField]
    private TextMeshProUGUI[] counts;
    [SerializeField]
    private GameObject[] checks;
    [SerializeField]
    private Transform[] dayObjects;
    [SerializeField]
    private GameObject[] shines;
    
    /// <summary>
    /// Index i holds the coin amount for day i + 1. The serialized UI arrays must have at least
    /// this many entries, because OnWillEnter indexes them in the same loop.
    /// </summary>
    private int[] rewards = new int[]{ 5, 10, 15, 20, 25, 30, 45 };
    private string[] day = new string[] { "Day 1", "Day 2", "Day 3", "Day 4", "Day 5", "Day 6", "Day 7" };
    private int rewardDay = 0;
    const string GET_DAY = "REWARD_GET_DAY";
    const string REWARD_GET_COUNT = "REARD_GET_COUNT";
    
    private bool isGet;
    
    private void Update()
    {
        if (Input.GetKeyUp (KeyCode.Escape))
        {
            OnEscape();
        }
    }
    
    public override void OnWillEnter(object param)
    {
        Alpha.APSound.Play("popup");
        
        isGet = false;
        
        coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));
        for (int i = 0; i < rewards.Length; i++)
        {
            days[i].text = day[i];
            counts[i].text = string.Format("{0}", rewards[i]);
            checks[i].SetActive(false);
            dayObjects[i].localScale = Vector3.one;
            shines[i].SetActive(false);
        }
        
        // The stored value is the last claimed day (1 to 7), or 0 when nothing has been claimed.
        // For example, stored 3 gives rewardDay 4, and stored 7 restarts at 1.
        rewardDay = PlayerPrefs.GetInt(REWARD_GET_COUNT, 0);
        
        if (rewardDay >= 7)
        {
            rewardDay = 1;
        }
        else
        {
            rewardDay++;
        }
        
        // Days before rewardDay get a check mark. The last pass, at index rewardDay - 1, is shown
        // as today.
        for (int i = 0; i < rewardDay; i++)
        {
            if (i == rewardDay - 1)
            {
                days[i].text = "Today";
                dayObjects[i].localScale = Vector3.one * 1.1f;
                shines[i].SetActive(true);
            }
            else
            {
                checks[i].SetActive(true);
            }
        }
    }
    
    public override void OnWillLeave()
    {
        Alpha.APSound.Play("popup");
    }
    
    private void GetReward()
    {
        // rewardDay is 1-based, so subtracting one gives the index into rewards.
        PriveLio.Wallet.Gain("coin", rewards[rewardDay - 1], "DailyReward");
        PriveLio.Wallet.Save();
        
        PlayerPrefs.SetInt(REWARD_GET_COUNT, rewardDay);
        // Stores the claim date at midnight.
        string claimDate = DateTime.Now.ToString("yyyy/MM/dd 00:00:00");
        PlayerPrefs.SetString(GET_DAY, claimDate);
        PlayerPrefs.Save();
        
        var rubyItem = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject<RubyItem>("RubyItem");
        rubyItem.StartMove(checks[rewardDay - 1].transform.position, coinIcon.position, ()=>{
            coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));
            Hide();
        });
    }
    
    public static bool IsGetDailyReward()
    {
        string savedClaimDate = PlayerPrefs.GetString(GET_DAY,string.Empty);
        if (string.IsNullOrEmpty(savedClaimDate))
        {
            return true;
        }
        
        // Both values are midnight times in the same format, so the difference is whole days. A
        // claim two days ago gives Days = 2, and a claim earlier today gives 0, which returns
        // false.
        DateTime lastClaimDay = DateTime.Parse(savedClaimDate);
        
        string today = DateTime.Now.ToString("yyyy/MM/dd 00:00:00");
        DateTime now = DateTime.Parse(today);
        
        if ((now - lastClaimDay).Days > 0)
        {
            return true;
        }
        
        return false;
    }
    
    public void OnClickClaim()
    {
        if (isGet)
        {
            return;
        }
        
        isGet = true;
        Alpha.APSound.Play("btn");
        GetReward();
    }
    
    public void OnClickClose()
    {
        if (isGet)
        {
            return;
        }
        
        isGet = true;
        Alpha.APSound.Play("btn");
        GetReward();
    }
    
    private void OnEscape()
    {
        if (IsPlayingAnimation)
        {
            return;
        }
        
        if (Alpha.APPopupManager.CurrentPopup != this)
        {
            return;
        }
        
        if (isGet)
        {
            return;
        }
        
        isGet = true;
        GetReward();
    }
}
