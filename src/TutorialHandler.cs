/*
 * Runs in-level tutorials. CheckTutorial clears any running tutorial through Release and records
 * the level. For levels listed in tutorialDic, it calls the named method through SendMessage to
 * fill a queue of steps, which CoTutorial shows one at a time. For other levels, depending on the
 * stored "DataSet" value, it may show the one-time booster tutorial, and CheckBooster2Tutorial
 * does the same for the second one. The booster tutorials raise booster blocks above an overlay,
 * push balls to order 0 and set IsTutorial. OnClickOK, OnClickBooster or OnEscape then restore the
 * sorting orders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class TutorialHandler : MonoBehaviour
{
    /// <summary>
    /// One step of a text tutorial. When isShowHand is set, the hand loops toward handPos. isDone
    /// ends the step, canBackButton lets Escape advance it, and a positive closeTime ends it after
    /// that many seconds.
    /// </summary>
    private class TutorialInfo
    {
        public string text;
        public bool isShowHand;
        public Vector2 handPos;
        public bool isDone;
        public bool canBackButton;
        public float closeTime;
        
        public TutorialInfo(string text, bool isShowHand, Vector2 handPos)
        {
            this.text = text;
            this.isShowHand = isShowHand;
            this.handPos = handPos;
            isDone = false;
            canBackButton = false;
            closeTime = 0;
        }
    }
    
    private TutorialInfo curInfo;
    private Queue<TutorialInfo> tutorialList = new Queue<TutorialInfo>();
    
    /// <summary>
    /// Maps level numbers to method names. Each name must match a method on this GameObject's
    /// components, because it is invoked through SendMessage.
    /// </summary>
    private Dictionary<int, string> tutorialDic = new Dictionary<int, string>()
    {
        {1, "Tutorial_1" },
    };
    
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private Transform hand;
    
    [SerializeField]
    private GameObject boosterTutorial;
    
    [SerializeField]
    private GameObject boosterTutorial2;
    [SerializeField]
    private UnityEngine.Rendering.SortingGroup ballTextSortingGroup;
    
    [SerializeField]
    private Camera camera;
    
    private Coroutine tutorialCoroutine;
    
    public bool IsTutorial { get; private set; }
    
    public int CurrentLevel { get; private set; }
    
    public void CheckTutorial(int index)
    {
        Release();
        CurrentLevel = index;
        
        if (tutorialDic.ContainsKey(index))
        {
            // SendMessage calls the method immediately, so the queue is filled before CoTutorial
            // starts reading it.
            SendMessage(tutorialDic[index]);
            tutorialCoroutine = StartCoroutine(CoTutorial());
        }
        else
        {
            string dataSet = PlayerPrefs.GetString("DataSet", string.Empty);
            // Level 3 with data set "A", or level 11 with "B", shows the booster tutorial. The key
            // is written before showing it, so the tutorial appears only while the key is absent.
            if (index == 3)
            {
                if (dataSet.Equals("A"))
                {
                    if(!PlayerPrefs.HasKey("SHOW_BOOSTER_TUTORIAL"))
                    {
                        PlayerPrefs.SetInt("SHOW_BOOSTER_TUTORIAL", 1);
                        PlayerPrefs.Save();
                        Tutorial_Booster();
                    }
                }
            }
            else if (index == 11)
            {
                if (dataSet.Equals("B"))
                {
                    if (!PlayerPrefs.HasKey("SHOW_BOOSTER_TUTORIAL"))
                    {
                        PlayerPrefs.SetInt("SHOW_BOOSTER_TUTORIAL", 1);
                        PlayerPrefs.Save();
                        Tutorial_Booster();
                    }
                }
            }
        }
    }
    
    public void CheckBooster2Tutorial()
    {
        string dataSet = PlayerPrefs.GetString("DataSet", string.Empty);
        if (CurrentLevel == 3)
        {
            if (dataSet.Equals("A"))
            {
                if (!PlayerPrefs.HasKey("SHOW_BOOSTER2_TUTORIAL"))
                {
                    PlayerPrefs.SetInt("SHOW_BOOSTER2_TUTORIAL", 1);
                    PlayerPrefs.Save();
                    Tutorial_Booster2();
                }
            }
        }
        else if (CurrentLevel == 11)
        {
            if (dataSet.Equals("B"))
            {
                if (!PlayerPrefs.HasKey("SHOW_BOOSTER2_TUTORIAL"))
                {
                    PlayerPrefs.SetInt("SHOW_BOOSTER2_TUTORIAL", 1);
                    PlayerPrefs.Save();
                    Tutorial_Booster2();
                }
            }
        }
    }
    
    public void Tutorial_1()
    {
        tutorialList.Clear();
        
        // The hand tweens from its reset position toward (200, 95) in local space.
        TutorialInfo info = new TutorialInfo("Tap and Drag\nto control balls’ way!", true, new Vector2(200, 95));
        tutorialList.Enqueue(info);
        
        info = new TutorialInfo("Perfect!\nLet’s you break all bricks!", false, Vector2.zero);
        info.canBackButton = true;
        // This step can be closed with Escape, and it also ends by itself after two seconds.
        info.closeTime = 2;
        tutorialList.Enqueue(info);
    }
    
    public void Tutorial_Booster()
    {
        IsTutorial = true;
        
        boosterTutorial.SetActive(true);
        
        for (int i = 0; i < Alpha.Singleton<GameManager>.Instance.Blocks.Count; i++)
        {
            if (Alpha.Singleton<GameManager>.Instance.Blocks[i].TT == TileType.BOOSTER)
            {
                // Booster blocks get order 10 and a pulsing yoyo scale tween whose id is the block
                // itself. OnClickOK and OnEscape stop the tween with DOTween.Kill on that same
                // block.
                Alpha.Singleton<GameManager>.Instance.Blocks[i].ChangeOrderInLayer(10);
                Alpha.Singleton<GameManager>.Instance.Blocks[i].myTransform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetId(Alpha.Singleton<GameManager>.Instance.Blocks[i])
                    .SetLoops(-1, LoopType.Yoyo);
            }
        }
        
        for (int i = 0; i < Alpha.Singleton<GameManager>.Instance.BallList.Count; i++)
        {
            // Balls and their text drop to order 0. OnClickOK, OnClickBooster and OnEscape put
            // them back at 2.
            Alpha.Singleton<GameManager>.Instance.BallList[i].ChangeOrderInLayer(0);
        }
        ballTextSortingGroup.sortingOrder = 0;
    }
    
    public void Tutorial_Booster2()
    {
        
        IsTutorial = true;
        
        boosterTutorial2.SetActive(true);
        
        for (int i = 0; i < Alpha.Singleton<GameManager>.Instance.BallList.Count; i++)
        {
            Alpha.Singleton<GameManager>.Instance.BallList[i].ChangeOrderInLayer(0);
        }
        ballTextSortingGroup.sortingOrder = 0;
    }
    
    public void OnClickOK()
    {
        // Orthographic size over 5.68, capped at 1. This value replaces whatever scale the pulse
        // tween left on the booster blocks.
        float scale = camera.orthographicSize / 5.68f;
        if (scale > 1)
            scale = 1;
        
        for (int i = 0; i < Alpha.Singleton<GameManager>.Instance.Blocks.Count; i++)
        {
            if (Alpha.Singleton<GameManager>.Instance.Blocks[i].TT == TileType.BOOSTER)
            {
                Alpha.Singleton<GameManager>.Instance.Blocks[i].ChangeOrderInLayer(0);
                DOTween.Kill(Alpha.Singleton<GameManager>.Instance.Blocks[i]);
                Alpha.Singleton<GameManager>.Instance.Blocks[i].myTransform.localScale = Vector3.one * scale;
            }
        }
        
        for (int i = 0; i < Alpha.Singleton<GameManager>.Instance.BallList.Count; i++)
        {
            Alpha.Singleton<GameManager>.Instance.BallList[i].ChangeOrderInLayer(2);
        }
        ballTextSortingGroup.sortingOrder = 2;
        
        Alpha.APSound.Play("btn");
        IsTutorial = false;
        boosterTutorial.SetActive(false);
    }
    
    public void OnClickBooster()
    {
        IsTutorial = false;
        Alpha.Singleton<GameManager>.Instance.boosterHandler.OnClickBooster();
        
        for (int i = 0; i < Alpha.Singleton<GameManager>.Instance.BallList.Count; i++)
        {
            Alpha.Singleton<GameManager>.Instance.BallList[i].ChangeOrderInLayer(2);
        }
        ballTextSortingGroup.sortingOrder = 2;
        
        boosterTutorial2.SetActive(false);
    }
    
    public void Release()
    {
        IsTutorial = false;
        DOTween.Kill(hand);
        text.gameObject.SetActive(false);
        // Puts the hand back at the start point that the CoTutorial tween moves away from.
        hand.transform.localPosition = new Vector3(0,95,0);
        hand.gameObject.SetActive(false);
        curInfo = null;
        
        boosterTutorial.SetActive(false);
        boosterTutorial2.SetActive(false);
        
        if (tutorialCoroutine != null)
        {
            StopCoroutine(tutorialCoroutine);
            tutorialCoroutine = null;
        }
    }
    
    public void HideTutorial()
    {
        text.gameObject.SetActive(false);
        hand.gameObject.SetActive(false);
    }
    
    public void NextTutorial()
    {
        if (curInfo == null)
        {
            return;
        }
        
        curInfo.isDone = true;
    }
    
    public void OnEscape()
    {
        // Escape on the first booster overlay does the same restore as OnClickOK, but without the
        // button sound.
        if (boosterTutorial.activeSelf)
        {
            float scale = camera.orthographicSize / 5.68f;
            if (scale > 1)
                scale = 1;
            
            for (int i = 0; i < Alpha.Singleton<GameManager>.Instance.Blocks.Count; i++)
            {
                if (Alpha.Singleton<GameManager>.Instance.Blocks[i].TT == TileType.BOOSTER)
                {
                    Alpha.Singleton<GameManager>.Instance.Blocks[i].ChangeOrderInLayer(0);
                    DOTween.Kill(Alpha.Singleton<GameManager>.Instance.Blocks[i]);
                    Alpha.Singleton<GameManager>.Instance.Blocks[i].myTransform.localScale = Vector3.one * scale;
                }
            }
            
            for (int i = 0; i < Alpha.Singleton<GameManager>.Instance.BallList.Count; i++)
            {
                Alpha.Singleton<GameManager>.Instance.BallList[i].ChangeOrderInLayer(2);
            }
            ballTextSortingGroup.sortingOrder = 2;
            IsTutorial = false;
            boosterTutorial.SetActive(false);
        }
        else if (curInfo != null && curInfo.canBackButton)
        {
            NextTutorial();
        }
    }
    
    private IEnumerator CoTutorial()
    {
        float elapsed = 0;
        
        while (tutorialList.Count > 0)
        {
            elapsed = 0;
            
            IsTutorial = true;
            curInfo = tutorialList.Dequeue();
            
            text.gameObject.SetActive(true);
            text.text = curInfo.text;
            hand.gameObject.SetActive(curInfo.isShowHand);
            
            if (curInfo.isShowHand)
            {
                // The tween loops with restart, moving the hand from its current position to
                // handPos every 1.6 s. It is tagged with hand so that Release and the else branch
                // can kill it.
                DOTween.To(() => hand.localPosition, x => hand.localPosition = x, new Vector3(curInfo.handPos.x,curInfo.handPos.y,0), 1.6f)
                    .SetLoops(-1).SetId(hand);
            }
            else
            {
                DOTween.Kill(hand);
            }
            
            // Waits frame by frame until NextTutorial marks the step done. That can come from
            // outside, from Escape, or from closeTime running out.
            while (!curInfo.isDone)
            {
                elapsed += Time.deltaTime;
                // With closeTime 2, the step ends on the first frame after elapsed passes 2
                // seconds.
                if (curInfo.closeTime > 0 && curInfo.closeTime < elapsed)
                {
                    NextTutorial();
                }
                
                yield return new WaitForEndOfFrame();
            }
        }
        
        tutorialCoroutine = null;
        
        // After the last step, Release hides the text and hand and clears IsTutorial.
        Release();
    }
}
