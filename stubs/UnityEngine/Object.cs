// Stand-in for UnityEngine's Object and GameObject (Unity is not here): names, the "destroyed equals null"
// rule, Instantiate as a deep copy, Destroy, DontDestroyOnLoad, FindObjectOfType(s), the GameObject's
// component list, active state and the Awake / OnEnable / OnDisable / OnDestroy messages that go with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Instantiate가 복사하지 않는 내부 장부 필드 표시.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NotCopiedAttribute : Attribute { }

    public class Object
    {
        [NotCopied] internal bool destroyed;
        [NotCopied] string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }

        // Unity처럼 파괴된 오브젝트는 null과 같다.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and Components can be copied in this stub. Any other Object, such
            // as a ScriptableObject, throws NotSupportedException here, while Unity's Instantiate
            // clones those as well.
            if (src == null) throw new NotSupportedException("Instantiate: only GameObjects and Components are copied here.");
            var map = Copier.CopyTree(src, parent);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            // The destroy is deferred only while Host.inFrame is true. Outside a frame the object
            // is torn down at once, as DestroyImmediate would do. Unity always delays Destroy
            // until after the current Update loop.
            if (Host.inFrame) Host.pendingDestroy.Add(obj);
            else DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyNow(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go)
            {
                go.transform.DetachFromParent();
                go.DestroyTree();
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    bool live = c.gameObject.Alive;
                    if (live && mb.enableCalled) mb.CallDisable();
                    mb.StopAllCoroutines();
                    if (mb.awoken) Messages.Send(mb, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            // Flags the top of the hierarchy, so the whole tree of a child object is kept across
            // loads. Unity honours DontDestroyOnLoad only for root GameObjects, or components on
            // them, and logs a warning for any other object.
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            var found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (!go.Alive) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }
    }

    public sealed class GameObject : Object
    {
        [NotCopied] internal static List<GameObject> all = new List<GameObject>();

        [NotCopied] internal List<Component> components = new List<Component>();
        [NotCopied] internal bool activeFlag = true;
        [NotCopied] internal bool asset;        // Host.Prefab로 만든 원본: 메시지도 검색도 없다
        [NotCopied] internal bool dontDestroy;
        [NotCopied] string goName;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool withTransform)
        {
            goName = name;
            asset = Host.prefabDepth > 0;
            if (withTransform)
            {
                var t = new Transform();
                t.go = this;
                this.components.Add(t);
            }
            all.Add(this);
        }

        public override string name { get { return goName; } set { goName = value; } }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeFlag) return false;
                var p = transform.parentT;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        // 메시지를 받을 수 있는 상태: 장면 안에 있고, 계층에서 켜져 있고, 파괴되지 않았다.
        internal bool Alive { get { return !destroyed && !asset && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            ChangeHierarchy(() => activeFlag = value);
        }

        /// <summary>
        /// change를 실행하고, 그 전후로 켜짐 상태가 바뀐 하위 오브젝트들에 Awake/OnEnable 또는 OnDisable을 보낸다.
        /// </summary>
        internal void ChangeHierarchy(Action change)
        {
            var subtree = new List<GameObject>();
            Collect(subtree);
            var before = new bool[subtree.Count];
            for (int i = 0; i < subtree.Count; i++) before[i] = subtree[i].Alive;
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                var go = subtree[i];
                bool now = go.Alive;
                if (!before[i] && now) go.OnActivated();
                else if (before[i] && !now) go.OnDeactivated();
            }
        }

        internal void Collect(List<GameObject> list)
        {
            list.Add(this);
            foreach (var c in transform.children.ToArray()) c.gameObject.Collect(list);
        }

        internal void OnActivated()
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                if (!Alive) return;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Messages.Send(mb, "Awake");
                }
                if (mb.enabledFlag && !mb.enableCalled && Alive) mb.CallEnable();
            }
        }

        void OnDeactivated()
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (mb.enableCalled) mb.CallDisable();
                mb.StopAllCoroutines();
            }
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            if (Alive) OnDeactivated();
            foreach (var c in components)
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !asset) Messages.Send(mb, "OnDestroy");
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) return MakeRectTransform();

            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
                }
            }

            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb && Alive)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.enabledFlag && !mb.enableCalled && Alive) mb.CallEnable();
            }
            return c;
        }

        // 보통 Transform을 같은 자리의 RectTransform으로 바꾼다.
        RectTransform MakeRectTransform()
        {
            if (components[0] is RectTransform existing) return existing;
            var old = (Transform)components[0];
            var rt = new RectTransform();
            rt.go = this;
            rt.localPos = old.localPos;
            rt.localEuler = old.localEuler;
            rt.localScl = old.localScl;
            rt.parentT = old.parentT;
            rt.children = old.children;
            foreach (var ch in rt.children) ch.parentT = rt;
            if (old.parentT != null)
            {
                int i = old.parentT.children.IndexOf(old);
                old.parentT.children[i] = rt;
            }
            components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            return GetComponent(typeof(T)) is T t ? t : default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var ch in transform.children)
            {
                var found = ch.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            var all = new List<GameObject>();
            Collect(all);
            foreach (var go in all)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                list.AddRange(go.GetComponents<T>());
            }
            return list.ToArray();
        }

        /// <summary>
        /// Walks from this object up through every parent without checking activeInHierarchy, so
        /// inactive objects are searched too. Unity's GetComponentInParent&lt;T&gt;() without
        /// includeInactive returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// Invokes the method on every non-destroyed MonoBehaviour whether or not this object is
        /// active. Unity does not send messages to inactive GameObjects. Logging an error when no
        /// receiver exists matches Unity's default RequireReceiver option.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool any = false;
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.destroyed)
                    any |= value == null ? Messages.Send(mb, methodName) : Messages.Send(mb, methodName, value);
            }
            if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    /// <summary>메시지(이름으로 찾는 메서드) 호출. 접근 한정자와 상관없이 찾는다.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var found)) return found;
            MethodInfo best = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount) { best = m; break; }
                    if (n == 0 && best == null) best = m;  // 인자를 받지 않는 판도 Unity처럼 부른다
                }
            }
            cache[key] = best;
            return best;
        }

        internal static bool Has(MonoBehaviour target, string name)
        {
            return Find(target.GetType(), name, 0) != null || Find(target.GetType(), name, 1) != null;
        }

        /// <summary>메서드가 있으면 부르고 true. 예외는 Unity처럼 기록만 하고 계속 간다.</summary>
        internal static bool Send(MonoBehaviour target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                if (r is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Host.Report(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Host.Report(e);
            }
            return true;
        }
    }

    /// <summary>Instantiate의 깊은 복사. 복사본 안을 가리키던 참조는 복사본 쪽으로 옮긴다.</summary>
    internal static class Copier
    {
        internal static Dictionary<object, object> CopyTree(GameObject src, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CopyObject(src, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map, true);

            var rt = root.transform;
            if (parent == null)
            {
                // 부모 없이 만들면 원본의 월드 위치, 회전, 크기를 가진다.
                rt.localPos = src.transform.position;
                rt.localEuler = src.transform.eulerAngles;
                rt.localScl = src.transform.lossyScale;
            }
            else
            {
                rt.parentT = parent;
                parent.children.Add(rt);
            }
            root.name = src.name + "(Clone)";

            if (root.Alive)
            {
                var list = new List<GameObject>();
                root.Collect(list);
                foreach (var go in list)
                    if (go.Alive) go.OnActivated();
            }
            return map;
        }

        static GameObject CopyObject(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, false);
            go.layer = src.layer;
            go.tag = src.tag;
            go.activeFlag = src.activeFlag;
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var ch in src.transform.children)
            {
                var childGo = CopyObject(ch.gameObject, map, pairs);
                childGo.transform.parentT = go.transform;
                go.transform.children.Add(childGo.transform);
            }
            return go;
        }

        static bool IsStubType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro") || ns.StartsWith("DG.");
        }

        // 스탠드인 타입의 필드는 모두, 게임 스크립트의 필드는 직렬화되는 것(public 또는 [SerializeField])만 옮긴다.
        // 나머지는 새 인스턴스의 필드 초기값 그대로 둔다 (Unity가 직렬화로 복사하는 것과 같다).
        static void CopyFields(object from, object to, Dictionary<object, object> map, bool serializedOnly)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool stub = IsStubType(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NotCopiedAttribute), false)) continue;
                    if (serializedOnly && !stub)
                    {
                        bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly;
                        if (!serialized) continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        // 복사되는 계층 안의 컴포넌트를 대상으로 하는 델리게이트(예: 버튼 리스너)는 복사본 쪽을 부르게 한다.
        static Delegate CopyDelegate(Delegate del, Dictionary<object, object> map)
        {
            // Rebuilds the invocation list one entry at a time. Each entry whose target is a
            // copied Object is re-created to point at the copy. Unity's Instantiate copies only
            // serialized state, so a clone there gets no plain delegate fields and no listeners
            // added at run time through AddListener.
            Delegate result = null;
            foreach (var d in del.GetInvocationList())
            {
                var one = d;
                if (d.Target is Object t && map.TryGetValue(t, out var mapped))
                    one = Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
                result = Delegate.Combine(result, one);
            }
            return result;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var vt = v.GetType();
            if (v is Delegate del) return CopyDelegate(del, map);
            if (vt.IsPrimitive || vt.IsEnum || vt.IsValueType || v is string || v is MemberInfo) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (vt.IsArray)
            {
                var src = (Array)v;
                var arr = Array.CreateInstance(vt.GetElementType(), src.Length);
                map[v] = arr;
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), map), i);
                return arr;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                map[v] = list;
                foreach (var e in (IList)v) list.Add(CopyValue(e, map));
                return list;
            }
            if (vt.Assembly == typeof(Object).Assembly)
            {
                // 게임/스탠드인의 일반 클래스 ([Serializable] 데이터 등): 필드째 복사
                var copy = RuntimeHelpers.GetUninitializedObject(vt);
                map[v] = copy;
                CopyFields(v, copy, map, false);
                return copy;
            }
            // Unity does not serialize dictionaries or hash sets, so in a Unity clone such a field
            // keeps whatever its field initializer gives. Here a public or [SerializeField] field
            // of such a type gets a new collection built from the original's contents. The entries
            // themselves stay shared with the original.
            if (v is IEnumerable && vt.IsGenericType)
            {
                // Dictionary, HashSet 등은 얕게 새로 만든다 (원본과 공유하지 않도록).
                try { var c = Activator.CreateInstance(vt, v); map[v] = c; return c; }
                catch (Exception) { }
            }
            return v;
        }
    }
}
