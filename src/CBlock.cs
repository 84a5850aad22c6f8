/*
 * Base grid block: holds its column x, row height, life and tile type, takes ball hits, and moves
 * down one row per turn in the GameManager slot grid. Unity collision and trigger callbacks route
 * to virtual OnCollistion and OnTrigger, and subclasses override these, MoveDown, SetSprite and
 * Show/Hide to make special blocks. A block maps to slot (height + 5) * Width + x, and HitBlock or
 * RemoveBlock hands it to GameManager.RemoveBlock once its life is gone. Init must run after
 * Awake, since it uses myTransform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using Alpha;

public class CBlock : MonoBehaviour
{
    /// <summary>
    /// Row heights are offset by 5 in slot indices, so GAMEOVER_HEIGHT maps to slot row 0.
    /// </summary>
    public const int GAMEOVER_HEIGHT = -5;
    public const int WARNING_HEIGHT = -4;

    [HideInInspector] public Transform myTransform = null;
    public int Index { get; private set; }
    protected int x;
    public int X { get { return x; } }
    protected int baseHeight;
    public int BaseHeight { get { return baseHeight; } }
    protected int height;
    public int Height { get { return height; } }
    protected bool isRemove;
    public bool IsRemove { get { return isRemove; } }
    protected int baseLife;
    public int BaseLife { get { return baseLife; } }
    protected int life;
    public int Life { get { return life; } }
    /// <summary>
    /// Counts SetFixedLine(true) calls minus SetFixedLine(false) calls; SetInfo resets it to 0.
    /// </summary>
    protected int fixedLineCount = 0; 
    protected TileType tileType = TileType.NONE;
    public TileType TT { get { return tileType; } }

    [SerializeField] protected SpriteRenderer spriteRenderer;
    [SerializeField] protected SpriteRenderer damageSpriteRenderer;
    [SerializeField] protected TextMeshPro textLife;
    [SerializeField] protected Collider2D collider2D;

    private void Awake()
    {
        myTransform = this.transform;
    }

    public virtual void ChangeInfoPerTurn(int info)
    {

    }

    public virtual void SetSprite(int index)
    {

    }

    public virtual void SetInfo()
    {

    }

    public void SetFixedLine(bool isFixedLine)
    {
        if(isFixedLine)
        {
            ++this.fixedLineCount;
        }
        else
        {
            --this.fixedLineCount;
        }
    }

    public void ChangeOrderInLayer(int layer = 0)
    {
        spriteRenderer.sortingOrder = layer;
    }

    /// <summary>
    /// Removes the block without the sound and crash effect that HitBlock plays.
    /// </summary>
    public void RemoveBlock()
    {
        life = 0;
        isRemove = true;
        GameManager.Instance.scoreHandler.UpdateScore(myTransform.position);
        GameManager.Instance.RemoveBlock(this);
    }

    public virtual void HitBlock()
    {
        // Blocks at zero life ignore further hits, so a block is removed only once here.
        if(life > 0)
        {
            if(GameManager.Instance.boosterHandler.UseBooster)
            {
                APSound.Play("powerball", false, 1.0f, false);
            }
            else
            {
                APSound.Play("ball", false, 1.0f, false);
            }
            --life;
            textLife.text = string.Format("{0}", life);
            ShowDamageEffect();
            // Example: life 3 with blockMaxLife 10 passes 0.3 to GetSpriteIndex to pick the damage
            // sprite.
            SetSprite(GameManager.Instance.GetSpriteIndex((float)life / GameManager.Instance.blockMaxLife));
            if (life <= 0)
            {
                isRemove = true;
                GameManager.Instance.scoreHandler.UpdateScore(myTransform.position);
                GameObject obj = ObjectPoolManager.Instance.GetObject("BlockCrash");
                obj.transform.position = myTransform.position;
                GameManager.Instance.RemoveBlock(this);
            }
        }
    }

    public void ShowDamageEffect()
    {
        if(damageSpriteRenderer != null)
        {
            StartCoroutine(CoShowDamageEffect());
        }
    }

    /// <summary>
    /// Colors the overlay yellow during a booster, then shows it for one frame between two
    /// end-of-frame waits.
    /// </summary>
    IEnumerator CoShowDamageEffect()
    {
        if(GameManager.Instance.boosterHandler.UseBooster)
        {
            damageSpriteRenderer.color = Color.yellow;
        }
        else
        {
            damageSpriteRenderer.color = Color.white;
        }
        damageSpriteRenderer.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        damageSpriteRenderer.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        damageSpriteRenderer.gameObject.SetActive(false);

    }

    public virtual void SetInfo(Data.TileData tileData)
    {
        baseLife = tileData.life;
        life = tileData.life;
        tileType = (TileType)tileData.type;
        textLife.text = string.Format("{0}", life);
        isRemove = false;
        fixedLineCount = 0;
    }

    public virtual void OnCollistion(Collision2D collision)
    {
        HitBlock();
        if(GameManager.Instance.boosterHandler.UseBooster)
        {
            int tempX = 0;
            int tempH = 0;
            int tempIndex = 0;
            CBlock tempBlock = null;
            // During a booster, each of the up to eight neighbors in the 3x3 area around this
            // block also takes one HitBlock; calling HitBlock rather than OnCollistion keeps the
            // splash from spreading further.
            for(int i = -1; i < 2; i++)
            {
                if(GameManager.Instance.State == GameManager.STATE.UNDO)
                {
                    break;
                }
                tempX = i + x;
                if(tempX < 0)
                {
                    continue;
                }
                if(tempX >= GameManager.Instance.Width)
                {
                    continue;
                }
                for(int j = -1; j < 2; j++)
                {
                    tempH = Height + j;
                    // tempH + 5 < 0 would fall below slot row 0.
                    if(tempH + 5 < 0)
                    {
                        continue;
                    }
                    if(tempH >= GameManager.Instance.Height)
                    {
                        continue;
                    }
                    // Example: Width 7, tempH 0 and tempX 2 give slot (0 + 5) * 7 + 2 = 37.
                    tempIndex = (tempH + 5) * GameManager.Instance.Width + tempX;
                    if(tempIndex < GameManager.Instance.Slots.Count)
                    {
                        tempBlock = GameManager.Instance.Slots[tempIndex].Block;
                        if(tempBlock == null)
                        {
                            continue;
                        }
                        if(tempBlock.IsRemove)
                        {
                            continue;
                        }
                        if(tempBlock == this)
                        {
                            continue;
                        }
                        tempBlock.HitBlock();
                    }
                }
            }
        }
    }

    public virtual void OnTrigger(Collider2D collider)
    {

    }

    public virtual Vector3 GetSize()
    {
        // Half a unit per cell; ForceToMoveDown uses the y value as row spacing.
        return new Vector3(0.5f, 0.5f, 0);
    }   

    public virtual void Init(float camSize, int index, int x, int height)
    {
        // Example: camSize 4.26 scales blocks to 0.75; any camSize of 5.68 or more stays at 1.
        float scale = camSize / 5.68f;
        if(scale > 1.0f)
        {
            scale = 1.0f;
        }
        myTransform.localScale = Vector3.one * scale;
        this.Index = index;
        this.x = x;
        this.height = height;
        this.baseHeight = height;
        if(damageSpriteRenderer != null)
        {
            damageSpriteRenderer.gameObject.SetActive(false);
            damageSpriteRenderer.color = Color.white;
        }

        // Blocks above height 7 start hidden, with their collider off.
        if(height > 7)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    public virtual void MoveDown()
    {
        ForceToMoveDown();
    }

    public void ForceToMoveDown()
    {
        // Row index of the slot below, in the same +5 offset scheme as the slot index.
        int rowBelow = height + 5 - 1;
        if (GameManager.Instance.IsExistUnderBlock(x, rowBelow))
        {
            return;
        }
        int index = (height + 5) * GameManager.Instance.Width + x;
        if (GameManager.Instance.Slots.Count > index)
        {
            GameManager.Instance.Slots[index].Block = null;

        }
        // The block leaves its old slot before taking the one below, so the grid then holds it
        // only in the new slot.
        --height;
        index = (height + 5) * GameManager.Instance.Width + x;
        if (GameManager.Instance.Slots.Count > index)
        {
            GameManager.Instance.Slots[index].Block = this;
        }
        // Example: height 2 becomes 1 and the block tweens to local y 1 * 0.5 = 0.5 over half a
        // second.
        Vector3 goalVector = new Vector3(myTransform.localPosition.x, height * GetSize().y, myTransform.localPosition.z);
        DOTween.To(() => myTransform.localPosition, x => myTransform.localPosition = x, goalVector, 0.5f);
    }

    public virtual void Undo(int life)
    {
        this.life = life;
        textLife.text = string.Format("{0}", life);
        // A restored life of 0 or less keeps the block marked removed.
        isRemove = (this.life <= 0);
    }

    public virtual void Hide()
    {
        if (collider2D != null)
        {
            collider2D.enabled = false;
        }
        // Alpha 0 lets Show's DOColor fade the block in from transparent over 0.5 seconds.
        Color c = Color.white;
        c.a = 0;
        spriteRenderer.color = c;
        spriteRenderer.enabled = false;

        c = new Color(1.0f, 0.886f, 0.752f, 0.0f);
        textLife.color = c;
        textLife.enabled = false;
    }

    public virtual void Show()
    {
        if (collider2D != null)
        {
            collider2D.enabled = true;
        }
        spriteRenderer.enabled = true;
        spriteRenderer.DOColor(Color.white, 0.5f);
        Color c = new Color(1.0f, 0.886f, 0.752f, 1.0f);
        textLife.enabled = true;
        textLife.DOColor(c, 0.5f);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Every ball contact goes through the virtual handler, so each subclass decides whether it
        // counts.
        OnCollistion(collision);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        OnTrigger(collider);
    }
}
