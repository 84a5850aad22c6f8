/*
 * Speeds up the game clock in two stages while a coroutine runs, flashing an overlay image at each
 * change; ReleaseFastForward restores normal speed and clears the coroutine, image and tween. Init
 * hides the image and clears isDone before use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FastForwardHandler : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer image;
    [SerializeField]
    private float firstCondition = 4.0f;
    [SerializeField]
    private float secondCondition = 10f;
    [SerializeField]
    private float firstFactor = 2f;
    [SerializeField]
    private float secondFactor = 3f;

    private Coroutine coroutine;
    private bool isDone;

    public void Init()
    {
        Color c = Color.white;
        c.a = 0;
        image.color = c;
        isDone = false;
    }

    public void StartFastForword()
    {
        coroutine = StartCoroutine(CoFastForword());
    }

    public void ReleaseFastForward()
    {
        Time.timeScale = 1.0f;
        isDone = false;
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        Color c = Color.white;
        c.a = 0;
        image.color = c;
        DOTween.Complete("fastforward");
    }

    private void ShowImage()
    {
        DOTween.Complete("fastforward");
        // Completing any earlier flash by its id first keeps two flashes from overlapping; with
        // two Yoyo loops the fade in and out runs twice.
        Sequence s = DOTween.Sequence().SetLoops(2, LoopType.Yoyo).SetId("fastforward");
        Color c = Color.white;
        c.a = 0.8f;
        s.Append(image.DOColor(c, 0.2f));
        c.a = 0;
        s.Append(image.DOColor(c, 0.2f));
        s.Play();
    }

    IEnumerator CoFastForword()
    {
        float elapsed = 0;
        bool isFirst = false;
        bool isSecond = false;
        while(!isDone)
        {
            // Time.deltaTime is scaled, so after the first stage elapsed grows twice as fast: with
            // the defaults, 4 seconds pass at normal speed and the remaining 6 units take about 3
            // real seconds before the 3x stage.
            elapsed += Time.deltaTime;
            if(elapsed >= secondCondition && isSecond == false)
            {
                isSecond = true;
                ShowImage();
                Time.timeScale = secondFactor;
                isDone = true;
            }
            else if(elapsed >= firstCondition && isFirst == false)
            {
                isFirst = true;
                ShowImage();
                Time.timeScale = firstFactor;
            }
            yield return new WaitForEndOfFrame();
        }
        coroutine = null;
    }
}
