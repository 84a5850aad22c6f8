/*
 * Deactivates this pooled object through ObjectPoolManager 2 seconds after each enable, so every
 * reuse restarts the timer.
 */
using UnityEngine;
using System.Collections;
using Alpha;

public class BlockCrash : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine(CoRemove());
    }


    IEnumerator CoRemove()
    {
        yield return new WaitForSeconds(2.0f);

        Singleton<ObjectPoolManager>.Instance.Release(gameObject);
    }
}
