/*
 * Drives a two-step consent popup as a lazily created singleton. Show points the canvas at the
 * main camera, stores the close callback and starts at STEP_1 with textA visible. Continue
 * advances to STEP_2, then records agreement on Platform, runs the callback and destroys the
 * popup. Close opens the warning popup that matches the current step, and each click handler plays
 * ButtonSound.
 */
using UnityEngine;
using PriveLio;



public class GDPR : MonoBehaviour {

	private static bool applicationIsQuitting = false;
	private static GameObject prefab = null;
	
	private static object _lock = new object();
	private static GDPR _instance;

	[SerializeField] GameObject textA;
	[SerializeField] GameObject textB;

	[SerializeField] GameObject popupA;
	[SerializeField] GameObject popupB;

	public enum STATE
	{
		STEP_1,
		STEP_2
	}

	public static bool IsEU
	{
		get
		{
			return Platform.IsEU();
		}
	}

	public static bool IsGDPRAgreed
	{
		get
		{
			return Platform.IsGDPRAgreed;
		}
	}

	public static GDPR Instance
	{
		get   
		{       
			// Once OnDestroy has set this flag, Instance returns null instead of creating a new
			// popup.
			if (applicationIsQuitting) 
			{             
				return null;         
			}              
			lock(_lock)         
			{           
				if ( _instance == null )            
				{               
					_instance = (GDPR)FindObjectOfType( typeof(GDPR) );                

					// With several popups in the scene, the first one found is returned as is and
					// none is instantiated.
					if ( FindObjectsOfType( typeof(GDPR) ).Length > 1 )                
					{                  
						return _instance;                
					}                

					if ( _instance == null )                
					{                   
						// The prefab is loaded from Resources once and cached in a static field
						// for later instances.
						if ( prefab == null ) 
							prefab = Resources.Load("GDPR", typeof(GameObject)) as GameObject;
						GameObject singleton = Instantiate(prefab);						
						_instance = singleton.GetComponent<GDPR>();                  
					}               
				}               
				
				return _instance;           
			}       
		} 
	}

	public STATE State { get; private set; }

	private System.Action callback;

	AudioSource _buttonSound;
	public AudioSource ButtonSound
	{
		get
		{
			// Fetched on first use and cached.
			if (_buttonSound == null)
			{
				_buttonSound = GetComponent<AudioSource>();
			}

			return _buttonSound;
		}
	}

	void OnDestroy() 
	{
		applicationIsQuitting = true;
	}

	public static void Show(System.Action onClose)
	{
		Instance.GetComponent<Canvas>().worldCamera = Camera.main;
		Instance.callback = onClose;
		Instance.State = STATE.STEP_1;
		Instance.textA.SetActive(true);
		Instance.textB.SetActive(false);
		Instance.gameObject.SetActive(true);
	}

	public void OnClickContinue()
	{
		ButtonSound.Play();
		// The first Continue only swaps the texts; the second one commits agreement.
		if (State == STATE.STEP_1)
		{
			State = STATE.STEP_2;
			Instance.textA.SetActive(false);
			Instance.textB.SetActive(true);
		}
		else
		{
			Platform.IsGDPRAgreed = true;
			if (callback != null)
				callback();

			gameObject.SetActive(false);
			Destroy(gameObject);
			_instance = null;
		}

	}

	public void OnClickClose()
	{
		ButtonSound.Play();
		if (State == STATE.STEP_1)
		{
			Instance.popupA.SetActive(true);
		}
		else
		{
			Instance.popupB.SetActive(true);
		}
	}

	public void OnClickPopupClose()
	{
		ButtonSound.Play();
		Instance.popupA.SetActive(false);
		Instance.popupB.SetActive(false);
	}

	public void OnClickTermOfService()
	{
		ButtonSound.Play();
		Application.OpenURL("http://www.gamestudio.example/terms-of-service/");
	}

	public void OnClickPrivacyPolicy()
	{
		ButtonSound.Play();
		Application.OpenURL("http://www.gamestudio.example/privacy-policy/");
	}

	public void OnClickAdPartner()
	{
		ButtonSound.Play();
		Application.OpenURL("http://www.gamestudio.example/advertising-here/");
	}

	public void OnClickLearnMore()
	{
		ButtonSound.Play();
		Application.OpenURL("https://help.gamestudio.example/faq/terms_private/127");
	}
}
