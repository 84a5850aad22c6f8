/*
 * Uses the brick sprite for the given index with the _ld suffix.
 */
using UnityEngine;

public class LDBlock : CBlock
{
    public override void SetSprite(int index)
    {
        string key = string.Format("obj_brick_{0}_ld", index);
        spriteRenderer.sprite = BNB.SpriteManager.Instance.GetSprite(key);
    }
}
