/*
 * Shows the end-of-level result. OnWillEnter unpacks a five-element object array, resets the stars
 * and the play button, and starts either the success or the fail coroutine. Both coroutines hold
 * isAnimation while running, set a reward progress bar for the current block of levels, and then
 * fade in the play button. The success path also pops the earned stars and, when the bar reaches
 * full, lights itemShine and sets canReward. While canReward is set, leaving first pays the coin
 * reward through GetReward, which hides the popup only after the coin flight ends.
 */
using Alpha;
using PriveLio;
using BNB;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultPopup : APPopupHandler
{
	[SerializeField] private GameObject success;
	[SerializeField] private GameObject fail;
	[SerializeField] private GameObject[] stars;
	[SerializeField] private GameObject[] starParticles;
	[SerializeField] private GameObject alreadyClear;
	[SerializeField] private Image rewardProgress;
	[SerializeField] private TextMeshProUGUI levelInfo;
	[SerializeField] private TextMeshProUGUI coinText;
	[SerializeField] private GameObject itemShine;
	[SerializeField] private Transform coinEndPos;
	[SerializeField] private GameObject btnVideo;
	[SerializeField] private Transform videoRewardStartPos;
	[SerializeField] private GameObject btnPlay;
	[SerializeField] private Image btnPlayBg;
	[SerializeField] private Image btnPlayIcon;
	[SerializeField] private Image successText;
	[SerializeField] private TextMeshProUGUI rewardCountText;
	[SerializeField] private TextMeshProUGUI rubyCount;

	/// <summary>
	/// PlayerPrefs key counting claimed block rewards. GetReward increments it and both coroutines
	/// read it, but their last branch derives its own value from the level index instead.
	/// </summary>
	private const string REWARD_GET_COUNT = "REWARD_GET_COUNT";

	/// <summary>
	/// Blocks every button and Escape while either coroutine or a reward coin flight is running.
	/// </summary>
	private bool isAnimation;
	/// <summary>
	/// Set only by CoSuccessAnimation, when the progress bar reaches 1. It decides whether leaving
	/// pays out the reward first.
	/// </summary>
	private bool canReward;

	private int reward;
	private bool isClear;

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnEscape();
		}
	}

	public override void OnWillEnter(object param)
	{
		isAnimation = false;

		// Expected layout: [0] star count, [1] cleared flag, [2] level number to display, [3]
		// already-cleared flag, [4] coin reward.
		object[] p = param as object[];
		int starCount = (int)p[0];
		isClear = (bool)p[1];
		int levelIndex = (int)p[2];
		bool alreadyCleared = (bool)p[3];
		reward = (int)p[4];

		levelInfo.text = string.Format("LEVEL - {0}", levelIndex);

		btnPlay.SetActive(false);

		// The buttons start fully transparent so that the coroutines' DOColor to white fades them
		// in.
		Color color = Color.white;
		color.a = 0f;
		btnPlayBg.color = btnPlayIcon.color = color;

		canReward = false;
		// starParticles is indexed alongside stars, so it needs at least as many entries.
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].transform.localScale = Vector3.zero;
			starParticles[i].SetActive(false);
		}


		if (isClear)
		{
			APSound.Play("clear", 1f);
			success.SetActive(true);
			fail.SetActive(false);

			string[] texts =
			{
				"text_awsome",
				"text_cool",
				"text_perfect",
				"text_super"
			};

			// Random.Range with int arguments excludes the maximum, so each of the four sprite
			// keys can be chosen.
			successText.sprite = Singleton<SpriteManager>.Instance.GetSprite(texts[Random.Range(0, texts.Length)]);
			successText.SetNativeSize();

			StartCoroutine(CoSuccessAnimation(starCount));
		}
		else
		{
			APSound.Play("fail", 1f);
			success.SetActive(false);
			fail.SetActive(true);

			StartCoroutine(CoFailAnimation());
		}

		if (Context.AdManager.IsPossibleToShowVideo())
		{
			btnVideo.SetActive(true);
		}
		else
		{
			btnVideo.SetActive(false);
		}

		coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));

		alreadyClear.SetActive(alreadyCleared);
	}

	public override void OnWillLeave()
	{
		if (Context.AdManager.IsPossibleToShowInterstitial("clear", true))
		{
			Context.AdManager.ShowInterstitial("clear", true);
		}

	}

	private IEnumerator CoSuccessAnimation(int starCount)
	{
		isAnimation = true;

		int rewardGetCount = PlayerPrefs.GetInt(REWARD_GET_COUNT, 0);
		int totalCount = 0;

		int beforeTotalCount = 0;

		int levelCount = 0;
		// Index values below 6 and below 11 form two blocks of five; after that, blocks are
		// fifteen long. For index 26: rewardGetCount = (26-11)/15+2 = 3, beforeTotalCount = 25,
		// totalCount = 40. The label reads "1/15" and the ruby count comes from levels[39].
		if(DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex < 6)
		{
			levelCount = 5;
			beforeTotalCount = 0;
			totalCount = 5;
		}
		else if(DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex < 11)
		{
			levelCount = 5;
			beforeTotalCount = 5;
			totalCount = 10;
		}
        else
        {
			rewardGetCount = (DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - 11) / 15 + 2;
			levelCount = 15;
			beforeTotalCount = 10 + (rewardGetCount - 2) * 15;
			totalCount = 10 + (rewardGetCount - 1) * 15;
		}

		rubyCount.text = string.Format("x{0}", DataContainer<Data.Root>.Data.pack.levels[totalCount - 1].reward);
		rewardCountText.text = string.Format("{0}/{1}", DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - beforeTotalCount, levelCount);

		// The start fill is one level behind endAmount, so the bar animates the level just
		// finished. At index 5 it fills from 0.8 to 1.
		float startAmount = (float)(DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - 1 - beforeTotalCount) / levelCount;
		rewardProgress.fillAmount = startAmount;

		itemShine.SetActive(false);
		yield return new WaitForSeconds(0.7f);

		for (int i = 0; i < starCount; i++)
		{
			APSound.Play("star", 1f);
			stars[i].transform.DOScale(Vector3.one * 1.2f, 0.1f);
			starParticles[i].SetActive(true);
			yield return new WaitForSeconds(0.1f);
			stars[i].transform.DOScale(Vector3.one, 0.1f);
			yield return new WaitForSeconds(0.15f);
		}

		yield return new WaitForSeconds(0.1f);

		float endAmount = (float)(DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - beforeTotalCount) / levelCount;
		// The fill grows by Time.deltaTime each frame, about one full bar per second, and can
		// overshoot endAmount by one frame's step. The cap at 1 stops it once the block is
		// complete.
		while (rewardProgress.fillAmount < endAmount 
			&& rewardProgress.fillAmount < 1f)
        {
			rewardProgress.fillAmount += Time.deltaTime;
			yield return new WaitForEndOfFrame();
        }

		yield return new WaitForSeconds(0.1f);

		// The reward becomes claimable only on the level that completes a block, for example index
		// 10 or 25.
		canReward = rewardProgress.fillAmount >= 1f;
		itemShine.SetActive(canReward);

		yield return new WaitForSeconds(0.1f);

		btnPlay.SetActive(true);
		btnPlayBg.DOColor(Color.white, 0.5f);
		btnPlayIcon.DOColor(Color.white, 0.5f);

		isAnimation = false;
    }

	private IEnumerator CoFailAnimation()
	{
		isAnimation = true;

		int rewardGetCount = PlayerPrefs.GetInt(REWARD_GET_COUNT, 0);
		int totalCount = 0;

		int beforeTotalCount = 0;

		int levelCount = 0;
		// Here the thresholds are 5 and 10, with offset 10. The bar is set directly without
		// animating and never enables the reward; index 7, for example, shows "2/5" at 0.4.
		if (DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex < 5)
		{
			levelCount = 5;
			beforeTotalCount = 0;
			totalCount = 5;
		}
		else if (DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex < 10)
		{
			levelCount = 5;
			beforeTotalCount = 5;
			totalCount = 10;
		}
		else
		{
			rewardGetCount = (DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - 10) / 15 + 2;
			levelCount = 15;
			beforeTotalCount = 10 + (rewardGetCount - 2) * 15;
			totalCount = 10 + (rewardGetCount - 1) * 15;
		}

		rubyCount.text = string.Format("x{0}", DataContainer<Data.Root>.Data.pack.levels[totalCount - 1].reward);
		rewardCountText.text = string.Format("{0}/{1}", DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - beforeTotalCount, levelCount);

		float startAmount = (float)(DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - beforeTotalCount) / levelCount;
		rewardProgress.fillAmount = startAmount;

		itemShine.SetActive(false);

		yield return new WaitForSeconds(0.7f);

		btnPlay.SetActive(true);
		btnPlayBg.DOColor(Color.white, 0.5f);
		btnPlayIcon.DOColor(Color.white, 0.5f);

		isAnimation = false;
	}

	public void OnClickClose()
	{
		if (isAnimation)
			return;

		APSound.Play("btn", 1f);

		if (canReward)
			GetReward("close");
		else
			Hide("close");
	}

	private void OnEscape()
	{
		if (IsPlayingAnimation)
			return;

		if (APPopupManager.CurrentPopup != this)
			return;

		if (isAnimation)
			return;

		if (canReward)
			GetReward("close");
		else
			Hide("close");
	}

	public void OnClickNext()
	{
		if (isAnimation)
			return;

		APSound.Play("btn", 1f);

		// The result string tells the opener what comes next: "next" after a clear, "retry" after
		// a fail. A pending reward is paid first.
		if (canReward)
		{
			if(isClear)
				GetReward("next");
			else
				GetReward("retry");
		}
		else
		{
			if (isClear)
				Hide("next");
			else
				Hide("retry");
		}
	}

	public void OnClickRuby()
	{
		if (isAnimation)
			return;

		if (!canReward)
			return;

		APSound.Play("btn", 1f);

		GetReward("next");
	}

	public void OnClickVideo()
	{
		if (isAnimation)
			return;

		APSound.Play("btn", 1f);

		// Only a successful result pays out. The button's visibility is then checked again, since
		// another video may not be available.
		Context.AdManager.ShowVideo("rewardad", (result) =>
		{
			if (result)
			{
				GetVideoReward();

				if (Context.AdManager.IsPossibleToShowVideo())
				{
					btnVideo.SetActive(true);
				}
				else
				{
					btnVideo.SetActive(false);
				}
			}
		});
	}

	private void GetVideoReward()
	{
		isAnimation = true;

		APSound.Play("reward", 1f);
		// A fixed 10 coins per watched video, saved before the coin flight starts.
		Wallet.Gain("coin", 10, "VideoReward");
		Wallet.Save();

		RubyItem item = Singleton<ObjectPoolManager>.Instance.GetObject<RubyItem>("RubyItem");
		item.StartMove(videoRewardStartPos.position, coinEndPos.position, () =>
		{
			coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
			isAnimation = false;
		});
	}

	private void GetReward(string closeParam)
	{
		isAnimation = true;

		APSound.Play("reward", 1f);
		Wallet.Gain("coin", reward, "ClearReward");
		Wallet.Save();

		RubyItem item = Singleton<ObjectPoolManager>.Instance.GetObject<RubyItem>("RubyItem");
		// The coin flies from the shining item to the counter. The counter text, the
		// REWARD_GET_COUNT increment and the Hide all wait for the flight's completion callback,
		// and isAnimation keeps input blocked until then.
		item.StartMove(itemShine.transform.position, coinEndPos.position, () => 
		{
			int rewardCount = PlayerPrefs.GetInt(REWARD_GET_COUNT, 0);
			rewardCount++;
			PlayerPrefs.SetInt(REWARD_GET_COUNT, rewardCount);
			PlayerPrefs.Save();

			coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
			isAnimation = false;
			Hide(closeParam);
		});
	}
}
