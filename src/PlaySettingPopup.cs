/*
 * Settings popup built like the level-screen one: its toggles are filled from the saved sound and
 * push flags on opening and written back on click. Play and close simply hide it. Home, help and
 * reset hide it with "home", "help" or "reset" as the result, for the code that opened it to act
 * on.
 */
using Alpha;
using PriveLio;
using UnityEngine;
using UnityEngine.UI;

public class PlaySettingPopup : APPopupHandler
{
	[SerializeField] private Toggle pushToggle;
	[SerializeField] private Toggle soundToggle;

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

		soundToggle.isOn = APSound.EnableBGM;
		pushToggle.isOn = APLNManager.IsEnabled;
	}

	public override void OnDidEnter(object param)
	{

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

	public void OnClickPlay()
	{
		APSound.Play("btn", 1f);
		Hide();
	}

	public void OnClickHome()
	{
		APSound.Play("btn", 1f);
		Hide("home");
	}

	public void OnClickHelp()
	{
		APSound.Play("btn", 1f);
		Hide("help");
	}

	public void OnClickPush()
	{
		// An unchanged state returns early, so RegisterInOrder or Unregister is called only when
		// the toggle actually flips.
		if (APLNManager.IsEnabled == pushToggle.isOn)
		{
			return;
		}

		APLNManager.IsEnabled = pushToggle.isOn;

		if (pushToggle.isOn)
		{
			APLNManager.RegisterInOrder();
		}
		else
		{
			APLNManager.Unregister();
		}

		APSound.Play("btn", 1f);
	}

	public void OnClickSound()
	{
		// Music and effects share one toggle, so both flags take its value before Save persists
		// them.
		APSound.EnableBGM = APSound.EnableSFX = soundToggle.isOn;
		APSound.Save();
		APSound.Play("btn", 1f);
	}

	public void OnClickReset()
	{
		APSound.Play("btn", 1f);
		Hide("reset");
	}

	public void OnClickGDPR()
	{
		string platform = Application.platform.ToString();
		string url = string.Format("https://help.privelio.com/faq/terms_private?os={0}", platform);

		Platform.SetRecoverPoint("privacypolicynotice");
		Application.OpenURL(url);
	}
}
