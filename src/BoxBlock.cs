/*
 * Chooses its sprite by index, so index 3 loads obj_brick_3.
 */
using Alpha;
using BNB;
using UnityEngine;

public class BoxBlock : CBlock
{
    public override void SetSprite(int index)
    {
        var name = string.Format("obj_brick_{0}", index);
        spriteRenderer.sprite = SpriteManager.Instance.GetSprite(name);
    }
}
