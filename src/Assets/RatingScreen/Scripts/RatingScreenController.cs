/*
 * Runs a quit dialog that offers cancel, quit and an optional review button, above a row of
 * featured app slots. Start fills the slots from TGCustomAds in random order, or hides the app
 * area and moves the dialog up when there is nothing to show. Update closes the dialog on Escape
 * and turns touches or mouse clicks into raycasts. Releasing a press on a button either opens a
 * featured app's link or handles Cancel, Quit or Review. Cancel, Review and Escape all resume
 * whichever of the game, menu and leaderboard controllers are present.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RatingScreenController : MonoBehaviour {
	public RatingScreenFeaturedApp[] m_AppGOs;
	public GameObject m_cancelButton;
	public GameObject m_quitButton;
	public GameObject m_reviewButton;
	public GameObject m_appUX;
	public GameObject m_dialogUX;
	/// <summary>
	/// When false, Start hides the review button and places the quit button 1 unit left and the
	/// cancel button 1 unit right of this object's x position.
	/// </summary>
	public bool m_bRatingEnabled = true;

	/// <summary>
	/// Both lists are indexed by slot. TouchUpAt reads m_appInfos with the index of the matching
	/// m_AppGOs entry, which works because m_AppGOsRandom copies m_AppGOs in the same order.
	/// </summary>
	private ArrayList m_allButtonImages = new ArrayList();
	private ArrayList m_appInfos = new ArrayList();
	/// <summary>
	/// Filled in m_AppGOs order and never reordered; the random order comes from shuffling the apps
	/// instead.
	/// </summary>
	private List<RatingScreenFeaturedApp> m_AppGOsRandom = new List<RatingScreenFeaturedApp>();
	private TGCustomAds m_customAds;
	
	void Start () {
		if(!m_bRatingEnabled) {
			m_reviewButton.SetActive(false);
			m_quitButton.transform.position = new Vector3(transform.position.x-1.0f, m_quitButton.transform.position.y, m_quitButton.transform.position.z);			
			m_cancelButton.transform.position = new Vector3(transform.position.x+1.0f, m_cancelButton.transform.position.y, m_cancelButton.transform.position.z);			
		}
		
		GameObject tgCustomAdsGO = GameObject.FindGameObjectWithTag("TGCustomAds");
		m_customAds = (tgCustomAdsGO == null) ? null : tgCustomAdsGO.GetComponent<TGCustomAds>();
		
		for(int i = 0 ; i < m_AppGOs.Length ; ++i) {
			m_AppGOsRandom.Add(m_AppGOs[i]);
		}
		for(int i = 0 ; i < m_AppGOsRandom.Count ; ++i) {
			RatingScreenFeaturedApp featuredApp = m_AppGOsRandom[i];
			featuredApp.m_appTitle.text = string.Empty;
			featuredApp.m_appDescription.text = string.Empty;
			m_allButtonImages.Add(0);
			TGApp app = new TGApp();
			m_appInfos.Add(app);
		}
		
		CheckAndUpdateApps();
	}
	
	void CheckAndUpdateApps() {
		// If TGCustomAds is not there or no app are available, hide the App UX
		if((m_customAds == null) || (m_customAds.m_appsWithIcon.Count == 0) || (m_AppGOs.Length == 0) ) {
			m_appUX.SetActive(false);
			// Moves the dialog up 3.5 units into the space left by the hidden app area.
			m_dialogUX.transform.position = new Vector3(m_dialogUX.transform.position.x, m_dialogUX.transform.position.y+3.5f, m_dialogUX.transform.position.z);
		}
		else { // otherwise pick a random app to show
			ArrayList appsToPick = new ArrayList();
			
			// Add all the apps from tgCustomAds
			for(int i = 0 ; i < m_customAds.m_appsWithIcon.Count ; ++i) {
				appsToPick.Add(m_customAds.m_appsWithIcon[i]);
			}
			ArrayList shuffledApps = new ArrayList();
			
			// Randomly pick from appsToPick and add it to shuffledApps			
			while(appsToPick.Count > 0) {
				// Each pass moves one app from appsToPick to shuffledApps. With 5 apps the loop
				// runs 5 times, and shuffledApps ends up holding each app once, in the order
				// drawn.
				int nRandom = TGUnityUtilities.RandomNumber(0, appsToPick.Count-1);
				shuffledApps.Add(appsToPick[nRandom]);
				appsToPick.RemoveAt(nRandom);
			}
			
			// Start to update our ads component
			int lastElemIndex = (m_customAds.m_appsWithIcon.Count > m_AppGOsRandom.Count) ? m_AppGOsRandom.Count : m_customAds.m_appsWithIcon.Count;
			
			int counter = -1;
			for(int i = 0 ; i < shuffledApps.Count ; ++i) {
				TGApp elem = (TGApp)shuffledApps[i];
				
				++counter;
				if(counter >= lastElemIndex) {
					break;
				}
				
				RatingScreenFeaturedApp obj = m_AppGOsRandom[counter];
				
				// Update the texture
				if(elem.m_imageTexture2D != null) {
					obj.m_image.renderer.material = new Material(obj.m_image.renderer.material);
			    	obj.m_image.renderer.material.mainTexture = elem.m_imageTexture2D;
					m_allButtonImages[counter] = 1;
				}
				else {
					obj.m_image.renderer.material.mainTexture = null;
					m_allButtonImages[counter] = 0;
				}
				
				// Update the title
				string titleText = elem.m_title;
				// A title longer than 22 characters becomes its first 20 characters plus "..". The
				// description below is cut the same way, to 31 characters plus "..", when it is
				// longer than 33.
				if(titleText.Length > 22) {
					titleText = titleText.Remove(20, titleText.Length-20);
					titleText += "..";
				}
				// Update the description
				string descriptionText = elem.m_description;
				if(descriptionText.Length > 33) {
					descriptionText = descriptionText.Remove(31, descriptionText.Length-31);
					descriptionText += "..";
				}				
				
				obj.m_appTitle.text = titleText;
				obj.m_appDescription.text = descriptionText;
				
				// Update the app info
				m_appInfos[counter] = elem;
			}
		}
	}
	
	void Update () {		
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// Destroy takes effect only after this frame, so the rest of this Update, including
			// HandleTouchActions, still runs.
			Destroy(this.gameObject);
			
			GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
			if(gameController) {
				gameController.GetComponent<GameController>().ContinueFromPausedState();	
			}
			
			GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
			if(menuController) {
				menuController.GetComponent<MenuController>().ContinueFromPausedState();			
			}
			GameObject leaderboardController = GameObject.FindGameObjectWithTag("LeaderboardController");
			if(leaderboardController) {
				leaderboardController.GetComponent<LeaderboardController>().ContinueFromPausedState();	
			}
		}
		
		HandleTouchActions();
	}
	
	private void HandleTouchActions()
	{
		// On these mobile platforms only the first touch is read. Its phase is checked for Began,
		// Ended and Canceled in turn. Other platforms use the left mouse button.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player) {
			if (Input.touchCount>0) {
				if(Input.GetTouch(0).phase == TouchPhase.Began) {
					TouchDownAt(Input.GetTouch(0).position);
				}
			}
			
			if (Input.touchCount>0) {
				if(Input.GetTouch(0).phase == TouchPhase.Ended) {
					TouchUpAt(Input.GetTouch(0).position);
				}
			}
			
			if (Input.touchCount>0) {
				if(Input.GetTouch(0).phase == TouchPhase.Canceled) {
					TouchCanceled(Input.GetTouch(0).position);
				}
			}
		}
		else {
			if(Input.GetMouseButtonDown(0)) {
				TouchDownAt(Input.mousePosition);
			}
			
			if(Input.GetMouseButtonUp(0)) {
				TouchUpAt(Input.mousePosition);
			}
		}
	}
	
	private void TouchDownAt(Vector3 position) 
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 1000.0f)) {
			// Only objects tagged Button react to a press.
			if(hit.transform.tag == "Button") {
				ButtonState bState = hit.transform.GetComponent<ButtonState>();
				bState.TouchDown();
			}
		}
	}
	
	private void TouchUpAt(Vector3 position)
	{
		Ray ray= Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 1000.0f)) {
			if(hit.transform.tag == "Button") {
				ButtonState bState = hit.transform.GetComponent<ButtonState>();
				// Acts only when the hit button reports m_bPressed. Otherwise the release just
				// falls through to releasing every button.
				if(bState.m_bPressed) {
					for(int i = 0 ; i < m_AppGOs.Length ; ++i) {
						// Finds the slot by object name and opens the app stored at that index. An
						// unfilled slot holds an empty TGApp whose null link opens nothing.
						if(m_AppGOs[i].gameObject.name == hit.transform.name) {
							TGApp app = (TGApp)m_appInfos[i];
							if(app.m_applink != null) {
								Utilities.OpenURL(app.m_applink);
							}
							break;
						}
					}
					
					if(hit.transform.name == "CancelButton") {
						GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
						if(gameController) {
							gameController.GetComponent<GameController>().ContinueFromPausedState();	
						}
				
						GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
						if(menuController) {
							menuController.GetComponent<MenuController>().ContinueFromPausedState();			
						}
						
						GameObject leaderboardController = GameObject.FindGameObjectWithTag("LeaderboardController");
						if(leaderboardController) {
							leaderboardController.GetComponent<LeaderboardController>().ContinueFromPausedState();			
						}
						
						// The dialog is destroyed after a 0.1 second delay. The return skips the
						// release loop below.
						DestroyObject(this.gameObject, 0.1f);
						return;
					}
					else if(hit.transform.name == "QuitButton") {
						Application.Quit();
						return;
					}
					else if(hit.transform.name == "ReviewButton") {
						GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
						if(gameController) {
							gameController.GetComponent<GameController>().ContinueFromPausedState();	
						}
				
						GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
						if(menuController) {
							menuController.GetComponent<MenuController>().ContinueFromPausedState();			
						}
						
						GameObject leaderboardController = GameObject.FindGameObjectWithTag("LeaderboardController");
						if(leaderboardController) {
							leaderboardController.GetComponent<LeaderboardController>().ContinueFromPausedState();			
						}
						
						DestroyObject(this.gameObject, 0.1f);
						// The rating call runs after the dialog is only scheduled for destruction,
						// not yet removed.
						Utilities.GotoRating();
						return;
					}
				}
			}
		}
		
		// Reached after a miss, a hit that is not a button, an unpressed button or an app slot
		// tap. It releases every Button-tagged object in the scene, not only the ones in this
		// dialog.
		GameObject[] allButtons = GameObject.FindGameObjectsWithTag("Button");
		foreach(GameObject go in allButtons) {
			ButtonState bState = go.GetComponent<ButtonState>();
			if(bState != null) {
				bState.TouchUp();
			}
		}
	}
	
	/// <summary>
	/// Ignores the position and releases every Button-tagged object.
	/// </summary>
	private void TouchCanceled(Vector3 position)
	{
		GameObject[] allButtons = GameObject.FindGameObjectsWithTag("Button");
		foreach(GameObject go in allButtons) {
			ButtonState bState = go.GetComponent<ButtonState>();
			if(bState != null) {
				bState.TouchUp();
			}
		}
	}
}
