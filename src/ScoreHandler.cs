/*
 * Tracks the level score, the progress bar and three stars. Each UpdateScore call shows a floating
 * score effect and queues one award. A single CoProgress coroutine drains the queue, adding a
 * growing amount per block, and animates the bar toward a target derived from the star thresholds,
 * lighting stars as it passes them. SetUndoData snapshots the score, and Undo restores it and
 * rebuilds the bar and stars at once. Reset zeroes the block count so that awards start again from
 * 10.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ScoreHandler : MonoBehaviour
{
    [SerializeField]
    private Image progress;
    [SerializeField]
    private TextMeshProUGUI score;
    [SerializeField]
    private GameObject[] stars;
    
    private int star1Score;
    private int star2Score;
    private int star3Score;
    
    /// <summary>
    /// Counts blocks since the last Reset. The n-th block is worth n * 10, so three blocks give 10
    /// + 20 + 30 = 60.
    /// </summary>
    private int removeBlockCount;
    
    private int prevScore;
    private int currentScore;
    
    /// <summary>
    /// Number of awards CoProgress has not yet applied. UpdateScore raises it, and each pass of the
    /// outer loop lowers it.
    /// </summary>
    private int queueCount;
    
    private Coroutine coroutine;
    
    public int starCount { get; private set; }
    
    public void Init(int s1, int s2, int s3)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        
        starCount = 0;
        queueCount = 0;
        prevScore = 0;
        currentScore = 0;
        removeBlockCount = 0;
        progress.fillAmount = 0;
        star1Score = s1;
        star2Score = s2;
        star3Score = s3;
        
        score.text = string.Format("{0}", currentScore);
        
        for(int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }
    }
    
    public void UpdateScore(Vector3 pos)
    {
        queueCount++;
        
        var effect = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject<ScoreEffect>("ScoreEffect");
        // The shown value is computed from removeBlockCount before CoProgress advances it.
        effect.Show((removeBlockCount + 1) * 10, pos);
        
        // The coroutine starts only on the first queued award, so one coroutine drains the queue
        // and later calls just raise the count.
        if (queueCount == 1)
        {
            if (coroutine == null)
            {
                coroutine = StartCoroutine(CoProgress());
            }
        }
    }
    
    private IEnumerator CoProgress()
    {
        while (queueCount > 0)
        {
            removeBlockCount++;
            currentScore += removeBlockCount * 10;
            score.text = string.Format("{0}", currentScore);
            
            float goalAmount = 0;
            
            // The fill is piecewise. Scores up to star1 map from 0 to 0.2. Above that, the fill is
            // 0.2 + 0.4 * score / star2, and above star2 it is 0.6 + 0.4 * score / star3. With
            // thresholds 100, 200 and 300, a score of 50 gives 0.1, 150 gives 0.5 and 300 gives
            // 1.0.
            if (progress.fillAmount < 1)
            {
                if (currentScore <= star1Score)
                {
                    goalAmount = 0.2f * currentScore / star1Score;
                }
                else if (currentScore <= star2Score)
                {
                    goalAmount = 0.4f * currentScore / star2Score;
                    goalAmount += 0.2f;
                }
                else
                {
                    goalAmount = 0.4f * currentScore / star3Score;
                    goalAmount += 0.6f;
                }
                
                while (progress.fillAmount < goalAmount)
                {
                    // Fills at one unit per second of frame time. An overshoot is clamped back to
                    // the goal, and reaching 1 ends the fill.
                    progress.fillAmount += Time.deltaTime;
                    
                    if (progress.fillAmount >= 1)
                    {
                        StarAnimation(stars[2]);
                    }
                    else if (progress.fillAmount >= 0.6f)
                    {
                        StarAnimation(stars[1]);
                    }
                    else if (progress.fillAmount >= 0.2f)
                    {
                        StarAnimation(stars[0]);
                    }
                    
                    // starCount comes from which star objects are active, so it reflects the stars
                    // already lit rather than the score itself.
                    if (stars[2].activeSelf)
                    {
                        starCount = 3;
                    }
                    else if (stars[1].activeSelf)
                    {
                        starCount = 2;
                    }
                    else if (stars[0].activeSelf)
                    {
                        starCount = 1;
                    }
                    else
                    {
                        starCount = 0;
                    }
                    
                    if (progress.fillAmount >= 1)
                    {
                        break;
                    }
                    else if (progress.fillAmount > goalAmount)
                    {
                        progress.fillAmount = goalAmount;
                    }
                    
                    yield return new WaitForEndOfFrame();
                }
            }
            
            queueCount--;
            if (queueCount < 0)
            {
                queueCount = 0;
            }
            yield return new WaitForEndOfFrame();
        }
        
        coroutine = null;
    }
    
    private void StarAnimation(GameObject go)
    {
        if (go.activeSelf == true)
        {
            return;
        }
        
        go.SetActive(true);
        // The sequence is tagged with the star object so that StopStarAnimation can kill it by
        // that id.
        var seq = DOTween.Sequence().SetId(go);
        seq.Append(go.transform.DOScale(Vector3.one * 1.5f, 0.1f));
        seq.Append(go.transform.DOScale(Vector3.one * 1, 0.1f));
        seq.Play();
    }
    
    private void StopStarAnimation()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            DOTween.Kill(stars[i]);
            stars[i].transform.localScale = Vector3.one * 1;
        }
    }
    
    public void SetUndoData()
    {
        prevScore = currentScore;
    }
    
    public void Undo()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        
        queueCount = 0;
        
        // Jumps straight to the saved score and its fill without animating. The stars are then set
        // directly from the fill, using the same 0.2, 0.6 and 1 marks as CoProgress.
        currentScore = prevScore;
        score.text = string.Format("{0}", currentScore);
        
        float goalAmount = 0;
        
        if (currentScore <= star1Score)
        {
            goalAmount = 0.2f * currentScore / star1Score;
        }
        else if (currentScore <= star2Score)
        {
            goalAmount = 0.4f * currentScore / star2Score;
            goalAmount += 0.2f;
        }
        else
        {
            goalAmount = 0.4f * currentScore / star3Score;
            goalAmount += 0.6f;
        }
        
        progress.fillAmount = goalAmount;
        
        StopStarAnimation();
        
        stars[0].SetActive(progress.fillAmount >= 0.2f);
        stars[1].SetActive(progress.fillAmount >= 0.6f);
        stars[2].SetActive(progress.fillAmount >= 1);
    }
    
    public void Reset()
    {
        removeBlockCount = 0;
    }
}
