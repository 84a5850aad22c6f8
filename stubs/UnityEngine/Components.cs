// Stand-in for UnityEngine's state-only components and assets (Unity is not here): SpriteRenderer, Sprite,
// Animator, AudioSource, AudioClip, Rendering.SortingGroup, ScriptableObject, and the attributes the scripts
// carry (SerializeField, Header, Range, HideInInspector, RequireComponent, PropertyAttribute).
// Nothing is drawn or heard: these only remember what the scripts set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    /// <summary>AddComponent가 먼저 붙여 주는 컴포넌트 타입들.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    /// <summary>이름만 가진 빈 스프라이트. 호스트는 new Sprite("obj_ball")로 만든다.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool enabled = true;
        public int sortingOrder;
    }

    /// <summary>트리거 이름만 기억한다 (상태 기계는 없다).</summary>
    public class Animator : Behaviour
    {
        internal readonly HashSet<string> triggers = new HashSet<string>();

        /// <summary>
        /// A trigger stays set until ResetTrigger is called. In Unity, a transition that uses the
        /// trigger consumes it.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return triggers.Contains(name); }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>소리는 나지 않는다. isPlaying은 클립 길이 동안 (loop면 멈출 때까지) 참이다.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        /// <summary>
        /// This is a plain field, so a value outside 0..1 is kept as set. Unity clamps volume to
        /// that range.
        /// </summary>
        public float volume = 1f;

        [NotCopied] double startAt = -1;   // 재생 시작 시각 (realtime)
        [NotCopied] bool playing;

        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null) return false;
                double now = Time.unscaledD;
                if (now < startAt) return false;
                if (loop) return true;
                return now < startAt + clip.length;
            }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            playing = true;
            startAt = Time.unscaledD + delay;
        }

        public void Stop() { playing = false; }
    }

    public abstract class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.Loaded();
            return so;
        }

        // Awake / OnEnable을 이름으로 찾아 부른다.
        internal void Loaded()
        {
            Call("Awake");
            Call("OnEnable");
        }

        void Call(string message)
        {
            for (var t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(this, null); }
                catch (System.Reflection.TargetInvocationException e) { Host.Report(e.InnerException ?? e); }
                return;
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
