// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour and coroutines (Unity is not here):
// components attached to a GameObject, the enabled flag with OnEnable / OnDisable, and coroutines that
// the host's frame loop resumes (null / WaitForEndOfFrame: next frame, WaitForSeconds: scaled time,
// nested IEnumerator, CustomYieldInstruction, another Coroutine, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NotCopied] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && go != null && go.Alive && mb.awoken)
                {
                    if (value && !mb.enableCalled) mb.CallEnable();
                    else if (!value && mb.enableCalled) mb.CallDisable();
                }
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        [NotCopied] internal static List<MonoBehaviour> all = new List<MonoBehaviour>();

        [NotCopied] internal bool awoken;
        [NotCopied] internal bool started;
        [NotCopied] internal bool enableCalled;

        public MonoBehaviour() { all.Add(this); }

        internal void CallEnable()
        {
            enableCalled = true;
            Messages.Send(this, "OnEnable");
        }

        internal void CallDisable()
        {
            enableCalled = false;
            Messages.Send(this, "OnDisable");
        }

        // Update를 받을 수 있는 상태
        internal bool Live { get { return !destroyed && enabledFlag && go != null && go.Alive && awoken; } }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.Alive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (go != null ? go.name : "?") + "' is inactive!");
                return null;
            }
            var c = new Coroutine();
            c.owner = this;
            c.stack.Push(routine);
            Coroutine.all.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Coroutine.all)
                if (c.owner == this && c.first == routine) c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Coroutine.all)
                if (c.owner == this) c.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>keepWaiting이 false가 될 때까지 매 프레임 기다리는 yield 대상 (DOTween의 WaitForCompletion도 이것을 상속한다).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static List<Coroutine> all = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int resumeFrame;
        double resumeTime = -1;
        object waitOn;

        internal IEnumerator first { get { return stack.Count > 0 ? System.Linq.Enumerable.Last(stack) : null; } }

        internal bool Ready()
        {
            if (Time.frameCount < resumeFrame) return false;
            if (resumeTime >= 0 && Time.timeD + 1e-6 < resumeTime) return false;
            if (waitOn is Coroutine c && !c.done) return false;
            if (waitOn is AsyncOperation op && !op.isDone) return false;
            return true;
        }

        /// <summary>다음 yield까지 돌린다. 중첩된 IEnumerator는 바로 그 안으로 들어간다.</summary>
        internal void Step()
        {
            resumeFrame = 0;
            resumeTime = -1;
            waitOn = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Host.Report(e);
                    done = true;
                    return;
                }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                // Any yield that is not a nested enumerator, WaitForEndOfFrame included, resumes
                // no earlier than the next frame. Unity instead resumes WaitForEndOfFrame at the
                // end of the same frame, after rendering.
                resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) resumeTime = Time.timeD + w.seconds;
                else if (y is Coroutine || y is AsyncOperation) waitOn = y;
                return;
            }
            done = true;
        }

        // 프레임마다 Host가 부른다.
        internal static void RunAll()
        {
            foreach (var c in all.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.Alive) { c.done = true; continue; }
                if (c.Ready()) c.Step();
            }
            all.RemoveAll(c => c.done);
        }
    }
}
