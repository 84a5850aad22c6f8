// Stand-in for UnityEngine's 2D physics (Unity is not here): Rigidbody2D, Collider2D, BoxCollider2D,
// CircleCollider2D, Collision2D, RaycastHit2D, Physics2D.Linecast and LayerMask. Plain and small:
// a body moves by its velocity each fixed step; a circle body bounces off enabled, non-trigger boxes of
// other objects (velocity reflected, pushed out) and both sides get OnCollisionEnter2D; trigger boxes
// give OnTriggerEnter2D once on entering. Sub-steps keep a fast ball from tunnelling. Rotation is ignored;
// bodies never collide with each other.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        [NotCopied] internal static List<Rigidbody2D> all = new List<Rigidbody2D>();
        [NotCopied] internal HashSet<Collider2D> touching = new HashSet<Collider2D>();
        [NotCopied] internal HashSet<Collider2D> inTriggers = new HashSet<Collider2D>();

        public Rigidbody2D() { all.Add(this); }

        /// <summary>
        /// Only this velocity moves a body in this stub; Unity also applies gravity (gravityScale 1
        /// by default), mass and drag, and none of these exist here.
        /// </summary>
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
        [NotCopied] internal static List<Collider2D> all = new List<Collider2D>();

        public Collider2D() { all.Add(this); }

        public bool isTrigger;
        public Vector2 offset;

        internal bool Usable { get { return !destroyed && enabledFlag && go.Alive; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        // 월드 좌표의 상자 (회전 무시)
        internal void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale;
            Vector2 c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            Vector2 half = new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            min = c - half;
            max = c + half;
        }

        internal bool Contains(Vector2 p)
        {
            Bounds(out var min, out var max);
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }    // 상대 오브젝트
        public Collider2D collider { get; internal set; }      // 상대 콜라이더
        public Collider2D otherCollider { get; internal set; } // 내 콜라이더
        public Transform transform { get { return gameObject.transform; } }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;
        public Collider2D collider;

        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "BG" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Physics2D
    {
        /// <summary>a에서 b로 가는 선분이 처음 만나는 상자 콜라이더 (layerMask에 든 레이어만).</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            var best = new RaycastHit2D();
            float bestT = float.MaxValue;
            Vector2 d = end - start;
            foreach (var col in Collider2D.all.ToArray())
            {
                // Only box colliders are tested here; Unity's Linecast also hits circle and other
                // 2D collider shapes whose layer is in the mask.
                if (!(col is BoxCollider2D box) || !box.Usable || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                box.Bounds(out var min, out var max);
                if (!Segment(start, d, min, max, out float t, out Vector2 n)) continue;
                if (t < bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D { point = start + d * t, normal = n, fraction = t, distance = d.magnitude * t, collider = box };
                }
            }
            return best;
        }

        // 선분-상자 교차 (slab 방식). 시작점이 안에 있으면 t = 0, 법선은 진행 반대 방향.
        static bool Segment(Vector2 p, Vector2 d, Vector2 min, Vector2 max, out float t, out Vector2 normal)
        {
            t = 0;
            normal = Vector2.zero;
            if (p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y)
            {
                normal = -d.normalized;
                return true;
            }
            float tEnter = 0f, tExit = 1f;
            Vector2 nEnter = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? p.x : p.y, dir = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(dir) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                Vector2 n1 = axis == 0 ? new Vector2(-1, 0) : new Vector2(0, -1);
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; n1 = -n1; }
                if (t1 > tEnter) { tEnter = t1; nEnter = n1; }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            t = tEnter;
            normal = nEnter;
            return true;
        }

        // 한 번의 sub-step에서 공이 움직일 수 있는 최대 거리
        const float MaxStep = 0.05f;

        /// <summary>고정 스텝 하나. Host가 FixedUpdate 뒤에 부른다.</summary>
        internal static void Step(float dt)
        {
            var boxes = new List<BoxCollider2D>();
            foreach (var col in Collider2D.all)
                if (col is BoxCollider2D box && box.Usable && box.GetComponent<Rigidbody2D>() == null) boxes.Add(box);
            foreach (var body in Rigidbody2D.all.ToArray())
            {
                if (body.destroyed || !body.gameObject.Alive) continue;
                float left = dt;
                while (left > 0f)
                {
                    var circle = body.GetComponent<CircleCollider2D>();
                    bool collide = circle != null && circle.Usable;
                    float speed = body.velocity.magnitude;
                    if (speed == 0f) break;
                    float h = collide ? Math.Min(left, MaxStep / speed) : left;
                    body.transform.position += (Vector3)(body.velocity * h);
                    left -= h;
                    if (collide && !Resolve(body, circle, boxes)) break;
                }
            }
        }

        // 겹친 상자를 처리한다. 몸체가 더 움직이면 안 되게 되면 false.
        static bool Resolve(Rigidbody2D body, CircleCollider2D circle, List<BoxCollider2D> boxes)
        {
            float r = circle.WorldRadius;
            var contacts = new List<(BoxCollider2D box, float depth)>();
            var triggers = new HashSet<Collider2D>();
            Vector2 c = body.transform.position;
            foreach (var box in boxes)
            {
                if (!box.Usable || box.gameObject == body.gameObject) continue;
                box.Bounds(out var min, out var max);
                Vector2 q = new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y));
                float dist = (c - q).magnitude;
                bool inside = c.x > min.x && c.x < max.x && c.y > min.y && c.y < max.y;
                if (!inside && dist >= r) continue;
                if (box.isTrigger) triggers.Add(box);
                else contacts.Add((box, inside ? r + 1f : r - dist));
            }

            // 트리거: 새로 들어간 것에만 OnTriggerEnter2D
            foreach (var t in triggers)
            {
                // A trigger the body has left just drops out of the set that replaces inTriggers
                // below; no OnTriggerExit2D or OnTriggerStay2D is ever sent, which Unity would
                // send.
                if (body.inTriggers.Contains(t)) continue;
                Dispatch(t.gameObject, "OnTriggerEnter2D", circle);
                Dispatch(body.gameObject, "OnTriggerEnter2D", t);
            }
            body.inTriggers = triggers;

            contacts.Sort((a, b) => b.depth.CompareTo(a.depth));
            var now = new HashSet<Collider2D>();
            foreach (var (box, _) in contacts)
            {
                if (!box.Usable || !circle.Usable) continue;
                c = body.transform.position;
                box.Bounds(out var min, out var max);
                Vector2 q = new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y));
                Vector2 n;
                bool inside = c.x > min.x && c.x < max.x && c.y > min.y && c.y < max.y;
                if (inside)
                {
                    // 중심이 상자 안: 가장 가까운 면으로 밀어낸다
                    float[] gaps = { c.x - min.x, max.x - c.x, c.y - min.y, max.y - c.y };
                    int k = Array.IndexOf(gaps, Math.Min(Math.Min(gaps[0], gaps[1]), Math.Min(gaps[2], gaps[3])));
                    n = k == 0 ? Vector2.left : k == 1 ? Vector2.right : k == 2 ? Vector2.down : Vector2.up;
                    q = k < 2 ? new Vector2(k == 0 ? min.x : max.x, c.y) : new Vector2(c.x, k == 2 ? min.y : max.y);
                }
                else
                {
                    if ((c - q).magnitude >= r) continue;
                    n = (c - q).normalized;
                }
                body.transform.position = new Vector3(q.x + n.x * (r + 0.001f), q.y + n.y * (r + 0.001f), body.transform.position.z);
                bool approaching = Vector2.Dot(body.velocity, n) < 0f;
                // The normal part of the velocity is mirrored with no loss, as with bounciness 1
                // and no friction; Unity takes bounce from the colliders' physics material, whose
                // default bounciness is 0, so there a body without one stops instead of bouncing.
                if (approaching) body.velocity = body.velocity - 2f * Vector2.Dot(body.velocity, n) * n;
                now.Add(box);
                // Enter is sent again on each approach even while the contact lasts, and Stay or
                // Exit never is; Unity sends OnCollisionEnter2D once per new contact, then
                // OnCollisionStay2D and OnCollisionExit2D.
                if (approaching || !body.touching.Contains(box))
                {
                    Dispatch(body.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = box.gameObject, collider = box, otherCollider = circle });
                    Dispatch(box.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = body.gameObject, collider = circle, otherCollider = box });
                }
            }
            body.touching = now;
            return !body.destroyed && body.gameObject.Alive && circle.Usable;
        }

        static void Dispatch(GameObject target, string message, object arg)
        {
            foreach (var c in target.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && target.Alive) Messages.Send(mb, message, arg);
        }
    }
}
