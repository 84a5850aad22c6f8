/*
 * Shows pooled floating score text: Show places it 0.1 above a point, then it rises 0.3 and fades
 * out over 0.5 seconds before releasing itself.
 */
using UnityEngine;
using System.Collections;

using TMPro;

using DG.Tweening;
using Alpha;

public class ScoreEffect : MonoBehaviour
{

    [SerializeField]
    private TextMeshPro scoreText;

    private Transform myTransform;

    void Awake()
    {
        myTransform = transform;
    }

    public void Show(int score, Vector3 pos)
    {
        // The alpha is reset here because a reused instance was faded to 0 by its previous show.
        scoreText.color = UnityEngine.Color.white;
        scoreText.text = string.Format("{0}", score);
        myTransform.position = new Vector3(pos.x, pos.y + 0.1f, pos.z);

        StartCoroutine(CoShow());
    }

    IEnumerator CoShow()
    {

        myTransform.DOMoveY(myTransform.localPosition.y + 0.3f, 0.5f);

        var clr = UnityEngine.Color.white;
        clr.a = 0f;
        scoreText.DOColor(clr, 0.5f);

        yield return new WaitForSeconds(0.5f);

        Singleton<ObjectPoolManager>.Instance.Release(gameObject);
    }
}
