/*
 * Moves a pooled reward object between two world positions over 0.5 seconds, then runs the arrival
 * callback and returns the object to the pool.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Alpha;

/// <summary>
/// 보상 코인 연출. from에서 to로 날아간 뒤 콜백을 부르고 풀로 돌아간다.
/// </summary>
public class RubyItem : MonoBehaviour
{
    private const float moveTime = 0.5f;

    private Transform myTransform;

    private void Awake()
    {
        myTransform = transform;
    }

    public void StartMove(Vector3 from, Vector3 to, System.Action onArrive)
    {
        StartCoroutine(CoMove(from, to, onArrive));
    }

    private IEnumerator CoMove(Vector3 from, Vector3 to, System.Action onArrive)
    {
        myTransform.position = from;
        myTransform.DOMove(to, moveTime);

        // Waits as long as the tween runs, so the callback fires on arrival.
        yield return new WaitForSeconds(moveTime);

        if (onArrive != null) onArrive();

        Alpha.Singleton<ObjectPoolManager>.Instance.Release(gameObject);
    }
}
