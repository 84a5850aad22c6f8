/*
 * Uses the brick sprite for the given index with the _ru suffix.
 */
using UnityEngine;

public class RUBlock : CBlock
{
    public override void SetSprite(int index)
    {
        string key = string.Format("obj_brick_{0}_ru", index);
        spriteRenderer.sprite = BNB.SpriteManager.Instance.GetSprite(key);
    }
}
