/*
 * Hands whatever hits this bottom edge to GameManager.StopBall.
 */
using Alpha;
using UnityEngine;

public class BgBottomCollider : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        GameManager.Instance.StopBall(collision.gameObject);
    }
}
