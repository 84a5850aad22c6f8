/*
 * Edits one level tile in the editor: Init loads a type and life into tileData and the display,
 * left-clicks restore, retype or multiply the tile's life, and right-clicks remove it. Removed
 * tiles show red and keep type NONE, and EditPage.selectType decides which type a click applies.
 */
using UnityEngine;
using TMPro;
using Data;

public class EditTile : MonoBehaviour
{
    public TileData tileData;

    [SerializeField]
    Sprite[] sprites;

    [SerializeField]
    SpriteRenderer spriteRenderer;

    [SerializeField]
    TextMeshPro textLife;

    int baseLife;
    bool isRemove;
    int mulCount = 1;
    /// <summary>
    /// Starts at the 0.2 second cooldown so the first click is accepted at once; Update refills it
    /// after each edit.
    /// </summary>
    float timeSinceEdit = 0.2f;

    public void Init(int type, int life)
    {
        if (tileData == null)
            tileData = new TileData(type, life);
        else
        {
            tileData.type = type;
            tileData.life = life;
        }
        isRemove = false;
        baseLife = life;
        textLife.text = string.Format("{0}", life);
        // NONE marks the tile as removed and tints it red.
        if (type != (int)TileType.NONE)
        {
            spriteRenderer.color = Color.white;
        }
        else
        {
            isRemove = true;
            spriteRenderer.color = Color.red;
        }
        ChangeType(type);
    }

    public void ChangeLife(int life)
    {
        baseLife = life;
        tileData.life = life;
        textLife.text = string.Format("{0}", life);
    }

    public void ChangeType(int type)
    {
        tileData.type = type;
        // Negative types keep the current sprite, since sprites is indexed by type.
        if (type >= 0)
        {
            spriteRenderer.sprite = sprites[type];
        }
        if (!isRemove)
        {
            // Fixed change blocks are tinted blue unless the tile is removed.
            if (type == (int)TileType.FCC || type == (int)TileType.FCO)
            {
                spriteRenderer.color = Color.blue;
            }
            else
            {
                spriteRenderer.color = Color.white;
            }
        }
    }

    void Update()
    {
        if (timeSinceEdit < 0.2f)
        {
            timeSinceEdit += Time.deltaTime;
        }
    }

    void OnMouseOver()
    {
        if (timeSinceEdit >= 0.2f)
        {
            // Holding the button repeats an edit each time the cooldown runs out.
            if (Input.GetMouseButton(0))
            {
                timeSinceEdit = 0.0f;
                // Left-click on a removed tile restores it as NORMAL, not as the selected type.
                if (isRemove)
                {
                    isRemove = false;
                    spriteRenderer.color = Color.white;
                    ChangeType((int)TileType.NORMAL);
                }
                else if (EditPage.selectType != tileData.type)
                {
                    ChangeType(EditPage.selectType);
                }
                else
                {
                    // The multiplier cycles 1, 2, 3, 1 on repeated clicks, so with baseLife 5
                    // successive clicks show 10, 15, then 5.
                    mulCount++;
                    if (mulCount >= 4)
                    {
                        mulCount = 1;
                    }
                    tileData.life = baseLife * mulCount;
                    textLife.text = string.Format("{0}", tileData.life);
                }
            }
        }
        // Right-click removal skips the cooldown, so it applies on every frame the button is held
        // over the tile.
        if (Input.GetMouseButton(1))
        {
            isRemove = true;
            spriteRenderer.color = Color.red;
            ChangeType((int)TileType.NONE);
        }
    }
}
