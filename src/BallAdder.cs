/*
 * Deactivates this pooled object through ObjectPoolManager 3.5 seconds after each enable, so every
 * reuse restarts the timer.
 */
using UnityEngine;
using System.Collections;
using Alpha;

public class BallAdder : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine(CoRemove());
    }


    IEnumerator CoRemove()
    {
        yield return new WaitForSeconds(3.5f);

        Singleton<ObjectPoolManager>.Instance.Release(gameObject);
    }
}
