/*
 * Drives one ball. Init scales and hides it. Move launches it at a fixed speed, and Stop or
 * StopInPlace halts it and turns off its collider. While the ball moves, each collision increments
 * a counter that Move and Init reset; once the count passes five, FixedUpdate nudges any velocity
 * that has become nearly pure vertical or horizontal. MoveToUp turns the ball upward with a random
 * sideways push, and MoveToEndPoint tweens it to a point and then runs a callback.
 */
using System.Collections;
using System.Collections.Generic;
using Alpha;
using UnityEngine;
using BNB;
using DG.Tweening;

public class Ball : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;

    private Transform myTransform;
    private Rigidbody2D rigidbody;
    private CircleCollider2D circleCollider2D;
    private bool isMove;
    private Coroutine coroutine;

    private int nothingCollisionCount;

    public float speed = 7f;


    public Transform GetTransform
    {
        get { return myTransform;  }
    }
    public bool IsMove
    {
        get { return isMove; }
    }

    /// <summary>
    /// Scale is camSize / 5.68 capped at 1, so camSize 4.26 gives 0.75 and any size from 5.68 up
    /// keeps full scale. Init also stops a pending MoveToEndPoint coroutine so its callback cannot
    /// fire on a reset ball.
    /// </summary>
    public void Init(float camSize)
    {
        float scale = camSize / 5.68f;
        if (scale > 1) scale = 1;

        myTransform.localScale = Vector3.one * scale;
        circleCollider2D.enabled = false;
        nothingCollisionCount = 0;
        SetBooster(false);
        SetVisible(false);

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }
    public void ChangeOrderInLayer(int layer = 2)
    {
        spriteRenderer.sortingOrder = layer;
    }

    public void SetBooster(bool isBooster)
    {
        if (isBooster)
        {
            spriteRenderer.sprite = SpriteManager.Instance.GetSprite("obj_ball_power");
        }
        else
        {
            spriteRenderer.sprite = SpriteManager.Instance.GetSprite("obj_ball");
        }
    }

    public void SetVisible(bool isVisible)
    {
        spriteRenderer.enabled = isVisible;
    }

    public void Move(Vector3 dir)
    {
        SetVisible(true);
        isMove = true;
        circleCollider2D.enabled = true;
        rigidbody.velocity = dir * speed;
        nothingCollisionCount = 0;
    }
    public void MoveToUp()
    {
        var randomValue = Random.Range(0, 2);
        Vector3 direction = rigidbody.velocity.normalized;
        if(randomValue == 1)
        {
            randomValue = Random.Range(0, 81);
            // randomValue / 180 is integer division, so the angle is 0 for 0–179 and 1 for
            // 180–360. That subtracts cos 0 = 1 or cos π = -1 from x.
            direction.x -= Mathf.Cos(randomValue / 180 * Mathf.PI);
        }
        else
        {
            // The maximum of Range is exclusive, so this yields 280 to 360. Values 280–359 divide
            // to 1 and add 1 to x, while 360 divides to 2, so cos 2π subtracts 1 instead.
            randomValue = Random.Range(280, 361);
            direction.x -= Mathf.Cos(randomValue / 180 * Mathf.PI);
        }
        // Forcing y positive makes the new path head upward, and renormalising afterwards keeps
        // the ball at its set speed.
        direction.y = Mathf.Abs(direction.y);
        rigidbody.velocity = direction.normalized * speed;
    }
    public void MoveToEndPoint(Vector3 pos, System.Action callback = null)
    {
        coroutine = StartCoroutine(CoMoveToEndPoint(pos, callback));
    }
    private IEnumerator CoMoveToEndPoint(Vector3 pos, System.Action callback)
    {
        myTransform.DOMove(pos, 0.3f);
        // Waits 0.01 s longer than the 0.3 s tween so the ball has arrived before the callback
        // runs.
        yield return new WaitForSeconds(0.31f);
        if(callback!=null)
        {
            callback();
        }
        coroutine = null;
    }

    public void Stop()
    {
        isMove = false;
        circleCollider2D.enabled = false;
        rigidbody.velocity = Vector3.zero;
        // Unlike StopInPlace, Stop also snaps the ball to local y -0.04.
        myTransform.localPosition = new Vector3(myTransform.localPosition.x, -0.04f, myTransform.localPosition.z);
    }
    public void StopInPlace()
    {
        isMove = false;
        circleCollider2D.enabled = false;
        rigidbody.velocity = Vector3.zero;
    }


    private void Awake()
    {
        myTransform = transform;
        rigidbody = GetComponent<Rigidbody2D>();
        circleCollider2D = GetComponent<CircleCollider2D>();
    }

    private void FixedUpdate()
    {
        if (isMove)
        {
            // Example at speed 7: a velocity of (0.01, 5) becomes (3.5, 5), keeping y and giving x
            // half the speed, while (4, 0.02) becomes (4, -3.5).
            if (nothingCollisionCount > 5)
            {
                var vel = rigidbody.velocity;
                if(Mathf.Abs(vel.x) < 0.05f)
                {
                    vel.x = 0.5f;
                    vel.y = vel.y / speed;
                    rigidbody.velocity = vel * speed;
                }
                if(Mathf.Abs(vel.y) < 0.05f)
                {
                    vel.y = -0.5f;
                    vel.x = vel.x / speed;
                    rigidbody.velocity = vel * speed;
                }
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (isMove)
        {
            nothingCollisionCount++;
        }
    }
}
