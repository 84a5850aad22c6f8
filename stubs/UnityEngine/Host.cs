// Stand-in for the Unity player loop (Unity is not here): the host-facing side of the engine stand-in.
//
// Settings (read once at start; the fields may also be set directly):
//   Host.DataPath     Application.dataPath. Env GAME_DATA_PATH, default <checkout>/Assets
//                     (<checkout> = first folder above AppContext.BaseDirectory holding src/Game.csproj).
//   Host.PrefsFolder  PlayerPrefs folder (file prefs.json). Env GAME_PREFS_PATH, default <checkout>/build/prefs.
//   Host.Locale       e.g. "en-US", "ko-KR", "de-DE". Env GAME_LOCALE, default "en-US"; gives Application.systemLanguage.
//   Host.FrameStep    frame length used by Run (default 1/60 s). Time.fixedDeltaTime (0.02) is the physics step.
//   Screen.width / Screen.height / Screen.orientation   plain fields (default 720 x 1278, Portrait).
//
// Loop:
//   Host.Frame(dt)    one frame: input edges -> scene loading -> Start for new behaviours -> FixedUpdate + physics
//                     for every fixed step accrued (scaled time) -> OnMouseEnter/Over/Exit/Down/Up for the box
//                     collider under the mouse -> Start -> Update -> coroutines -> Ticking -> LateUpdate ->
//                     deferred Destroy -> OnApplicationQuit once if Application.Quit was called.
//   Host.Run(seconds) frames of FrameStep until that much unscaled time has passed; stops early on QuitRequested.
//   Host.Reset()      destroys every object silently (no OnDisable / OnDestroy), clears scene, prefab and
//                     Resources registrations, time back to 0, input cleared, PlayerPrefs re-read from disk,
//                     then raises Resetting (other stand-ins clear their static state there).
//   Host.Ticking      raised once per frame after coroutines (DOTween advances there with Time.deltaTime).
//   Host.Pause(bool)  sends OnApplicationPause(paused) to every active behaviour (app to background / back).
//   Host.QuitRequested set by Application.Quit.
//   Host.Errors       exceptions thrown by scripts (messages, coroutines, Ticking); they are also printed, and the
//                     loop goes on as Unity's does.
//
// Building scenes and prefabs:
//   SceneManager.Register(name, build)   how a scene is built; SceneManager.LoadScene(name) loads it at once,
//                                        LoadSceneAsync over a few frames. SceneManager.ActiveSceneName.
//   Host.Prefab(name, go => { ... })     makes a prefab asset: every GameObject created inside build is an asset
//                                        (no messages, not found, kept across scene loads); Instantiate copies it.
//   Resources.Register(name, obj)        what Resources.Load(name) returns.
//   Object.Instantiate copies a hierarchy: references (fields, arrays, List<T>) to objects and components
//                                        inside it, and delegates whose target is such a component (e.g. a
//                                        button listener wired on a prefab), point into the copy.
//   Animator.IsTriggerSet(name)          what the scripts' SetTrigger / ResetTrigger left (for show / tests).
//   new GameObject(name, typeof(RectTransform)) or AddComponent<RectTransform>() gives a UI transform.
//   new Sprite(name), new AudioClip(name, length)   blank named assets.
//   Camera: tag its GameObject "MainCamera" (or it is the first enabled camera); orthographic, looks down +z.
//   Layers: LayerMask.NameToLayer("BG") == 8, "Ignore Raycast" == 2 (skipped by mouse hit tests).
//
// Input (applied at the start of the next frame):
//   Input.SetMouse(Vector3 screenPos, bool held, int button = 0)   a button's state (0 left, 1 right) at a
//                     screen pixel (0,0 = bottom left).
//                     Calls are queued; a change of the held state is applied one per frame, so
//                     SetMouse(p, true); SetMouse(p, false) gives a down frame and then an up frame.
//   Input.PressKey(KeyCode k)  GetKeyDown(k) and GetKeyUp(k) are true for the next frame.
//   Input.SetScroll(float v)   Input.GetAxis("Mouse ScrollWheel") is v for the next frame.
//   Input.multiTouchEnabled    plain field.
//   Camera.WorldToScreenPoint  helps turn a world point into the screen point SetMouse wants.
// Mouse hit test: among enabled BoxCollider2Ds of active objects containing the mouse's world point, one whose
// object has an OnMouse* method wins, then the one nearest the camera (smallest z).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static string DataPath;
        public static string PrefsFolder;
        public static string Locale;
        public static float FrameStep = 1f / 60f;
        public static bool QuitRequested;
        public static readonly List<Exception> Errors = new List<Exception>();

        public static event Action Resetting;
        public static event Action Ticking;

        internal static bool inFrame;
        internal static int prefabDepth;
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static bool quitSent;
        static float fixedAccum;
        static GameObject mouseOver, mouseDownOn;

        static readonly string[] mouseMessages = { "OnMouseOver", "OnMouseEnter", "OnMouseExit", "OnMouseDown", "OnMouseUp" };

        static Host()
        {
            string checkout = FindCheckout();
            DataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(checkout, "Assets");
            PrefsFolder = Environment.GetEnvironmentVariable("GAME_PREFS_PATH") ?? Path.Combine(checkout, "build", "prefs");
            Locale = Environment.GetEnvironmentVariable("GAME_LOCALE") ?? "en-US";
        }

        static string FindCheckout()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) return dir.FullName;
            return Directory.GetCurrentDirectory();
        }

        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            prefabDepth++;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally { prefabDepth--; }
        }

        public static void Reset()
        {
            foreach (var go in GameObject.all)
            {
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            GameObject.all.Clear();
            MonoBehaviour.all.Clear();
            Coroutine.all.Clear();
            Collider2D.all.Clear();
            Rigidbody2D.all.Clear();
            Camera.all.Clear();
            pendingDestroy.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Drop();
            Resources.Reset();
            SceneManager.Reset();
            Screen.width = 720;
            Screen.height = 1278;
            Screen.orientation = ScreenOrientation.Portrait;
            QuitRequested = false;
            quitSent = false;
            fixedAccum = 0f;
            mouseOver = mouseDownOn = null;
            inFrame = false;
            prefabDepth = 0;
            Errors.Clear();
            Resetting?.Invoke();
        }

        public static void Run(float seconds)
        {
            double end = Time.unscaledD + seconds;
            while (Time.unscaledD + 1e-6 < end && !QuitRequested) Frame(FrameStep);
        }

        public static void Frame(float dt)
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.frameDelta = dt * Time.timeScale;
                Time.timeD += Time.frameDelta;
                Time.unscaledD += dt;
                Input.BeginFrame();
                SceneManager.Tick();
                StartPending();

                fixedAccum += Time.frameDelta;
                while (Time.fixedDeltaTime > 0f && fixedAccum >= Time.fixedDeltaTime - 1e-6f)
                {
                    fixedAccum -= Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try
                    {
                        Broadcast("FixedUpdate", true);
                        Physics2D.Step(Time.fixedDeltaTime);
                    }
                    finally { Time.inFixed = false; }
                }

                MouseEvents();
                StartPending();
                Broadcast("Update", true);
                Coroutine.RunAll();
                try { Ticking?.Invoke(); }
                catch (Exception e) { Report(e); }
                Broadcast("LateUpdate", true);
                FlushDestroy();
                Input.EndFrame();
                if (QuitRequested && !quitSent)
                {
                    quitSent = true;
                    Broadcast("OnApplicationQuit", false);
                }
            }
            finally { inFrame = false; }
        }

        public static void Pause(bool paused)
        {
            foreach (var mb in MonoBehaviour.all.ToArray())
                if (!mb.destroyed && mb.awoken && mb.gameObject.Alive) Messages.Send(mb, "OnApplicationPause", paused);
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine("[Exception] " + e);
        }

        static void StartPending()
        {
            foreach (var mb in MonoBehaviour.all.ToArray())
            {
                if (mb.started || !mb.Live) continue;
                mb.started = true;
                Messages.Send(mb, "Start");
            }
        }

        // onlyStarted: Update류는 켜져 있고 Start를 마친 behaviour에만 보낸다.
        static void Broadcast(string message, bool onlyStarted)
        {
            foreach (var mb in MonoBehaviour.all.ToArray())
            {
                if (onlyStarted ? (!mb.started || !mb.Live) : (mb.destroyed || !mb.awoken || !mb.gameObject.Alive)) continue;
                Messages.Send(mb, message);
            }
        }

        static bool HasMouseHandler(GameObject go)
        {
            foreach (var c in go.components)
                if (c is MonoBehaviour mb)
                    foreach (var m in mouseMessages)
                        if (Messages.Has(mb, m)) return true;
            return false;
        }

        static void SendMouse(GameObject go, string message)
        {
            if (go == null || !go.Alive) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Messages.Send(mb, message);
        }

        static void MouseEvents()
        {
            var cam = Camera.main;
            GameObject hovered = null;
            if (cam != null)
            {
                Vector2 wp = cam.ScreenToWorldPoint(Input.mousePosition);
                bool bestHandler = false;
                float bestZ = float.MaxValue;
                foreach (var col in Collider2D.all)
                {
                    if (!(col is BoxCollider2D box) || !box.Usable || box.gameObject.layer == 2 || !box.Contains(wp)) continue;
                    bool handler = HasMouseHandler(box.gameObject);
                    float z = box.transform.position.z;
                    if (hovered == null || (handler && !bestHandler) || (handler == bestHandler && z < bestZ))
                    {
                        hovered = box.gameObject;
                        bestHandler = handler;
                        bestZ = z;
                    }
                }
            }
            if (hovered != mouseOver)
            {
                SendMouse(mouseOver, "OnMouseExit");
                mouseOver = hovered;
                SendMouse(hovered, "OnMouseEnter");
            }
            if (hovered != null)
            {
                SendMouse(hovered, "OnMouseOver");
                if (Input.GetMouseButtonDown(0))
                {
                    mouseDownOn = hovered;
                    SendMouse(hovered, "OnMouseDown");
                }
            }
            if (Input.GetMouseButtonUp(0) && mouseDownOn != null)
            {
                SendMouse(mouseDownOn, "OnMouseUp");
                mouseDownOn = null;
            }
        }

        static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) Object.DestroyNow(o);
            }
            GameObject.all.RemoveAll(g => g.destroyed);
            MonoBehaviour.all.RemoveAll(m => m.destroyed);
            Collider2D.all.RemoveAll(c => c.destroyed);
            Rigidbody2D.all.RemoveAll(r => r.destroyed);
            Camera.all.RemoveAll(c => c.destroyed);
        }
    }
}
