/*
 * Block that takes hits like the base block, including booster splash, but never moves down and
 * uses the plain brick sprite.
 */
using UnityEngine;

public class FixedBlock : CBlock
{
    public override void SetSprite(int index)
    {
        string key = string.Format("obj_brick_{0}", index);
        spriteRenderer.sprite = BNB.SpriteManager.Instance.GetSprite(key);
    }

    public override void SetInfo()
    {
    }

    public override void MoveDown()
    {
    }

    public override void OnCollistion(Collision2D collision)
    {
        base.OnCollistion(collision);
    }
}
