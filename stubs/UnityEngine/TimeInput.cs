// Stand-in for UnityEngine's Time, Input, KeyCode, Screen, ScreenOrientation and Camera (Unity is not here).
// Time is simulated: Host.Frame advances it. Input is what the host sets (see Host.cs). The camera is an
// orthographic one looking down +z, mapping screen pixels to world units.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;          // 누적 scaled 시간
        internal static double unscaledD;      // 누적 실제 시간
        internal static float frameDelta;      // 이번 프레임 scaled dt
        internal static bool inFixed;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
        public static float time { get { return (float)timeD; } }
        public static float realtimeSinceStartup { get { return (float)unscaledD; } }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            timeD = unscaledD = 0;
            frameDelta = 0;
            inFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class Input
    {
        struct MouseState { public Vector3 pos; public bool held; public int button; }

        static readonly Queue<MouseState> mouseQueue = new Queue<MouseState>();
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysThisFrame = new HashSet<KeyCode>();
        static float pendingScroll, scroll;
        static int held, down, up;             // 버튼 비트 (1 << button): 0 왼쪽, 1 오른쪽

        public static bool multiTouchEnabled = true;
        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) { return (held & 1 << button) != 0; }
        public static bool GetMouseButtonDown(int button) { return (down & 1 << button) != 0; }
        public static bool GetMouseButtonUp(int button) { return (up & 1 << button) != 0; }

        public static bool GetKeyDown(KeyCode key) { return keysThisFrame.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysThisFrame.Contains(key); }

        /// <summary>
        /// Any axis name other than "Mouse ScrollWheel" gives 0 in this stub, unlike Unity, which
        /// throws when the axis is not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scroll : 0f; }

        // ---- 호스트용 ----

        /// <summary>마우스 버튼(0 왼쪽, 1 오른쪽) 상태를 화면 픽셀 좌표로 넣는다. 누름/뗌이 바뀌는 것은 한 프레임에 하나씩 적용된다.</summary>
        public static void SetMouse(Vector3 screenPos, bool isHeld, int button = 0)
        {
            mouseQueue.Enqueue(new MouseState { pos = screenPos, held = isHeld, button = button });
        }

        /// <summary>키를 한 번 눌렀다 뗀다: 다음 프레임에 GetKeyDown과 GetKeyUp이 참이다.</summary>
        public static void PressKey(KeyCode key) { pendingKeys.Add(key); }

        /// <summary>다음 프레임의 "Mouse ScrollWheel" 값 (양수 = 앞으로).</summary>
        public static void SetScroll(float value) { pendingScroll = value; }

        internal static void BeginFrame()
        {
            down = up = 0;
            while (mouseQueue.Count > 0)
            {
                var m = mouseQueue.Dequeue();
                mousePosition = m.pos;
                int bit = 1 << m.button;
                if (m.held != ((held & bit) != 0))
                {
                    held ^= bit;
                    if (m.held) down = bit; else up = bit;
                    break;
                }
            }
            keysThisFrame.Clear();
            keysThisFrame.UnionWith(pendingKeys);
            pendingKeys.Clear();
            scroll = pendingScroll;
            pendingScroll = 0f;
        }

        internal static void EndFrame()
        {
            down = up = 0;
            keysThisFrame.Clear();
            scroll = 0f;
        }

        internal static void Reset()
        {
            mouseQueue.Clear();
            pendingKeys.Clear();
            keysThisFrame.Clear();
            pendingScroll = scroll = 0f;
            held = down = up = 0;
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
    }

    /// <summary>화면 크기는 호스트가 정한다 (기본 720 x 1278, 세로).</summary>
    public static class Screen
    {
        public static int width = 720;
        public static int height = 1278;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public class Camera : Behaviour
    {
        [NotCopied] internal static List<Camera> all = new List<Camera>();

        public Camera() { all.Add(this); }

        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>태그가 "MainCamera"인 켜진 카메라, 없으면 처음 켜진 카메라.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in all)
                {
                    if (c.destroyed || !c.enabled || !c.gameObject.Alive) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                // Falling back to the first enabled untagged camera differs from Unity, whose
                // Camera.main gives null when no enabled camera is tagged MainCamera.
                return first;
            }
        }

        // 픽셀 (0,0)은 왼쪽 아래. z는 카메라에서의 거리.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Only position and orthographicSize are used: the camera is always treated as
            // orthographic and unrotated, whereas Unity applies its full rotation and projection.
            Vector3 c = transform.position;
            float h = orthographicSize, w = orthographicSize * aspect;
            return new Vector3(c.x + (p.x / pixelWidth * 2f - 1f) * w, c.y + (p.y / pixelHeight * 2f - 1f) * h, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize, w = orthographicSize * aspect;
            return new Vector3(((p.x - c.x) / w + 1f) / 2f * pixelWidth, ((p.y - c.y) / h + 1f) / 2f * pixelHeight, p.z - c.z);
        }
    }
}
