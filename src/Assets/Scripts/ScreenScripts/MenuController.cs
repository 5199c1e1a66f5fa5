/*
 * Drives the main menu, whose buttons open the help overlay, the leaderboard, the game or other
 * apps and toggle sound and music. Any other button is forwarded to the ads bar. Update does
 * nothing while m_bPause is set or a full-screen ad is displaying; otherwise Escape or Menu pauses
 * and opens the rating screen, and other input goes through the touch-to-button handlers. Overlays
 * such as the help screen clear the pause by calling ContinueFromPausedState, and the ads
 * component reports through the three callback methods registered in Start.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
	public AudioClip m_buttonAudioClip;
	public GameObject m_soundButton;
	public GameObject m_helpScreenPrefab;
	public GameObject m_loadingScreenPrefab;
	public GameObject m_ratingScreenPrefab;
	public TGAdsBarController m_adsBarController;
	
	private bool m_bPause;
	private TGCustomAds m_customAds;
	/// <summary>
	/// Limits the menu to one interstitial per instance, however often the ads component reports
	/// one as available.
	/// </summary>
	private bool m_bFullScreenAdsShown;
	// Use this for initialization
	
	void Start()
	{
		GameObject tgCustomAds = GameObject.FindGameObjectWithTag("TGCustomAds");
      	m_customAds = (tgCustomAds == null)? null:tgCustomAds.GetComponent<TGCustomAds>();
		if(m_customAds != null)
		{
			m_customAds.SetDelegate(gameObject);
		}
		
		if(SoundManager.IsSoundEnabled())
		{
			// State 2 shows the sound button as on and state 1 as off; the same mapping is used
			// after each toggle.
			m_soundButton.GetComponent<ButtonState>().SetState(2);
		}
		else
		{
			m_soundButton.GetComponent<ButtonState>().SetState(1);
		}
		
		if(SoundManager.IsSoundEnabled())
		{
			// The AudioSource on this object plays as menu music only while sound is enabled.
			audio.Play();
		}
		else
		{
			audio.Stop();
		}
	}
	
	void OnDisable()
	{
		if(m_customAds != null)
		{
			m_customAds.SetDelegate(null);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(m_bPause)
		{
			return;
		}
			
		// Input is also ignored while the ads component's full-screen controller reports an ad on
		// screen.
		if(m_customAds != null && m_customAds.m_fullScreenAdsController.m_bAdsDisplaying)
		{
			return;
		}
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			m_bPause = true;
			Object.Instantiate(m_ratingScreenPrefab, m_ratingScreenPrefab.transform.position, m_ratingScreenPrefab.transform.rotation);
		}		
		else
		{
			HandleTouchActions();
		}
	}
	
	void HandleTouchActions()
	{
		if(Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.WP8Player )
		{
			if(Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					TouchDownAt(Input.GetTouch(0).position);
				}
			}
			
			if(Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					TouchUpAt(Input.GetTouch(0).position);
				}
			}
			
			if(Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					TouchCanceled(Input.GetTouch(0).position);
				}
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				TouchDownAt(Input.mousePosition);
			}
			
			if (Input.GetMouseButtonUp(0))
			{
				TouchUpAt(Input.mousePosition);
			}
		}
	}
	
	void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000))
		{
			if(hit.transform.tag == "Button")
			{
				ButtonState bstate = (hit.transform.GetComponent("ButtonState") as ButtonState);
				bstate.TouchDown();

				// Play button sound
				if(SoundManager.IsSoundEnabled())
				{
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
				}
			
			}
		}
	}
	
	void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000))
		{
			if(hit.transform.tag == "Button")
			{
				ButtonState bstate = (hit.transform.GetComponent("ButtonState") as ButtonState);
				if(bstate.m_bPressed)
				{
					if(hit.transform.name == "HelpButton")
					{
						// Show an overlay help screen description
						m_bPause = true;
						// The help overlay resumes this menu by calling ContinueFromPausedState
						// when it closes.
						Object.Instantiate(m_helpScreenPrefab, m_helpScreenPrefab.transform.position, m_helpScreenPrefab.transform.rotation);
					}
					else if(hit.transform.name == "LeaderboardButton")
					{
						// A ShowReplay of 0 makes the leaderboard move its Replay button aside and
						// center the Menu button.
						PreviewLabs.PlayerPrefs.SetInt("ShowReplay", 0);
						PreviewLabs.PlayerPrefs.Flush();
						Application.LoadLevel("Leaderboard");
					}
					else if(hit.transform.name == "PlayButton")
					{
						Object.Instantiate(m_loadingScreenPrefab, m_loadingScreenPrefab.transform.position, m_loadingScreenPrefab.transform.rotation);
						// The loading overlay is created first, and the level load is delayed 0.2
						// seconds so the overlay is on screen before LaunchGamePlay loads the
						// scene.
						Invoke("LaunchGamePlay", 0.2f);
					}
					else if(hit.transform.name == "SoundButton")
					{
						SoundManager.SetSoundEnabled(!SoundManager.IsSoundEnabled());
						if(SoundManager.IsSoundEnabled())
						{
							m_soundButton.GetComponent<ButtonState>().SetState(2);
						}
						else
						{
							m_soundButton.GetComponent<ButtonState>().SetState(1);
						}
			
						if(SoundManager.IsSoundEnabled())
						{
							audio.Play();
						}
						else
						{
							audio.Stop();
						}
					}
					else if(hit.transform.name == "MoreFreeAppsButton")
					{
						Utilities.ShowMoreApps();
					}
					else
					{
						// Unmatched button names are passed by name to the ads bar, when one is
						// assigned.
						if(m_adsBarController != null)
						{
							m_adsBarController.TappedOnButton(hit.transform.name);
						}
					}
				}
			}
		}
		
		GameObject[] gameObjectsWithButtonTag = GameObject.FindGameObjectsWithTag("Button");
		
		for(int i = 0; i < gameObjectsWithButtonTag.Length; i++)
		{
			ButtonState theButtonState = gameObjectsWithButtonTag[i].GetComponent("ButtonState") as ButtonState;
			if(theButtonState != null)
			{
				theButtonState.TouchUp();
			}
		}
	}
	
	void TouchCanceled(Vector3 position)
	{
		GameObject[] gameObjectsWithButtonTag = GameObject.FindGameObjectsWithTag("Button");
		
		for(int i = 0; i < gameObjectsWithButtonTag.Length; i++)
		{
			ButtonState theButtonState = gameObjectsWithButtonTag[i].GetComponent("ButtonState") as ButtonState;
			if(theButtonState != null)
			{
				theButtonState.TouchUp();
			}
		}
	}
	void LaunchGamePlay()
	{
		// ShowHelp is set to 1 and flushed before the load so the game scene can read it.
		PreviewLabs.PlayerPrefs.SetInt("ShowHelp", 1);
		PreviewLabs.PlayerPrefs.Flush();
		
		Application.LoadLevel("GamePlay");
	}
	
	public void ContinueFromPausedState()
	{
		m_bPause = false;
	}
	
	public void OnCustomFullScreenAdsAvailableFromTGCustomAds()
	{
		if(m_bFullScreenAdsShown)
		{
			return;
		}
		// Show fullscreenads
		if(m_customAds != null)
		{
			// The flag is set before the call, so a second availability report cannot show another
			// ad.
			m_bFullScreenAdsShown = true;
			m_customAds.ShowInterstitial();
		}
	}
	
	public void OnCustomCustomFullScreenAdsStartedFromTGCustomAds()
	{
		m_bPause = true;
	}
	
	public void OnCustomCustomFullScreenAdsClosedFromTGCustomAds()
	{
		m_bPause = false;
		
		Debug.Log("OnCustomCustomFullScreenAdsClosedFromTGCustomAds");
	}
	
}
