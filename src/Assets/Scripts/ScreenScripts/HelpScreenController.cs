/*
 * Runs an overlay help screen that closes on the Escape key or on its CloseButton. On closing, it
 * resumes whichever GameController and MenuController it finds by tag, then destroys itself. Each
 * frame, Update either handles Escape or hands input to HandleTouchActions, which turns the first
 * touch or the left mouse button into TouchDownAt, TouchUpAt and TouchCanceled calls. Those
 * methods raycast from the main camera into Button-tagged objects and drive their ButtonState
 * press flags, and an action fires only when a release lands on a button still marked pressed.
 */
using UnityEngine;

public class HelpScreenController : MonoBehaviour
{
	public AudioClip m_buttonAudioClip;
		
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Resume the game
			GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
			// The overlay can sit over the game scene or the menu scene, so either controller may
			// be absent; each one found is told to leave its paused state.
			if(gameController)
			{
				gameController.GetComponent<GameController>().ContinueFromPausedState();
			}
			GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
			if(menuController)
			{
				menuController.GetComponent<MenuController>().ContinueFromPausedState();
			}
			// Escape removes the overlay at once, while the CloseButton release waits 0.1 seconds.
			Object.DestroyObject(gameObject);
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
			// Only touch 0 is read, and each of its phases maps to one handler call.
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
			// Mouse input has only press and release of the left button, with no cancel case.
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
		// Rays reach at most 1000 units, and a hit on anything not tagged Button does nothing.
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
				// A release counts only on a button whose own press was recorded by TouchDownAt,
				// so sliding onto CloseButton from elsewhere and releasing does not close the
				// screen.
				if(bstate.m_bPressed)
				{
					if(hit.transform.name == "CloseButton")
					{
						// Resume the game
						GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
						if(gameController)
						{
							gameController.GetComponent<GameController>().ContinueFromPausedState();
						}
						GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
						if(menuController)
						{
							menuController.GetComponent<MenuController>().ContinueFromPausedState();
						}
						// Returns before the reset loop below, because the whole overlay is
						// removed 0.1 seconds later.
						Object.DestroyObject(gameObject, 0.1f);
						return;
					}
				}
			}
		}
		
		// Every other release clears the pressed state of all Button-tagged objects that have a
		// ButtonState, so a press dragged off its button does not stay down.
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
	
}
