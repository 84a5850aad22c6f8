// Stand-in for UnityEngine's Canvas and UnityEngine.UI's CanvasScaler and GraphicRaycaster (Unity
// is not here). Nothing is rendered or raycast: they hold the settings the scripts set, and a
// disabled GraphicRaycaster tells the host that its page takes no input.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2,
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public int sortingOrder;

        // 화면 전체 (픽셀)
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }
}
