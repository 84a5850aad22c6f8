/*
 * A pooled effect with a short life. Each time it is enabled, it starts a two-second timer that
 * returns the object to ObjectPoolManager, so Init only has to place it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alpha;

public class BoosterItem : MonoBehaviour
{
    private Transform myTransform;
    
    private void Awake()
    {
        myTransform = transform;
    }
    
    private void OnEnable()
    {
        StartCoroutine(CoRemove());
    }
    
    private IEnumerator CoRemove()
    {
        yield return new WaitForSeconds(2);
        
        Alpha.Singleton<ObjectPoolManager>.Instance.Release(gameObject);
    }
    
    public void Init(Vector3 pos)
    {
        myTransform.position = pos;
    }
}
