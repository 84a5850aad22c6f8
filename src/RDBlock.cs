/*
 * Uses the brick sprite for the given index with the _rd suffix.
 */
using UnityEngine;

public class RDBlock : CBlock
{
    public override void SetSprite(int index)
    {
        string key = string.Format("obj_brick_{0}_rd", index);
        spriteRenderer.sprite = BNB.SpriteManager.Instance.GetSprite(key);
    }
}
