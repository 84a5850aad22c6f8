/*
 * While enabled, loops a yoyo squash-and-stretch scale tween on the target. When disabled, it
 * restores the scale captured in Awake.
 */
using DG.Tweening;
using UnityEngine;

public class PuddingAnimation : MonoBehaviour
{
    [SerializeField]
    Transform target;

    [SerializeField]
    Vector2 scaleFactor = new Vector2( 1.02f, 0.97f);

    Vector3 originScale = Vector3.zero;

    private void Awake()
    {
        if ( target == null )
        {
            target = transform;
        }

        originScale = target.localScale;
    }

    private void OnEnable()
    {
        Do();
	}

    private void OnDisable()
    {
        Stop();
    }

    void Do()
    {
        // Killing earlier tweens on the target first keeps repeated enables from stacking loops.
        DOTween.Kill( target );
        // The tween's target scale is absolute, not a multiple of originScale: with the defaults
        // it pulses each second between the current scale and x 1.02, y 0.97, keeping z.
        target.DOScale( new Vector3(scaleFactor.x, scaleFactor.y, target.localScale.z ), 1.0f).SetLoops(-1, LoopType.Yoyo ).SetEase( Ease.InOutCubic );
	}

    void Stop()
    {
        DOTween.Kill( target );
        target.localScale = originScale;
    }
}
