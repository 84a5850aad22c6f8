/*
 * Animates a pickup that turns into a ball. MoveAndChange starts a coroutine that drops the item
 * to a fixed row, swaps its sprite to a ball after half a second, waits until GameManager reports
 * an end point, slides it there, then hides the renderer. Init stops any running sequence and
 * restores the pickup sprite, so it has to run before the item is reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Alpha;

public class BallItem : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    private Transform myTransform;
    
    private bool isChanged;
    
    private Coroutine coroutine;
    
    public bool IsChanged
    {
        get { return isChanged; }
    }
    
    private void Awake()
    {
        myTransform = transform;
    }
    
    public void Init()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        
        isChanged = false;
        spriteRenderer.enabled = true;
        spriteRenderer.sprite = Alpha.Singleton<BNB.SpriteManager>.Instance.GetSprite("item_addball");
    }
    
    public void MoveAndChange(Vector3 endPos)
    {
        coroutine = StartCoroutine(CoChangeBall(endPos));
    }
    
    public void MoveDown()
    {
        // Keeps the current x and moves the item to a fixed y row over 0.5 s. CoChangeBall waits
        // the same 0.5 s before changing the sprite.
        Vector3 end = new Vector3(myTransform.localPosition.x, -3.05f, 99);
        transform.DOMove(end, 0.5f);
    }
    
    public void MoveEndPoint(Vector3 endPos)
    {
        myTransform.DOMove(endPos, 0.3f);
    }
    
    public void ChangeBall()
    {
        isChanged = true;
        spriteRenderer.sprite = Alpha.Singleton<BNB.SpriteManager>.Instance.GetSprite("obj_ball");
        
        Vector3 end = new Vector3(myTransform.localPosition.x, -3.115f, 0);
        myTransform.localPosition = end;
    }
    
    private IEnumerator CoChangeBall(Vector3 endPos)
    {
        MoveDown();
        yield return new WaitForSeconds(0.5f);
        
        ChangeBall();
        
        // Polls once per frame. If HasEndPoint stays false, the coroutine waits here until Init
        // stops it.
        while (!Alpha.Singleton<GameManager>.Instance.HasEndPoint)
        {
            yield return new WaitForEndOfFrame();
        }
        
        MoveEndPoint(Alpha.Singleton<GameManager>.Instance.EndPoint);
        
        yield return new WaitForSeconds(0.3f);
        
        spriteRenderer.enabled = false;
        
        coroutine = null;
    }
}
