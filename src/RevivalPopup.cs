/*
 * Offers to continue a failed round for 200 coins. On opening it shows the coin balance and, after
 * one second, fades in the decline button; isAnimation blocks every input until that fade has run.
 * isClicked lets only one choice through. Declining by button, close or Escape hides the popup
 * with "no", and paying hides it with "yes". Too few coins open StorePopup instead, and isClicked
 * is cleared when the store returns so the player can choose again.
 */
using Alpha;
using PriveLio;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RevivalPopup : APPopupHandler
{
	[SerializeField] private GameObject btnNoThanks;
	[SerializeField] private Image btnNoThanksBg;
	[SerializeField] private TextMeshProUGUI btnNoThanksText;
	[SerializeField] private TextMeshProUGUI coinText;

	private const int revivalCost = 200;
	public const string FIRST_REVIVAL_LEVEL = "FIRST_REVIVAL_LEVEL";

	private bool isClicked;
	private bool isAnimation;

	public override void OnWillEnter(object param)
	{
		APSound.Play("revival", 1f);

		coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));

		isClicked = false;
		isAnimation = false;

		btnNoThanks.SetActive(false);

		Color color = Color.white;
		color.a = 0f;
		btnNoThanksBg.color = btnNoThanksText.color = color;

		StartCoroutine(CoAnimation());
	}

	public override void OnWillLeave()
	{
		APSound.Play("popup", 1f);
	}

	private IEnumerator CoAnimation()
	{
		isAnimation = true;

		yield return new WaitForSeconds(1f);

		btnNoThanks.SetActive(true);
		btnNoThanksBg.DOColor(Color.white, 0.5f);
		btnNoThanksText.DOColor(Color.white, 0.5f);

		yield return new WaitForSeconds(0.5f);

		isAnimation = false;
	}

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnEscape();
		}
	}

	private void OnEscape()
	{
		if (isAnimation)
			return;

		if (isClicked)
			return;

		if (IsPlayingAnimation)
			return;

		if (APPopupManager.CurrentPopup != this)
			return;

		isClicked = true;
		Hide("no");
	}

	public void OnClickClose()
	{
		if (isAnimation)
			return;

		if (isClicked)
			return;

		APSound.Play("btn", 1f);

		isClicked = true;
		Hide("no");
	}

	public void OnClickNoThanks()
	{
		if (isAnimation)
			return;

		if (isClicked)
			return;

		APSound.Play("btn", 1f);

		isClicked = true;
		Hide("no");
	}

	public void OnClickPlay()
	{
		if (isAnimation)
			return;

		if (isClicked)
			return;

		APSound.Play("btn", 1f);

		isClicked = true;

		// With 150 coins against a cost of 200, the store opens and this popup stays up. With 200
		// or more, the cost is spent, saved and shown before the popup hides with "yes".
		if (Wallet.GetItemCount("coin") < revivalCost)
        {
			APPopupManager.Show("StorePopup", APPageManager.CurrentPage, (p) =>
			{
				isClicked = false;
			});
        }
		else
        {
			Wallet.Use("coin", revivalCost, "revival");
			Wallet.Save();

			coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));

			Hide("yes");
		}
	}
}
