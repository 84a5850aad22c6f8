/*
 * Toggles a button's usability by enabling or disabling the Button and ButtonScaleUpDown
 * components found in Awake, and dims the optional image.
 */
using UnityEngine;
using UnityEngine.UI;


public class ButtonStateControler : MonoBehaviour 
{
	private Button button;
	private ButtonScaleUpDown buttonScaleUpDown;
	[SerializeField] Image image;

	private void Awake()
	{
		button = GetComponent<Button>();
		buttonScaleUpDown = GetComponent<ButtonScaleUpDown>();
	}

	public void SetUsable(bool isUsable)
	{
		if (button != null)
			button.enabled = isUsable;
			
		if (buttonScaleUpDown != null)
			buttonScaleUpDown.enabled = isUsable;

		if (image != null)
		{
			var color = Color.white;
			if (isUsable)
				image.color = color;
			else
			{
				// The unusable state keeps white but at half opacity, alpha 0.5.
				color.a = 0.5f;
				image.color = color;
			}
		}
	}
}
