/*
 * Uses the brick sprite for the given index with the _lu suffix.
 */
using UnityEngine;

public class LUBlock : CBlock
{
    public override void SetSprite(int index)
    {
        string key = string.Format("obj_brick_{0}_lu", index);
        spriteRenderer.sprite = BNB.SpriteManager.Instance.GetSprite(key);
    }
}
