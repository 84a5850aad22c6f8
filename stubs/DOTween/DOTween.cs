// Stand-in for DOTween's static API and shortcut extensions (the real library is not here).
// Live tweens sit in one list that advances once per host frame (Host.Ticking) by the scaled
// Time.deltaTime; Host.Resetting empties it. A tween whose target was destroyed, or whose
// getter/setter/callback throws, is killed, as DOTween's safe mode does (the error still reaches the host).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        static T Add<T>(T t) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                Host.Ticking += Tick;
                Host.Resetting += () => tweens.Clear();
            }
            tweens.Add(t);
            return t;
        }

        // 시퀀스에 들어간 트윈은 시퀀스가 움직인다
        internal static void Nest(Tween t)
        {
            tweens.Remove(t);
        }

        // 오류를 낸 트윈은 죽이고, 나머지를 다 움직인 뒤 첫 오류를 다시 던진다 (Host.Errors 에 남는다)
        static void Tick()
        {
            Exception error = null;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                try
                {
                    if (t.TargetGone()) t.active = false;
                    else t.Update(Time.deltaTime);
                }
                catch (Exception e)
                {
                    t.active = false;
                    if (error == null) error = e;
                }
            }
            tweens.RemoveAll(t => !t.active);
            // Rethrowing the first error here differs from DOTween, which by default only logs
            // such errors as warnings and carries on.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        static List<Tween> Matching(object targetOrId)
        {
            if (targetOrId == null) return new List<Tween>();
            return tweens.FindAll(t => t.active && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId)));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, LerpV3);
        }

        // id 나 대상이 같은 트윈을 죽인다 (complete 면 끝값을 적용하고 OnComplete 후)
        public static int Kill(object targetOrId, bool complete = false)
        {
            var list = Matching(targetOrId);
            foreach (var t in list)
            {
                if (complete) t.Complete();
                t.active = false;
                tweens.Remove(t);
            }
            return list.Count;
        }

        public static int Complete(object targetOrId)
        {
            var list = Matching(targetOrId);
            foreach (var t in list)
            {
                t.Complete();
                if (!t.active) tweens.Remove(t);
            }
            return list.Count;
        }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            var t = new TweenerCore<T>(getter, setter, endValue, duration, lerp);
            t.target = target;
            return Add(t);
        }

        internal static Vector3 LerpV3(Vector3 a, Vector3 b, float f)
        {
            return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
        }

        internal static Vector2 LerpV2(Vector2 a, Vector2 b, float f)
        {
            return new Vector2(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f);
        }

        internal static Color LerpColor(Color a, Color b, float f)
        {
            return new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }

        // loops -1 = 무한, 0 은 1 로 친다
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }

        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new WaitForTweenCompletion(t); }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration, DOTween.LerpV3);
        }

        // y 만 움직이고 x, z 는 그때의 값을 둔다
        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.position.y, y =>
            {
                var p = target.position;
                p.y = y;
                target.position = p;
            }, endValue, duration, (a, b, f) => a + (b - a) * f);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, DOTween.LerpV3);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, DOTween.LerpV2);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration, DOTween.LerpColor);
        }

        // Image, TextMeshPro, TextMeshProUGUI
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration, DOTween.LerpColor);
        }
    }
}
