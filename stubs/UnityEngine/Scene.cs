// Stand-in for UnityEngine.SceneManagement (Unity is not here): there are no scene files, so the host
// registers how each scene is built (SceneManager.Register). Loading a scene destroys every object that
// is not marked DontDestroyOnLoad (and no prefab the host made) and then runs the build action.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>LoadSceneAsync의 진행 상태. 몇 프레임에 걸쳐 progress가 오르고 장면이 바뀌면 isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

        /// <summary>이름으로 장면을 만드는 방법을 등록한다 (호스트용).</summary>
        public static void Register(string name, Action build) { builders[name] = build; }

        /// <summary>지금 활성인 장면 이름 (호스트용).</summary>
        public static string ActiveSceneName { get; private set; }

        public static void LoadScene(string sceneName) { Activate(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return null;
            }
            var op = new AsyncOperation { sceneName = sceneName };
            pending.Add(op);
            return op;
        }

        // 프레임마다 Host가 부른다: 0.3씩 오르다가 0.9에 이른 다음 프레임에 장면을 바꾼다.
        internal static void Tick()
        {
            foreach (var op in pending.ToArray())
            {
                if (op.progress < 0.9f)
                {
                    op.progress = Math.Min(0.9f, op.progress + 0.3f);
                    continue;
                }
                pending.Remove(op);
                Activate(op.sceneName);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        static void Activate(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.destroyed || go.asset || go.transform.parentT != null || go.dontDestroy) continue;
                Object.DestroyNow(go);
            }
            ActiveSceneName = sceneName;
            build();
        }

        internal static void Reset()
        {
            builders.Clear();
            pending.Clear();
            ActiveSceneName = null;
        }
    }
}
