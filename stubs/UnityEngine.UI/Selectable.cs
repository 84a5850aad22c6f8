// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, Slider and InputField (Unity is not
// here). They keep their values and raise their events as Unity does when a value changes; the
// host plays the user by invoking onClick, setting isOn / value / text, or invoking onEndEdit.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public float fadeDuration;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { fadeDuration = 0.1f };

        Graphic m_TargetGraphic;
        // 지정이 없으면 같은 오브젝트의 Graphic (에디터가 붙일 때처럼)
        public Graphic targetGraphic
        {
            get { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        bool m_IsOn = true;
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();

        float m_MinValue = 0f;
        float m_MaxValue = 1f;
        float m_Value = 0f;

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; m_Value = Clamp(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; m_Value = Clamp(m_Value); } }

        // 범위로 잘리고, 바뀌었을 때만 onValueChanged
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Clamp(value);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        float Clamp(float v) { return Mathf.Clamp(v, m_MinValue, m_MaxValue); }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        string m_Text = "";
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_Text == v) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
