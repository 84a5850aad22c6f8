/*
 * One-use item block that, when a ball passes through its trigger, calls OnCollistion on every
 * other non-removed block in its row, shows a horizontal line effect, and is removed at the next
 * turn.
 */
using UnityEngine;

public class RowHitBlock : CBlock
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
        // Example: Width 7 and slotIndex 37 give row start 37 - 2 = 35, so slots 35 to 41 are
        // visited.
        int rowStartIndex = slotIndex - (slotIndex % GameManager.Instance.Width);
        // Covers the whole row from its first slot.
        for(int i = rowStartIndex; i < rowStartIndex + GameManager.Instance.Width; ++i)
        {
            _block = GameManager.Instance.Slots[i].Block;
            if(_block == null)
            {
                continue;
            }
            if(this == _block)
            {
                continue;
            }
            if(_block.IsRemove)
            {
                continue;
            }
            // The base handler does not read the collision argument, so null only matters to
            // overrides; with a booster active each hit also splashes the 3x3 area around that
            // block.
            _block.OnCollistion(null);
        }
        GameObject itemLine = ObjectPoolManager.Instance.GetObject("ItemLine");
        itemLine.transform.position = myTransform.position;
        itemLine.transform.localEulerAngles = Vector3.zero;
    }

    public override void MoveDown()
    {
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
