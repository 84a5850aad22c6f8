// Stand-in for UnityEngine's Transform and RectTransform (Unity is not here): the parent / child
// hierarchy, local position / Euler angles / scale, and world values derived from the parents.
// A RectTransform's anchoredPosition is its local x, y; its rect comes from sizeDelta, anchors and pivot.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NotCopied] internal Transform parentT;
        [NotCopied] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Vector3 localEuler;
        internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localEuler; } set { localEuler = Wrap(value); } }
        /// <summary>
        /// Read-only in this stub, whereas Unity's localRotation can also be set; rotations here
        /// are kept only as Euler angles.
        /// </summary>
        public Quaternion localRotation { get { return Quaternion.Euler(localEuler); } }

        /// <summary>
        /// Also read-only here, unlike Unity, where rotation has a setter; to turn an object in
        /// this stub, set eulerAngles or localEulerAngles.
        /// </summary>
        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
        }

        // 회전은 축마다 더해서 다룬다 (게임은 z축 회전만 쓴다).
        public Vector3 eulerAngles
        {
            get { return parentT == null ? localEuler : Wrap(parentT.eulerAngles + localEuler); }
            set { localEuler = parentT == null ? Wrap(value) : Wrap(value - parentT.eulerAngles); }
        }

        public Vector3 lossyScale
        {
            get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); }
        }

        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public int childCount { get { return children.Count; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        static Vector3 Wrap(Vector3 e) { return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z)); }
        static float Wrap(float a)
        {
            a %= 360f;
            if (a < 0) a += 360f;
            return a;
        }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>직계 자식에서 이름으로 찾는다. "a/b" 경로도 된다.</summary>
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var ch in cur.children)
                    if (ch.name == part) { next = ch; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            for (var t = p; t != null; t = t.parentT)
                if (t == this) throw new InvalidOperationException("SetParent: a transform can't be its own ancestor.");
            Vector3 wp = position, we = eulerAngles, ws = lossyScale;
            gameObject.ChangeHierarchy(() =>
            {
                DetachFromParent();
                parentT = p;
                if (p != null) p.children.Add(this);
                if (worldPositionStays)
                {
                    position = wp;
                    eulerAngles = we;
                    Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                    localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                }
            });
        }

        internal void DetachFromParent()
        {
            if (parentT != null) parentT.children.Remove(this);
            parentT = null;
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        // Space.Self: 자기 회전 기준으로 옮긴다.
        public void Translate(Vector3 translation) { position += rotation * translation; }

        /// <summary>
        /// Adds the angles to the local Euler angles and wraps each into 0..360, whereas Unity
        /// composes the turn as a quaternion in local space; the two agree when only one axis
        /// turns, e.g. z 350 plus 20 gives 10.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) { localEulerAngles = localEuler + new Vector3(xAngle, yAngle, zAngle); }

        public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }
    }

    public class RectTransform : Transform
    {
        internal Vector2 sizeDeltaV;
        internal Vector2 anchorMinV = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMaxV = new Vector2(0.5f, 0.5f);
        internal Vector2 pivotV = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }

        public Vector2 sizeDelta { get { return sizeDeltaV; } set { sizeDeltaV = value; } }
        public Vector2 anchorMin { get { return anchorMinV; } set { anchorMinV = value; } }
        public Vector2 anchorMax { get { return anchorMaxV; } set { anchorMaxV = value; } }
        public Vector2 pivot { get { return pivotV; } set { pivotV = value; } }

        /// <summary>크기 = 부모 크기 × (anchorMax - anchorMin) + sizeDelta, 원점은 pivot 기준.</summary>
        public Rect rect
        {
            get
            {
                Vector2 ps = parentT is RectTransform prt ? prt.rect.size : Vector2.zero;
                float w = ps.x * (anchorMaxV.x - anchorMinV.x) + sizeDeltaV.x;
                float h = ps.y * (anchorMaxV.y - anchorMinV.y) + sizeDeltaV.y;
                return new Rect(-pivotV.x * w, -pivotV.y * h, w, h);
            }
        }

    }
}
