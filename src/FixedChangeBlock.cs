/*
 * Block that never moves but toggles between open and closed on every MoveDown call, at any
 * height, and responds to its own collisions only while open.
 */
using UnityEngine;

public class FixedChangeBlock : CBlock
{
    [SerializeField]
    private Animator animator;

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
    }

    public override void Show()
    {
        base.Show();
    }

    public override void SetInfo()
    {
    }

    /// <summary>
    /// info 1 opens with TileType.FCO and anything else closes with TileType.FCC; resetting the
    /// last trigger first keeps an unconsumed one from firing after the switch.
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
            tileType = TileType.FCO;
        }
        else
        {
            isOpen = false;
            animator.SetTrigger("close");
            lastAnimation = "close";
            tileType = TileType.FCC;
        }
    }

    public override void MoveDown()
    {
        // MoveDown only flips the state.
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
        // Neighbor booster splash still reaches a closed block through HitBlock.
        if(isOpen)
        {
            base.OnCollistion(collision);
        }
    }
}
