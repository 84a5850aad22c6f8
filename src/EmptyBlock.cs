/*
 * Placeholder block that SetInfo marks removed so hit scans skip it; it stays invisible and
 * ignores balls.
 */
using UnityEngine;

public class EmptyBlock : CBlock
{

    public override void SetInfo()
    {
        isRemove = true;
    }

    public override void OnCollistion(Collision2D collision)
    {
    }

    public override void OnTrigger(Collider2D collider)
    {
    }

    public override void Show()
    {
        spriteRenderer.enabled = false;
        textLife.enabled = false;
    }
}
