/*
 * Popup closed by its buttons or by Escape. A static check backed by a PlayerPrefs counter decides
 * whether it should appear.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpdatePopup : Alpha.APPopupHandler
{
	const string UPDATE_NUM = "UPDATE_NUM";
	const int UPDATE_COUNT = 1;

	public UpdatePopup() : base()
	{

	}

	void Update()
    {
		if ( Input.GetKeyUp( KeyCode.Escape ) )
		{
			OnEscape();
		}
	}

	public void OnClickClose()
	{
		Alpha.APSound.Play( "btn", 1.0f );

		Hide();
	}

	public void OnClickOK()
	{
		Alpha.APSound.Play( "btn", 1.0f );

		Hide();
	}

	public static bool CheckUpdatePopup()
	{
		// Each call increments the stored count. With UPDATE_COUNT 1, the first call sees count 0
		// and returns true, and every later call returns false.
		int count = PlayerPrefs.GetInt( UPDATE_NUM, 0 );
		PlayerPrefs.SetInt( UPDATE_NUM, count + 1 );
		PlayerPrefs.Save();

		if ( count < UPDATE_COUNT )
		{
			return true;
		}

		return false;
	}

	void OnEscape()
	{
		// Escape is ignored while the popup is animating, so Hide never interrupts a running
		// animation.
		if ( IsPlayingAnimation == true )
		{
			return;
		}

		// 최근에 활성화된 popup이 열려있으면 종료
		if ( Alpha.APPopupManager.CurrentPopup != this )
		{
			return;
		}

		Hide();
	}

}
