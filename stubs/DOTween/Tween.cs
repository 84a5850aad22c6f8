// Stand-in for DOTween (DG.Tweening; the real library is not here): tweens, tweeners and sequences.
// A tween is moved to a time on its timeline with Goto; loops (Restart or Yoyo) fold that time
// into one loop. Every ease runs linear. Tweens are advanced by DOTween (see DOTween.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
    }

    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float duration;
        internal int loops = 1;                    // -1 = 무한
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;         // 보관만 한다 (항상 선형)
        internal TweenCallback onComplete;

        internal bool active = true;               // Kill 되면 false
        internal bool playing = true;
        internal bool started;                     // 시작값을 읽었는가
        internal bool isComplete;
        internal float elapsed;                    // 반복을 포함한 진행 시간
        internal float lastLoopTime;

        // 시퀀스 안에서의 시작 시각과 마지막 로컬 시간
        internal float seqStart;
        internal float seqLocal;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal abstract void Startup();
        internal abstract void ApplyLoopTime(float t);

        // 대상이 파괴되었는가
        internal virtual bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        // 전체 타임라인의 시각 t 로 옮긴다
        internal void Goto(float t)
        {
            if (!started)
            {
                started = true;
                Startup();
            }

            int loop;
            float loopTime;
            if (duration <= 0f) { loop = 0; loopTime = 0f; }
            else if (loops >= 0 && t >= duration * loops) { loop = loops - 1; loopTime = duration; }
            else { loop = (int)(t / duration); loopTime = t - loop * duration; }

            if (loopType == LoopType.Yoyo && loop % 2 == 1) loopTime = duration - loopTime;

            ApplyLoopTime(loopTime);
            lastLoopTime = loopTime;
        }

        // 한 프레임 진행 (최상위 트윈만)
        internal void Update(float dt)
        {
            if (!playing || isComplete) return;
            elapsed += dt;
            if (loops >= 0 && elapsed >= FullDuration) Complete();
            else Goto(elapsed);
        }

        // 끝값을 적용하고 OnComplete 를 한 번 부른 뒤 죽는다. 무한 반복이면 아무것도 하지 않는다.
        internal void Complete()
        {
            if (isComplete || loops < 0) return;
            elapsed = FullDuration;
            Goto(elapsed);
            isComplete = true;
            playing = false;
            active = false;
            if (onComplete != null) onComplete();
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // 값 하나를 getter/setter 로 시작값에서 끝값까지 옮긴다
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T endValue;
        T startValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup() { startValue = getter(); }

        internal override void ApplyLoopTime(float t)
        {
            float f = duration <= 0f ? 1f : t / duration;
            setter(lerp(startValue, endValue, f));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();

        // 앞의 것이 끝난 뒤에 이어 붙인다
        public Sequence Append(Tween t)
        {
            DOTween.Nest(t);
            t.seqStart = duration;
            t.seqLocal = 0f;
            children.Add(t);
            duration += t.FullDuration;
            return this;
        }

        internal override void Startup() { }

        // 움직인 자식만 옮긴다. 뒤로 갈 때는 뒤의 자식부터라 앞 자식의 값이 남는다.
        internal override void ApplyLoopTime(float t)
        {
            bool backward = t < lastLoopTime;
            for (int k = 0; k < children.Count; k++)
            {
                var c = children[backward ? children.Count - 1 - k : k];
                float local = Mathf.Clamp(t - c.seqStart, 0f, c.FullDuration);
                if (!c.started && local <= 0f) continue;
                if (c.started && local == c.seqLocal) continue;
                c.seqLocal = local;
                c.Goto(local);
            }
        }

        internal override bool TargetGone()
        {
            if (base.TargetGone()) return true;
            foreach (var c in children) if (c.TargetGone()) return true;
            return false;
        }
    }

    // 코루틴에서 트윈이 끝나거나 죽을 때까지 기다린다
    public sealed class WaitForTweenCompletion : CustomYieldInstruction
    {
        readonly Tween tween;

        internal WaitForTweenCompletion(Tween tween) { this.tween = tween; }

        public override bool keepWaiting { get { return tween.active && !tween.isComplete; } }
    }
}
