/*
 * In-app store popup. On opening it shows the coin balance, fills price labels from the shop items
 * Context.UncleBill returns, and lays out the item rows according to whether RemoveAds is owned.
 * Purchases go through UncleBill.AskForBuy. storeCurtain stays active for the whole purchase, and
 * close, restore, item buttons and Escape are all ignored until the callback hides it. A
 * successful buy adds the item to Wallet, flies a coin from the pack's row for coin packs, and
 * lays the rows out again so that an owned RemoveAds row is hidden.
 */
using Alpha;
using PriveLio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PriveLio.Store;

public class StorePopup : APPopupHandler
{
	[SerializeField] private TextMeshProUGUI coinText;
	[SerializeField] private Transform[] coinStartPos;
	[SerializeField] private Transform coinEndPos;
	[SerializeField] private TextMeshProUGUI[] prices;
	[SerializeField] private GameObject storeCurtain;
	[SerializeField] private RectTransform[] itemTransforms;

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnEscape();
		}
	}

	public override void OnWillEnter(object param)
	{
		APSound.Play("popup", 1f);
		coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
		storeCurtain.SetActive(false);

		SetPrices();
		SetItems();
	}

	public override void OnWillLeave()
	{
		APSound.Play("popup", 1f);
	}

	/// <summary>
	/// Owning RemoveAds hides row 0 and spaces the other rows 143 apart from y=278 (row 1 at 278,
	/// row 2 at 135). Otherwise every row shows, 118 apart from y=180 (row 1 at 180, row 2 at 62).
	/// </summary>
	private void SetItems()
    {
		if(Wallet.GetItemCount("RemoveAds") > 0)
        {
			itemTransforms[0].gameObject.SetActive(false);
			for(int i = 1; i < itemTransforms.Length; i++)
            {
				itemTransforms[i].anchoredPosition = new Vector2(0, 278f - (i - 1) * 143f);
            }
        }
        else
        {
			itemTransforms[0].gameObject.SetActive(true);
			for (int i = 1; i < itemTransforms.Length; i++)
			{
				itemTransforms[i].anchoredPosition = new Vector2(0, 298f - i * 118f);
			}
		}
    }

	private void SetPrices()
    {
		ShopItem shopItem = null;
		// The order must match prices, since itemIds[i] writes prices[i]. An ID with no shop item
		// leaves its label unchanged.
		string[] itemIds =
		{
			"RemoveAds",
			"100coins",
			"300coins",
			"550coins",
			"1150coins",
			"2360coins"
		};

		for (int i = 0; i < itemIds.Length; i++)
        {
			shopItem = Context.UncleBill.GetShopItemByID(itemIds[i]);
			if (shopItem != null)
			{
				prices[i].text = string.Format("$ {0}", shopItem.GetPrice());
			}
		}
	}

	public void OnClickClose()
	{
		if (storeCurtain.activeSelf)
			return;

		APSound.Play("btn", 1f);
		Hide();
	}

	private void OnEscape()
	{
		if (storeCurtain.activeSelf)
			return;

		if (IsPlayingAnimation)
			return;

		if (APPopupManager.CurrentPopup != this)
			return;

		Hide();
	}

	public void OnClickRestore()
	{
		if (storeCurtain.activeSelf)
			return;

		APSound.Play("btn", 1f);
	}

	public void OnClickItem(string id)
	{
		if (storeCurtain.activeSelf)
			return;

		ShopItem sitem = Context.UncleBill.GetShopItemByID(id);
		if (sitem == null)
			return;

		// Captured before the purchase, so it reflects the state prior to this buy. When false, a
		// success logs FIRST_BUY_LEVEL with the level index plus one.
		bool hasBoughtBefore = PriveLio.Store.UncleBill.IsRich;

		APSound.Play("btn", 1f);

		storeCurtain.SetActive(true);

		PriveLio.Store.UncleBill.AskForBuy(sitem.GetPriceID(), sitem.consumable, (success) =>
		{
			if (success)
			{
				Wallet.Gain(sitem, "iap");
				Wallet.Save();

				Vector3 startPos = Vector3.zero;
				
				// Each coin pack maps to its own start point in coinStartPos[0..4]. RemoveAds
				// keeps Vector3.zero but gets no coin flight.
				if(id.Equals("100coins"))
				{
					startPos = coinStartPos[0].position;
				}
				else if (id.Equals("300coins"))
				{
					startPos = coinStartPos[1].position;
				}
				else if (id.Equals("550coins"))
				{
					startPos = coinStartPos[2].position;
				}
				else if (id.Equals("1150coins"))
				{
					startPos = coinStartPos[3].position;
				}
				else if (id.Equals("2360coins"))
				{
					startPos = coinStartPos[4].position;
				}

				if (!id.Equals("RemoveAds"))
				{
					RubyItem item = Singleton<ObjectPoolManager>.Instance.GetObject<RubyItem>("RubyItem");
					item.StartMove(startPos, coinEndPos.position, () =>
					{
						// The label updates only when the coin lands, by which time Wallet already
						// holds the new amount.
						coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
					});
				}

				if (!hasBoughtBefore)
					DWATTHelper.logEvent("FIRST_BUY_LEVEL", DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex + 1);

				SetItems();
			}
		
			storeCurtain.SetActive(false);
		});
	}
}
