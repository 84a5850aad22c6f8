/*
 * One-use item block: a ball entering its trigger has a one-in-two chance of MoveToUp, and the
 * block is removed at the next turn.
 */
using UnityEngine;

public class MoveUpBlock : CBlock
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
        // Random.Range with int arguments excludes the upper bound, so this is 0 or 1.
        int random = Random.Range(0, 2);
        if(random == 1)
        {
            // Balls is keyed by each ball's GameObject.
            GameManager.Instance.Balls[collider.gameObject].MoveToUp();
        }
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
