// Stand-in for TextMeshPro's text components (Unity is not here): TextMeshPro (in the world) and
// TextMeshProUGUI (on a canvas) hold their text and color; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
