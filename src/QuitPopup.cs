/*
 * Confirmation popup whose Yes action depends on the string passed when it opens. "play" makes Yes
 * hide the popup and change to LevelPage; any other string makes Yes quit the application. No,
 * close and Escape only hide it.
 */
using Alpha;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuitPopup : APPopupHandler
{
	[SerializeField] private TextMeshProUGUI text;

	private bool isPlayPage;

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

		// With a null param, isPlayPage and the text keep whatever the previous opening set.
		if(param != null)
		{
			string p = param as string;
			if(p.Equals("play"))
			{
				isPlayPage = true;
				text.text = string.Format("Are you sure you want to\ngive up this round?");
			}
			else
			{
				isPlayPage = false;
				text.text = string.Format("<size=28>Are you sure you want to quit?</size>");
			}
		}
	}

	public override void OnWillLeave()
	{
		APSound.Play("popup", 1f);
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

	public void OnClickNo()
	{
		APSound.Play("btn", 1f);
		Hide();
	}
	 
	public void OnClickYes()
	{
		APSound.Play("btn", 1f);
		if(isPlayPage)
		{
			Hide();
			APPageManager.Change("LevelPage");
		}
		else
		{
			Application.Quit();
		}
	}
}
