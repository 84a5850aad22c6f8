/*
 * One-use item block that, when a ball passes through its trigger, calls OnCollistion on the live
 * blocks in its column up to the first block above height 7, shows a vertical line effect, and is
 * removed at the next turn.
 */
using UnityEngine;

public class ColumnHitBlock : CBlock
{
    private bool isHit;

    public override void SetInfo()
    {
        isHit = false;
        life = 1;
    }

    public override void Undo(int life)
    {
        isHit = false;
    }

    public override void HitBlock()
    {
    }

    public override void OnCollistion(Collision2D collision)
    {
    }

    public override void OnTrigger(Collider2D collider)
    {
        isHit = true;

        CBlock _block = null;

        int slotIndex = (this.Height + 5) * GameManager.Instance.Width + x;
        // slotIndex % Width equals x, so the scan starts in slot row 0 and steps one row up per
        // Width; with Width 7 and x 3 it visits 3, 10, 17 and so on.
        for (int i = slotIndex % GameManager.Instance.Width; i < GameManager.Instance.Slots.Count; i += GameManager.Instance.Width)
        {
            _block = GameManager.Instance.Slots[i].Block;
            if(_block != null)
            {
                if(_block.Height > 7)
                {
                    break;
                }
                if(_block != this && !_block.IsRemove)
                {
                    _block.OnCollistion(null);
                }
            }
        }
        GameObject itemLine = ObjectPoolManager.Instance.GetObject("ItemLine");
        itemLine.transform.position = myTransform.position;
        itemLine.transform.localEulerAngles = new Vector3(0, 0, 90);
    }

    public override void MoveDown()
    {
        // A triggered block is removed on the next turn instead of moving.
        if(isHit)
        {
            isRemove = true;
            GameManager.Instance.RemoveBlock(this);
        }
        else
        {
            base.MoveDown();
            if(Height == GAMEOVER_HEIGHT)
            {
                isRemove = true;
                GameManager.Instance.RemoveBlock(this);
            }
        }
    }
}
