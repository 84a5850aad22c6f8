/*
 * Drives a booster gauge that fills one step per queued pickup, plays particles and a sound when
 * full, and arms every ball when the player spends it. UpdateGauge queues pickups and starts the
 * CoProgress fill, OnClickBooster spends a full gauge, ReleaseBooster clears ball state, and
 * SetUndoData with Undo snapshot and restore the count. The coroutine handle, queueCount,
 * currentCount and the two flags are shared by all of these, so Init, OnClickBooster and Undo stop
 * any running fill before resetting. Init must run first because it sets totalCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alpha;

public class BoosterHandler : MonoBehaviour
{
	[SerializeField]
	private Image boosterGauge;
	[SerializeField]
	private GameObject boosterGetParticle;
	[SerializeField]
	private GameObject boosterCompleteParticle;
	[SerializeField]
	private GameObject boosterIdleParticle;
	[SerializeField]
	private GameObject boosterBallParticle;

	private int totalCount;
	private int prevCount;
	private int currentCount;

	private bool hasBooster = false;
	public bool UseBooster { get { return useBooster; } }
	private bool useBooster = false;

	/// <summary>
	/// Pickups waiting to be animated; CoProgress consumes one per step, and only the call that
	/// raises it to one starts the fill.
	/// </summary>
	private int queueCount;

	private Coroutine coroutine;

    public void Init(int totalCount)
    {
		if(coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
		queueCount = 0;
		this.totalCount = totalCount;
		boosterGauge.fillAmount = 0;
		prevCount = 0;
		currentCount = 0;
		hasBooster = false;
		useBooster = false;
		boosterGetParticle.SetActive(false);
		boosterCompleteParticle.SetActive(false);
		boosterIdleParticle.SetActive(false);
		boosterBallParticle.SetActive(false);
	}

	public void UpdateGauge()
	{
		++queueCount;
		// With totalCount 0 the fill never starts, since currentCount < totalCount fails.
		if(currentCount < totalCount && queueCount == 1 && hasBooster == false && coroutine == null)
		{
			coroutine = StartCoroutine(CoProgress());
		}
	}

	IEnumerator CoProgress()
	{
		while(queueCount > 0)
		{
			 boosterGetParticle.SetActive(true);
			// Steps still queued once the gauge is full keep raising currentCount past totalCount;
			// the >= check below still treats that as full.
			++currentCount;
			// Example: totalCount 4 and the third step give goal 0.75; the gauge grows by
			// Time.deltaTime per frame, so each quarter takes about 0.25 seconds and may end
			// slightly past its goal.
			float goalAmount = (float)currentCount / totalCount;
			while(boosterGauge.fillAmount < goalAmount && boosterGauge.fillAmount < 1.0f)
			{
				boosterGauge.fillAmount += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			--queueCount;
			if(queueCount < 0)
			{
				queueCount = 0;
			}
			yield return new WaitForEndOfFrame();
		}		
		boosterGetParticle.SetActive(false);
		hasBooster = currentCount >= totalCount;
		boosterCompleteParticle.SetActive(hasBooster);
		if(hasBooster)
		{
            APSound.Play("powerfinish", 1.0f, false);
            // The coroutine handle stays set during this 1.5 second wait, so UpdateGauge cannot
            // start another fill until it ends.
            yield return new WaitForSeconds(1.5f);
			boosterIdleParticle.SetActive(true);
		}
		coroutine = null;
	}

	public void OnClickBooster()
    {
		if(GameManager.Instance.tutorialHandler.IsTutorial)
		{
			return;
		}

		if(GameManager.Instance.State != GameManager.STATE.CAN_INPUT)
		{
			return;
		}

		if(useBooster == true)
		{
			return;
		}

		// An uncharged gauge shows the booster tutorial instead of activating.
		if(hasBooster == false && useBooster == false)
        {
			GameManager.Instance.tutorialHandler.Tutorial_Booster();
			return;
		}

		APSound.Play(0.7f, "poweruse", true, 1, false);
		// Pickups queued while the gauge was full are dropped with the completion wait, so the
		// next pickup starts the fill again.
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
		queueCount = 0;
		hasBooster = false;
		useBooster = true;
		currentCount = 0;
		boosterGauge.fillAmount = 0;
		boosterBallParticle.SetActive(true);
		boosterIdleParticle.SetActive(false);
		// The single ball particle is moved to each ball in turn, so it ends at the last ball's
		// position.
		for (int i = 0; i < GameManager.Instance.BallList.Count; i++)
		{
			boosterBallParticle.transform.position = GameManager.Instance.BallList[i].transform.position;
			GameManager.Instance.BallList[i].SetBooster(true);
		}
	}

	public void ReleaseBoosterBallEffect()
	{
        if (useBooster)
        {
			boosterBallParticle.SetActive(false);
		}
	}

	public void ReleaseBooster()
    {
        // A charged but unused booster triggers the tutorial check.
        if (hasBooster)
        {
            GameManager.Instance.tutorialHandler.CheckBooster2Tutorial();
        }
		if (useBooster)
		{
			useBooster = false;
            foreach(KeyValuePair<GameObject, Ball> e in GameManager.Instance.Balls)
            {
				e.Value.SetBooster(false);
            }
			boosterGetParticle.SetActive(false);
			boosterCompleteParticle.SetActive(false);
			boosterIdleParticle.SetActive(false);
			boosterBallParticle.SetActive(false);
		}
	}

	public void SetUndoData()
	{
		this.prevCount = this.currentCount;
	}

	public void Undo()
	{
		if(this.totalCount <= 0)
		{
			return;
		}
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
		queueCount = 0;
		this.currentCount = this.prevCount;
		// Example: prevCount 3 and totalCount 4 restore a 0.75 fill with hasBooster false.
		float goalAmount = (float)currentCount / this.totalCount;
		boosterGauge.fillAmount = goalAmount;
		hasBooster = (this.currentCount >= this.totalCount);

		boosterGetParticle.SetActive(false);
		boosterCompleteParticle.SetActive(hasBooster);
		boosterIdleParticle.SetActive(hasBooster);
		boosterBallParticle.SetActive(useBooster);
	}
}
