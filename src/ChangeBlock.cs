/*
 * Block that alternates between open and closed each turn, playing the matching animation, and
 * responds to its own collisions only while open.
 */
using UnityEngine;

public class ChangeBlock : CBlock
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private SpriteRenderer metalBody;

    private bool isOpen = false;

    private string lastAnimation;

    public override void SetSprite(int index)
    {
        string key = string.Format("obj_brick_{0}", index);
        spriteRenderer.sprite = BNB.SpriteManager.Instance.GetSprite(key);
    }

    public override void Hide()
    {
        base.Hide();
        metalBody.enabled = false;
    }

    public override void Show()
    {
        base.Show();
        metalBody.enabled = true;
    }

    /// <summary>
    /// info 1 opens with TileType.CO and any other value closes with TileType.CC; the previous
    /// trigger is reset first so an unconsumed one cannot fire after the new one.
    /// </summary>
    public override void ChangeInfoPerTurn(int info)
    {
        if(!string.IsNullOrEmpty(lastAnimation))
        {
            animator.ResetTrigger(lastAnimation);
        }
        if(info == 1)
        {
            isOpen = true;
            animator.SetTrigger("open");
            lastAnimation = "open";
            tileType = TileType.CO;
        }
        else
        {
            isOpen = false;
            animator.SetTrigger("close");
            lastAnimation = "close";
            tileType = TileType.CC;
        }
    }

    public override void MoveDown()
    {
        base.MoveDown();
        // Blocks at height 7 or above still move but keep their state.
        if(this.Height >= 7)
        {
            return;
        }
        if(isOpen)
        {
            ChangeInfoPerTurn(0);
        }
        else
        {
            ChangeInfoPerTurn(1);
        }
    }

    public override void OnCollistion(Collision2D collision)
    {
        // A closed block ignores its own collisions, but neighbor booster splash still reaches it
        // through HitBlock.
        if(isOpen)
        {
            base.OnCollistion(collision);
        }
    }
}
