/*
 * Turns pointer events on a slider into aim commands for GameManager. A press sets isUse and
 * isClickSlider and calls JoystickDown. While isClickSlider is set, value changes are forwarded
 * through MoveAsJoystick. A release sends MoveAsJoystickUp with the final value, or recenters the
 * slider if the pointer had left. SetJoystick switches between the aiming controls and the stop
 * and undo buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class JoystickHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler , IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private GameObject touchArea;
    [SerializeField]
    private Image handleImage;
    [SerializeField]
    private GameObject btnStopBall;
    [SerializeField]
    private GameObject btnHammer;
    [SerializeField]
    private GameObject btnAddBall;
    [SerializeField]
    private GameObject btnUndo;
    [SerializeField]
    private Slider slider;
    
    private bool isClickSlider;
    
    private bool isUse;
    public bool IsUse { get { return isUse; } }
    
    public void Init()
    {
        isUse = false;
        
        isClickSlider = false;
        slider.interactable = true;
        SetJoystick(true);
    }
    
    public void SetJoystick(bool canMove)
    {
        if (canMove)
        {
            handleImage.color = Color.white;
        }
        else
        {
            handleImage.color = new Color(0.5f, 0.5f, 0.5f);
        }
        // When canMove is false, this also deactivates this object. Its pointer handlers then get
        // no events until it is reactivated.
        touchArea.SetActive(canMove);
        gameObject.SetActive(canMove);
        btnHammer.SetActive(canMove);
        btnAddBall.SetActive(canMove);
        
        btnStopBall.SetActive(!canMove);
        btnUndo.SetActive(!canMove);
    }
    
    public void Reset()
    {
        // Centers the handle. For example, min 0 and max 1 give 0.5.
        slider.value = (slider.minValue + slider.maxValue) * 0.5f;
    }
    
    public void OnSliderPointerUp(Slider slider)
    {
        if (isClickSlider)
        {
            Alpha.Singleton<GameManager>.Instance.MoveAsJoystickUp(slider.value);
        }
        else
        {
            Reset();
        }
        
        isUse = false;
        isClickSlider = false;
    }
    
    private void OnSliderPointerDown()
    {
        isUse = true;
        isClickSlider = true;
        
        Alpha.Singleton<GameManager>.Instance.JoystickDown();
    }
    
    /// <summary>
    /// Leaving the area cancels forwarding and disables the slider. Re-entering while still pressed
    /// (isUse) turns it back on and resumes forwarding from the current value.
    /// </summary>
    private void OnSliderPointerExit()
    {
        isClickSlider = false;
        slider.interactable = false;
        
        Alpha.Singleton<GameManager>.Instance.JoystickExit();
    }
    
    private void OnSliderPointerEnter()
    {
        if (isUse)
        {
            isClickSlider = true;
            Alpha.Singleton<GameManager>.Instance.MoveAsJoystick(slider.value);
        }
        slider.interactable = true;
    }
    
    public void OnSliderChangeValue(float value)
    {
        if (isClickSlider)
        {
            Alpha.Singleton<GameManager>.Instance.MoveAsJoystick(value);
        }
    }

    //마우스가 유닛내에서 클릭이 발생했을 때 실행됨
    public void OnPointerDown(PointerEventData eventData)
    {
        OnSliderPointerDown();
    }

    //버튼을 때면 실행함
    public void OnPointerUp(PointerEventData eventData)
    {
        //마우스가 유닛내에서 버튼을 뗏을때 실행됨
        //PointerDown이벤트가 실행되었던 오브젝트에서 실행된다.
        OnSliderPointerUp(slider);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnSliderPointerEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnSliderPointerExit();
    }
}
