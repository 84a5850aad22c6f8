/*
 * Scales a target transform by scaleFactor while pressed and restores the size captured in Awake
 * on release, using its own transform when none is assigned. Pointer down and up set isClick, and
 * enter and exit reapply or undo the scale only during a press, so dragging off and back on
 * toggles the enlarged look.
 */
using UnityEngine;
using UnityEngine.EventSystems;



public class ButtonScaleUpDown : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{

	[SerializeField] Transform target;

	private bool isClick = false;

	[SerializeField] float scaleFactor = 1.1f;
	private Vector3 originScale = Vector3.zero;

	private void Awake()
	{
		isClick = false;
		if (target == null)
			target = transform;
		originScale = target.localScale;
	}

	public void OnMouseDown()
	{
		target.localScale = originScale * scaleFactor;
	}

	void OnMouseUp()
	{
		target.localScale = originScale;
	}

	public void OnPointerDown(PointerEventData eventData)
	{	
		isClick = true;	
		OnMouseDown();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		isClick = false;	
		OnMouseUp();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (isClick)
			OnMouseDown();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (isClick)
			OnMouseUp();
	}
}
