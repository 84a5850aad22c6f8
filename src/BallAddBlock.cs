/*
 * A pickup block: a ball entering its trigger spawns a ball item at its position and removes the
 * block, and isRemove makes this happen once. Its hit and collision handlers do nothing, and it is
 * removed on reaching GAMEOVER_HEIGHT.
 */
using Alpha;
using UnityEngine;

public class BallAddBlock : CBlock
{
    public override void SetInfo()
    {
        life = 1;
    }
    public override void OnTrigger(Collider2D collider)
    {
        if(isRemove)
        {
            return;
        }
        isRemove = true;
        APSound.Play("addball");
        GameManager.Instance.CreateBallItem(myTransform.position);
        GameManager.Instance.RemoveBlock(this);
    }
    public override void HitBlock()
    {
        
    }
    public override void OnCollistion(Collision2D collision)
    {

    }
    public override void MoveDown()
    {
        base.MoveDown();
        if(Height == GAMEOVER_HEIGHT)
        {
            isRemove = true;
            GameManager.Instance.RemoveBlock(this);
        }
    }
}
