// Stand-in for UnityEngine.UI's Graphic, Image and Shadow (Unity is not here). Nothing is drawn:
// they hold the state the scripts set and read (color, sprite, fill amount, shadow distance).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        float m_FillAmount = 1f;
        // 0..1 로 잘린다
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        // 원래는 스프라이트의 픽셀 크기로 맞춘다. 여기 스프라이트는 크기 없는 자리표시라 바꿀 것이 없다.
        public void SetNativeSize()
        {
        }
    }

    public class Shadow : UIBehaviour
    {
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }
}
