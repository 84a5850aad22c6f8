/*
 * Works as a loading screen that, before loading the "play" scene, waits for GDPR consent from EU
 * users or terms agreement from Korean users, then fills the progress image from the async load.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

using Alpha;

public class LoadingHandler : MonoBehaviour
{
    [SerializeField]
    private Image progress;

    // Use this for initialization
    void Start()
    {
        progress.fillAmount = 0f;
        Handheld.StartActivityIndicator();

        StartCoroutine(CoLoading());
    }

    IEnumerator CoLoading()
    {

        if (GDPR.IsEU)
        {
            if (!GDPR.IsGDPRAgreed)
            {
                GDPR.Show(null);
            }

            // Polls every 0.1 seconds, so the scene load does not start until agreement is given.
            while (!GDPR.IsGDPRAgreed)
                yield return new WaitForSeconds(0.1f);
        }
        else if (TERMS.IsKR())
        {
            if (!TERMS.IsTermsAgree())
            {
                TERMS.ShowTerms();
            }

            while (!TERMS.IsTermsAgree())
                yield return new WaitForSeconds(0.1f);
        }

        var operation = SceneManager.LoadSceneAsync("play");

        // The fill follows operation.progress each frame until the load reports done.
        while (!operation.isDone)
        {
            progress.fillAmount = operation.progress;

            yield return new WaitForEndOfFrame();
        }

    }
}
