/*
 * Shows a ten-row high score table, inserts the score left by the last game if it ranks, and sends
 * the player to the menu or back into play, optionally through a full-screen ad. Start loads names
 * and scores from stored preferences into two parallel lists, ranks the pending CurrentScore,
 * opens the on-screen keyboard for a new entry and copies the first ten rows into the text meshes.
 * Update then reveals rows one at a time, polls the keyboard, pulses the new row and routes input
 * through the touch-to-button handlers. m_bPause freezes all of this while the rating screen or an
 * ad is up, and m_nextscreen holds the chosen destination until an ad closes.
 */
using System.Collections;
using UnityEngine;

public class LeaderboardController : MonoBehaviour
{
	public TextMesh m_title;
	public TextMesh[] m_names = new TextMesh[10];
	public TextMesh[] m_scores = new TextMesh[10];
	public AudioClip m_buttonAudioClip;
	public AudioClip m_gameOverSoundAudioClip;
	public GameObject m_ratingScreenPrefab;
	public GameObject m_gameCenterButton;
	
	/// <summary>
	/// The two lists are parallel: index i in both is one table row, ordered from the highest score
	/// down.
	/// </summary>
	private ArrayList m_listScores = new ArrayList();
	private ArrayList m_listNames = new ArrayList();
	private int m_enablingIndex;
	private float m_enablingWaitTime;
	/// <summary>
	/// Stays -1 when nothing was inserted, which turns off keyboard polling and the row highlight
	/// in Update.
	/// </summary>
	private int m_currentlyInsertedIndex = -1;//Index of player name and score that is recently added to the table
	private TouchScreenKeyboard keyboard;
	private string inputText = "Your Name";
	private Color m_currentRowColor;
	private bool m_bPause;
	private TGCustomAds m_customAds;
	// Use this for initialization
	void Start()
	{
		GameObject tgCustomAds = GameObject.FindGameObjectWithTag("TGCustomAds");
      	// With no ads component, screen changes happen at once in MoveToNextScreen; with one, this
      	// object is registered for its callbacks here and unregistered in OnDisable.
      	m_customAds = (tgCustomAds == null)? null:tgCustomAds.GetComponent<TGCustomAds>();
		if(m_customAds != null)
		{
			m_customAds.SetDelegate(gameObject);
		}
		
			
		m_gameCenterButton.SetActive(false);

		m_currentRowColor = new Color(1, 1, 1, 1);
		for(int i = 0 ; i < m_names.Length ; i++)
		{
		 	// Rows start hidden so that Update can reveal them one by one.
		 	m_names[i].renderer.enabled = false;
		 	m_scores[i].renderer.enabled = false;
		}
		
		// Seeds ten default rows so LoadScoresFromPrefs can assign by index even when nothing is
		// stored.
		for(int i = 0 ; i < 10 ; i++)
		{
			m_listNames.Add("Your Name");
			m_listScores.Add(0);
		}
		
		// Load the scores from prefs
		LoadScoresFromPrefs();
		
		// Now check if there is a new score to post
		int currentScore = 0;
		if(PreviewLabs.PlayerPrefs.GetString("CurrentScore") != null)
		{
			if(SoundManager.IsSoundEnabled())
			{
				AudioSource.PlayClipAtPoint(m_gameOverSoundAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
			}
		
			currentScore = System.Convert.ToInt32(PreviewLabs.PlayerPrefs.GetString("CurrentScore"));
			// A score of 0 or less leaves the table and the stored CurrentScore unchanged.
			if(currentScore > 0)
			{
				for(int i = 0 ; i < m_listScores.Count ; i++)
				{
					// The new score goes before the first lower score, so a tie stays below the
					// older entry. Example: with scores 50, 40 and 30, a new 45 gives i = 1 and
					// the list 50, 45, 40, 30. The list then holds 11 rows, and only indices 0 to
					// 9 are saved and shown.
					if(currentScore > (int)m_listScores[i])
					{
						m_listNames.Insert(i, "Your Name");
						m_listScores.Insert(i, currentScore);
						m_currentlyInsertedIndex = i;
						keyboard = TouchScreenKeyboard.Open(inputText, TouchScreenKeyboardType.Default);
						break;
					}
				}
				// Remove saved score
				PreviewLabs.PlayerPrefs.SetString("CurrentScore", ""+0);
				
				// CurrentScore has just been reset to 0, so a later visit to this scene does not
				// insert the same score again.
				SaveScoresIntoPrefs();
			}
		}
		
		for(int i = 0 ; i < m_names.Length ; i++)
		{
		 	m_names[i].text = (string)m_listNames[i];
		 	m_scores[i].text = ""+(int)m_listScores[i];
		}

		ShowHideButtons();
	}
	
	void OnDisable()
	{
		if(m_customAds != null)
		{
			m_customAds.SetDelegate(null);
		}
	}
	
	public void ShowHideButtons()
	{
		// A ShowReplay of 0, which is also the value when the key is missing, moves MenuButton to
		// x = 0 and ReplayButton to x = 10, keeping their y and z. The menu sets this key to 0
		// before opening the leaderboard.
		if(PreviewLabs.PlayerPrefs.GetInt("ShowReplay", 0) == 0)
		{
			GameObject[] gameObjectsWithButtonTag = GameObject.FindGameObjectsWithTag("Button");
			for(int i = 0; i < gameObjectsWithButtonTag.Length; i++)
			{
				if(gameObjectsWithButtonTag[i].name == "MenuButton")
				{
					gameObjectsWithButtonTag[i].transform.position = new Vector3(0, gameObjectsWithButtonTag[i].transform.position.y, gameObjectsWithButtonTag[i].transform.position.z);
				}
				else if(gameObjectsWithButtonTag[i].name == "ReplayButton")
				{
					gameObjectsWithButtonTag[i].transform.position = new Vector3(10, gameObjectsWithButtonTag[i].transform.position.y, gameObjectsWithButtonTag[i].transform.position.z);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(m_bPause)
		{
			return;
		}
		
		// Escape or Menu pauses the table, hides the score lines and opens the rating screen; the
		// early return also skips this frame's row reveal.
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			m_bPause = true;
			EnableScoreLines(false);
			Object.Instantiate(m_ratingScreenPrefab, m_ratingScreenPrefab.transform.position, m_ratingScreenPrefab.transform.rotation);
			return;
		}		
		else
		{
			HandleTouchActions();
		}
		
		// Enable lines one by one
		if(m_enablingIndex < m_names.Length)
		{
			m_enablingWaitTime -= Time.deltaTime;
			if(m_enablingWaitTime < 0)
			{
				m_names[m_enablingIndex].renderer.enabled = true;
				m_scores[m_enablingIndex].renderer.enabled = true;
				m_enablingIndex++;
				m_enablingWaitTime = 0.1f;
			}
		}
		
		if(m_currentlyInsertedIndex >= 0)
		{
			if(keyboard != null)
			{
				inputText = keyboard.text;
				// Only when the keyboard reports done is the typed text written into the new row,
				// saved and shown. Dropping the keyboard ends polling, but the row keeps pulsing.
				if(keyboard.done)
				{
					m_listNames[m_currentlyInsertedIndex] = inputText;
					SaveScoresIntoPrefs();
					for(int i = 0 ; i < m_names.Length ; i++)
					{
					 	m_names[i].text = (string)m_listNames[i];
					 	m_scores[i].text = ""+(int)m_listScores[i];
					}
					keyboard = null;
				}
			}
			// Alpha rises by 0.01 per frame and wraps to 0 once past 1, a blink cycle of about 100
			// frames whatever the frame rate.
			m_currentRowColor.a += 0.01f;
			if(m_currentRowColor.a > 1)
			{
				m_currentRowColor.a = 0;
			}
			
			m_names[m_currentlyInsertedIndex].renderer.material.color = m_currentRowColor;
			m_scores[m_currentlyInsertedIndex].renderer.material.color = m_currentRowColor;
		}
	}
	
	void SaveScoresChangesFromUI()
	{
		for(int i = 0 ; i < 10 ; i++)
		{
			m_listNames[i] = m_names[i].text;
			// Convert.ToInt32 throws FormatException if a score label is not a whole number.
			m_listScores[i] = System.Convert.ToInt32(m_scores[i].text);
		}
		SaveScoresIntoPrefs();
	}
	
	void LoadScoresFromPrefs()
	{
		for(int i = 0 ; i < 10 ; i++)
		{
			// A row whose name key is missing keeps its seeded defaults.
			if(PreviewLabs.PlayerPrefs.GetString("TGHighScore"+i+"Name") != null)
			{
				m_listNames[i] = PreviewLabs.PlayerPrefs.GetString("TGHighScore"+i+"Name");
				m_listScores[i] = PreviewLabs.PlayerPrefs.GetInt("TGHighScore"+i+"Score");
			}
		}
	}
	
	void SaveScoresIntoPrefs()
	{
		// Writes exactly ten rows, so an eleventh entry left by an insertion is dropped here.
		for(int i = 0 ; i < 10 ; i++)
		{
			PreviewLabs.PlayerPrefs.SetString("TGHighScore"+i+"Name", (string)m_listNames[i]);
			PreviewLabs.PlayerPrefs.SetInt("TGHighScore"+i+"Score", (int)m_listScores[i]);
		}
		PreviewLabs.PlayerPrefs.Flush();		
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
				// Play button sound
				if(SoundManager.IsSoundEnabled())
				{
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0f, 0f, Camera.main.transform.position.z));
				}
				
				ButtonState bstate = (hit.transform.GetComponent("ButtonState") as ButtonState);
				bstate.TouchDown();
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
					if(hit.transform.name == "ReplayButton")
					{
						// Back to game scene
						m_nextscreen = 2;
						// m_nextscreen must be set before the ad is shown, because the ad-closed
						// callback reads it to pick the scene; 2 means GamePlay.
						if(m_customAds != null)
						{
							m_customAds.ShowInterstitial();
						}
						else
						{
							MoveToNextScreen();
						}
					}
					else if(hit.transform.name == "MenuButton")
					{
						// Back to main menu
						m_nextscreen = 1;
						if(m_customAds != null)
						{
							m_customAds.ShowInterstitial();
						}
						else
						{
							MoveToNextScreen();
						}
					}
					else if(hit.transform.name == "GameCenterButton")
					{
					}
				}
			}
		}
		
		// Runs after every release, hit or not, so no button stays drawn as pressed.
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
	
	/// <summary>
	/// Undoes the Escape pause by unfreezing Update and showing the title and score lines again.
	/// </summary>
	public void ContinueFromPausedState()
	{
		m_bPause = false;
		EnableScoreLines(true);
	}
	void EnableScoreLines(bool bEnable)
	{
		m_title.renderer.enabled = bEnable;
		for(int i = 0 ; i < m_names.Length ; i++)
		{
		 	m_names[i].renderer.enabled = bEnable;
		 	m_scores[i].renderer.enabled = bEnable;
		}	
	}
	
	private int m_nextscreen;
	
	public void OnCustomFullScreenAdsAvailableFromTGCustomAds()
	{
	}
	
	public void OnCustomCustomFullScreenAdsStartedFromTGCustomAds()
	{
		// While an ad runs, Update is frozen, so taps and keys behind it are ignored.
		m_bPause = true;
	}
	
	public void OnCustomCustomFullScreenAdsClosedFromTGCustomAds()
	{
		m_bPause = false;
		// Loading continues only once the ad closes, using the destination saved in m_nextscreen.
		MoveToNextScreen();
	}
	
	void MoveToNextScreen()
	{
		// 1 loads Menu and 2 loads GamePlay; any other value, such as the initial 0, loads
		// nothing.
		if(m_nextscreen == 1)
		{
			Application.LoadLevel("Menu");
		}
		else if(m_nextscreen == 2)
		{
			Application.LoadLevel("GamePlay");
		}
	}
}
