/*
 * A pickup block: when a ball enters its trigger, it fills the booster gauge, plays a pooled
 * BoosterItemGet effect at its position and removes itself, and isRemove makes this happen once.
 * Its hit and collision handlers do nothing, and it is removed at GAMEOVER_HEIGHT.
 */
using Alpha;
using UnityEngine;

public class BoosterBlock : CBlock
{
    public override void SetInfo()
    {
        life = 1;
    }
    public override void HitBlock()
    {
        
    }
    public override void OnCollistion(Collision2D collision)
    {
        
    }
    public override void OnTrigger(Collider2D collider)
    {
        if (isRemove)
        {
            return;
        }
        
        isRemove = true; 
        APSound.Play("powerget");
        GameManager.Instance.boosterHandler.UpdateGauge();
        var item = ObjectPoolManager.Instance.GetObject<BoosterItem>("BoosterItemGet");
        item.Init(myTransform.position);
        GameManager.Instance.RemoveBlock(this);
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
