/*
 * Consent screen for the terms of service and the privacy policy, created lazily from a Resources
 * prefab as one static instance. Each click toggles a flag and redraws every check image. Once
 * both flags are true, it saves an agreement key to PlayerPrefs and hides itself. IsTermsAgree
 * only checks that the key exists, so agreement persists across launches. The canvas child is
 * picked from the screen orientation at creation time.
 */
using UnityEngine;
using UnityEngine.UI;

public class TERMS : MonoBehaviour
{
    #region UNITY_STYPLE
    [SerializeField]
    Sprite[] OnOffSprite;

    [SerializeField]
    Image[] checkTermsOfService;

    [SerializeField]
    Image[] checkProtectionPolicy;
    #endregion

    #region SINGLETON
    /// <summary>
    /// Shared by the static Show, Hide and Initialize methods; it stays null until the first Show
    /// or Hide call.
    /// </summary>
    static TERMS instance;
    #endregion

    bool isTermsOfService = false;
    bool isProtectionPolicy = false;

    public TERMS()
    {
        
    }

    public void OnClickTermsOfService()
    {
        isTermsOfService = !isTermsOfService;
        CheckAgreement();
    }

    public void OnClickProtectionPolicy()
    {
        isProtectionPolicy = !isProtectionPolicy;
        CheckAgreement();
    }

    void CheckAgreement()
    {
        for (int i = 0; i < checkTermsOfService.Length; ++i)
        {
            // OnOffSprite[0] is the checked image and [1] the unchecked one, so the array needs at
            // least two entries.
            checkTermsOfService[i].sprite = isTermsOfService ? OnOffSprite[0] : OnOffSprite[1];
        }

        for (int i = 0; i < checkProtectionPolicy.Length; ++i)
        {
            checkProtectionPolicy[i].sprite = isProtectionPolicy ? OnOffSprite[0] : OnOffSprite[1];
        }

        // Agreement is saved only when both flags are on; toggling one off before that just
        // updates the images.
        if (isTermsOfService && isProtectionPolicy)
        {
            PlayerPrefs.SetInt("BM_TermsAgree", 1);
            PlayerPrefs.Save();
            HideTerms();
        }
    }

    public static void ShowTerms()
    {
        if (instance == null)
        {
            Initialize();
        }

        instance.gameObject.SetActive(true);
    }

    public static void HideTerms()
    {
        if (instance == null)
        {
            Initialize();
        }
        instance.gameObject.SetActive(false);
    }

    public static bool IsTermsAgree()
    {
        // Only the key's existence counts; the stored value is never read.
        return PlayerPrefs.HasKey("BM_TermsAgree");
    }

    public static bool IsKR()
    {
        return Application.systemLanguage == SystemLanguage.Korean;
    }

    static void Initialize()
    {
        if (instance != null)
        {
            return;
        }

        // The prefab must be named TERMS under a Resources folder, with TERMS and Canvas
        // components on its root, or the following lines fail.
        GameObject origin = Resources.Load("TERMS", typeof(GameObject)) as GameObject;
        GameObject go = Instantiate(origin);

        instance = go.GetComponent<TERMS>();
    
        instance.GetComponent<Canvas>().worldCamera = Camera.main;

        // 현재 설정된 화면 모드에 따라 Canvas 세팅
        SetCanvas(go);
		
		// Leaving the object inactive lets ShowTerms and HideTerms alone decide visibility.
		go.SetActive(false);
    }

    static void SetCanvas(GameObject go)
    {
        GameObject canvas = null;

        Debug.Log("Screen Orientation : " + Screen.orientation);

        // Any orientation other than Portrait, such as PortraitUpsideDown, selects the Landscape
        // child.
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            canvas = go.transform.Find("Portrait").gameObject;
        }
        else
        {
            canvas = go.transform.Find("Landscape").gameObject;
        }

        canvas.SetActive(true);
    }
}
