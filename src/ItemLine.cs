/*
 * Plays the "line" sound each time it is enabled, then deactivates this pooled object through
 * ObjectPoolManager half a second later.
 */
using UnityEngine;
using System.Collections;
using Alpha;

public class ItemLine : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine(CoRemove());
    }


    IEnumerator CoRemove()
    {
        APSound.Play("line", 1f, false);
        yield return new WaitForSeconds(0.5f);

        Singleton<ObjectPoolManager>.Instance.Release(gameObject);
    }
}
