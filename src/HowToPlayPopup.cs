/*
 * Shows a paged help popup whose page label follows a snapping horizontal scroll view through its
 * item-change callback. Once the popup has fully left, the view snaps back to the first page, so
 * the next opening starts at page one and matches the "1/5" label set on entry.
 */
using Alpha;
using TMPro;
using UnityEngine;

public class HowToPlayPopup : APPopupHandler, IScrollRectSnap
{
	[SerializeField] private APHorizontalScrollRectSnap scrollRectSnap;
	[SerializeField] private TextMeshProUGUI pageInfo;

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
	}

	public override void OnDidEnter(object param)
	{
		pageInfo.text = string.Format("1/5");
	}

	public override void OnWillLeave()
	{
		APSound.Play("popup", 1f);
	}

	public override void OnDidLeave()
	{
		scrollRectSnap.Move(0, true);
	}

	public void OnChangeItem(int itemIndex, RectTransform item)
	{
		// itemIndex is zero-based, so item 2 shows "3/5". The total of five is fixed text and is
		// not read from the scroll view.
		pageInfo.text = string.Format("{0}/5", itemIndex + 1);
	}

	public void OnUpdateItem(int itemIndex, RectTransform item)
	{

	}

	public void OnClickClose()
	{
		APSound.Play("btn", 1f);
		Hide();
	}

	private void OnEscape()
	{
		if (IsPlayingAnimation)
			return;

		if (APPopupManager.CurrentPopup != this)
			return;

		Hide();
	}

	public void OnClickPrev()
	{
		APSound.Play("btn", 1f);
		scrollRectSnap.Prev();
	}

	public void OnClickNext()
	{
		APSound.Play("btn", 1f);
		scrollRectSnap.Next();
	}
}
