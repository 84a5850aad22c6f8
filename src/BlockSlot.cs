/*
 * One grid cell holding an optional block and a one-step undo snapshot. SetUndoData records the
 * block's life and index, or -1 for both when HasBlock is false, and Undo passes the saved life
 * back to the block, so Block must not be null at that point.
 */
using Alpha;
using UnityEngine;

public class BlockSlot
{
    public BlockSlot()
    {
        Block = null;
        PrevIndex = -1;
    }
    ~BlockSlot()
    {
        Block = null;
        PrevLife = -1;
        PrevIndex = -1;
    }
    public CBlock Block { get; set; }
    public int PrevLife { get; private set; }
    /// <summary>
    /// Prev index.
    /// </summary>
    public int PrevIndex { get; private set; }
    public bool HasBlock()
    {
        if (Block == null)
        {
            return false;
        }
        if (Block.TT == TileType.NONE)
        {
            return false;
        }
        if(Block.IsRemove)
        {
            return false;
        }
        return true;
    }
    public void SetUndoData()
    {
        if (HasBlock())
        {
            PrevLife = Block.Life;
            PrevIndex = Block.Index;
        }
        else
        {
            PrevLife = -1;
            PrevIndex = -1;
        }
    }
    public void Undo()
    {
        Block.Undo(PrevLife);
    }
}
