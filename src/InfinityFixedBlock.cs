/*
 * Block that never moves and does nothing on its own ball collisions.
 */
using UnityEngine;

public class InfinityFixedBlock : CBlock
{
    public override void SetInfo()
    {
    }

    public override void MoveDown()
    {
    }

    public override void OnCollistion(Collision2D collision)
    {
    }
}
