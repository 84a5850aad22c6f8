/*
 * Deactivates this pooled object through ObjectPoolManager half a second after each enable,
 * restarting the timer on every reuse.
 */
using UnityEngine;
using System.Collections;
using Alpha;

public class FireLine : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine(CoRemove());
    }


    IEnumerator CoRemove()
    {
        yield return new WaitForSeconds(0.5f);

        Singleton<ObjectPoolManager>.Instance.Release(gameObject);
    }
}
