// Stand-in for UnityEngine.UI's ScrollRect and layout groups (Unity is not here). ScrollRect keeps
// its normalized positions (0..1) and places the content for them inside its own rect; there is no
// dragging or inertia. Layout groups hold their settings; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;

        float m_Horizontal = 0f;
        float m_Vertical = 1f;

        public float horizontalNormalizedPosition
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; PlaceContent(); }
        }

        // 0 = 아래 끝, 1 = 위 끝
        public float verticalNormalizedPosition
        {
            get { return m_Vertical; }
            set { m_Vertical = value; PlaceContent(); }
        }

        // 콘텐츠가 뷰(이 오브젝트)보다 클 때 남는 만큼 비율대로 옮긴다 (왼쪽 위 기준)
        void PlaceContent()
        {
            var view = GetComponent<RectTransform>();
            if (content == null || view == null) return;
            float extentX = content.rect.width - view.rect.width;
            float extentY = content.rect.height - view.rect.height;
            var pos = content.anchoredPosition;
            if (extentX > 0) pos.x = -m_Horizontal * extentX;
            if (extentY > 0) pos.y = (1f - m_Vertical) * extentY;
            content.anchoredPosition = pos;
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public bool childControlWidth;
        public bool childControlHeight;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
