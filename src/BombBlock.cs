/*
 * A block that, once a hit leaves its life at zero or below, clears every other removable block in
 * its own row and spawns a pooled FireLine effect at its position. Its particle object is shown
 * and hidden together with the block.
 */
using Alpha;
using UnityEngine;

public class BombBlock : CBlock
{
    [SerializeField] private GameObject particle;

    /// <summary>
    /// Leaves life untouched, unlike the pickup blocks that set it to 1.
    /// </summary>
    public override void SetInfo()
    {
    }
    public override void Hide()
    {
        base.Hide();
        particle.SetActive(false);
    }
    public override void Show()
    {
        base.Show();
        particle.SetActive(true);
    }
    public override void OnCollistion(Collision2D collision)
    {
        base.OnCollistion(collision);
        if(life <= 0)
        {
            APSound.Play("bomb");

            CBlock target = null;
            // Example with Width 7, Height 2 and x 3: curIndex = 7 * 7 + 3 = 52 and rowStartIndex
            // = 52 - 52 % 7 = 49, so slots 49 to 55 are scanned.
            int curIndex = ((Height + 5) * GameManager.Instance.Width) + x;
            int rowStartIndex = curIndex - (curIndex % GameManager.Instance.Width);
            // Scans the whole row from its first slot.
            for (var i = rowStartIndex; i < rowStartIndex + GameManager.Instance.Width; ++i)
            {
                target = GameManager.Instance.Slots[i].Block;

                if (target == null)
                {
                    continue;
                }
                if(this == target)
                {
                    continue;
                }
                if (target.IsRemove)
                {
                    continue;
                }
                // Blocks of these types survive the blast, as do empty slots, removed blocks and
                // the bomb itself; only blocks of the remaining types get RemoveBlock.
                if (target.TT == TileType.CC)
                {
                    continue;
                }
                if (target.TT == TileType.FCC)
                {
                    continue;
                }
                if (target.TT == TileType.ROWHIT)
                {
                    continue;
                }
                if (target.TT == TileType.COLUMNHIT)
                {
                    continue;
                }
                if (target.TT == TileType.MOVEUP)
                {
                    continue;
                }
                if (target.TT == TileType.INFINITYFIXED)
                {
                    continue;
                }
                if (target.TT == TileType.BALLADD)
                {
                    continue;
                }
                if (target.TT == TileType.BOOSTER)
                {
                    continue;
                }
                target.RemoveBlock();
            }
            // Rotation is reset to zero each time the effect is taken from the pool.
            GameObject fireLine = ObjectPoolManager.Instance.GetObject("FireLine");
            fireLine.transform.position = myTransform.position;
            fireLine.transform.localEulerAngles = Vector3.zero;
        }
    }
}
