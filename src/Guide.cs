/*
 * Switches one sprite renderer between the ball sprite and the guide sprite, both taken from the
 * shared sprite manager.
 */
using UnityEngine;

public class Guide : MonoBehaviour
{
    [SerializeField] SpriteRenderer spriteRenderer = null;

    public void SetImage(bool isBall)
    {
        if (isBall)
        {
            spriteRenderer.sprite = Alpha.Singleton<BNB.SpriteManager>.Instance.GetSprite("obj_ball");
        }
        else
        {
            spriteRenderer.sprite = Alpha.Singleton<BNB.SpriteManager>.Instance.GetSprite("obj_guide");
        }
    }
}
