/*
 * Settings popup that copies the saved background-music and push flags into its two toggles on
 * opening, and writes them back from the toggle click handlers. The sound toggle drives music and
 * effects together and saves them. The push toggle sets APLNManager.IsEnabled and then registers
 * or unregisters. Help hides the popup with "help" as its result. The contact and privacy buttons
 * each set a recover point on Platform before opening a web page.
 */
using Alpha;
using PriveLio;
using UnityEngine;
using UnityEngine.UI;

public class LevelSettingPopup : APPopupHandler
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

		// The toggle mirrors EnableBGM alone, because OnClickSound always gives effects the same
		// value as music.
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

	public void OnClickHelp()
	{
		APSound.Play("btn", 1f);
		Hide("help");
	}

	public void OnClickPush()
	{
		// Returns when the stored flag already matches the toggle, for example after OnWillEnter
		// has just copied the saved value in, so RegisterInOrder or Unregister runs only on an
		// actual change.
		if(APLNManager.IsEnabled == pushToggle.isOn)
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
		APSound.EnableBGM = APSound.EnableSFX = soundToggle.isOn;
		APSound.Save();
		APSound.Play("btn", 1f);
	}

	public void OnClickContact()
	{
		APSound.Play("btn", 1f);
		SendFeedback();
	}

	private void SendFeedback()
	{
		string adid = Profile.ADID;
		string bundle_version = NativeInterface.GetBundleVersion();
		string platform = Application.platform.ToString();
		// Spaces are stripped from the app ID so it can be placed directly in the query string.
		string bm_projectid = Context.BMPlatform.appID.Replace(" ", string.Empty);
		string publish_id = GetPubId();
		Debug.Log(publish_id);
		string query = string.Format("http://help.privelio.com/faq/?"
				+ "adid={0}&appid={1}&app_version={2}&os={3}&pubid={4}",
				adid, bm_projectid, bundle_version, platform, publish_id);
		Platform.SetRecoverPoint("support");
		Application.OpenURL(query);
	}

	private string GetPubId()
	{
		string bundleId = NativeInterface.GetBundleIdentifier();
		Debug.Log("bundleId");

		// Picks the bundle segment by its first part. For "kr.a.b" the result is "b" (index 2),
		// for "com.a.b" it is "a" (index 1), and any other first part leaves the result empty.
		char[] seperator = { '.' };
		string[] bundleIdElements = bundleId.Split(seperator);

		string pubId = string.Empty;
		if (bundleIdElements[0] == "kr")
		{
			pubId = bundleIdElements[2];
		}
		else if (bundleIdElements[0] == "com")
		{
			pubId = bundleIdElements[1];
		}

		return pubId;
	}

	public void OnClickGDPR()
	{
		string platform = Application.platform.ToString();
		string url = string.Format("https://help.privelio.com/faq/terms_private?os={0}", platform);

		Platform.SetRecoverPoint("privacypolicynotice");
		Application.OpenURL(url);
	}
}
