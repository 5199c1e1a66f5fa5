/*
 * Runs a falling-box matching game in Unity on a 9-row by 7-column grid of Box cells, with row 0
 * at the bottom. Update blinks the light, reads input and, once the 2-second opening wait ends,
 * starts DropANewRow on a timer. Each drop adds at most one box per column into its lowest empty
 * cell. Tapping a box flood-fills its same-type group, or takes its whole column if it is a
 * special box. EliminateBoxes then scores the group, flies it off screen, and closes gaps downward
 * and leftward. The shared m_bAnimating flag keeps drops, taps and the game-over sequence from
 * overlapping.
 */
using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour, LevelInfo
{
	public AudioClip m_buttonAudioClip;
	public GameObject m_ratingScreenPrefab;
	public GameObject m_pauseScreenPrefab;

	/// <summary>
	/// Indexed by the integer value of BoxType, so it needs an entry for every type from m_minType
	/// up to m_maxType and for kBoxType6.
	/// </summary>
	public Material[] m_boxMaterials;

	public GameObject m_boxPrefab;
	public int m_minType;
	public int m_maxType = 4;

	/// <summary>
	/// Set by the help screen, the rating screen and the pause button, and cleared only by
	/// ContinueFromPausedState; while it is set, Update does nothing.
	/// </summary>
	private bool m_bPause;
	public float m_startYPosition = 3.3f;

	public Vector3 m_topLeftEndPoint;
	public Vector3 m_topRightEndPoint;
	public Vector3 m_bottomLeftEndPoint;
	public Vector3 m_bottomRightEndPoint;

	public float m_boxAnimationSpeed = 1.0f;

	public float m_durationForNewRow = 5.0f;
	private float m_timeOutForNewRow = 0.0f;

	public float m_durationForSpecialPower = 5.0f;
	/// <summary>
	/// Pool of inactive box GameObjects; boxes are taken from the front when dropped and returned
	/// at the end when eliminated.
	/// </summary>
	private ArrayList m_boxesNotInGame = new ArrayList();
	/// <summary>
	/// List of rows, each a list of Box cells indexed by column; a cell is empty when its m_boxGO
	/// is null.
	/// </summary>
	private ArrayList m_boxRows = new ArrayList();
	private ArrayList m_emptyBoxes = new ArrayList();
	private ArrayList m_animatingBoxes = new ArrayList();
	/// <summary>
	/// Shared by every animation phase of EliminateBoxes; EliminateBoxes waits for it to drain
	/// before it reuses it.
	/// </summary>
	private ArrayList m_eliminatingAnimatingBoxes = new ArrayList();
	/// <summary>
	/// Result of the current tap: the connected same-type group, or the tapped column for a special
	/// box.
	/// </summary>
	private ArrayList m_similarBoxes = new ArrayList();

	/// <summary>
	/// Queue of empty cells, lowest or leftmost first, used while compacting columns and the bottom
	/// row.
	/// </summary>
	private ArrayList m_tempEmptyBoxes = new ArrayList();


	private int m_rows = 9;
	private int m_cols = 7;

	private bool m_bGameOver;
	
	/// <summary>
	/// True while any drop, elimination or game-over animation runs; it blocks new drops and taps
	/// on boxes.
	/// </summary>
	private bool m_bAnimating;
	private Box m_currentBox;

	public TextMesh m_scoreTextMesh;
	public TextMesh m_bestScoreTextMesh;

	private int m_score;

	public GameObject m_boxContainer;

	public AudioClip m_rightMoveAudioClip;
	public AudioClip m_rightMoveAudioClip1;
	public AudioClip m_rightMoveAudioClip2;
	public AudioClip m_wrongMoveAudioClip;
	public AudioClip m_bringCloseAudioClip;
	public AudioClip m_bringDownAudioClip;
	public AudioClip m_electricAudioClip;
	public AudioClip m_finalBlastAudioClip;

	public Light m_directionalLight;

	public GameObject m_lightningEmitter;

	/// <summary>
	/// Counts down in Update while the light blinks; no drop happens until it reaches zero.
	/// </summary>
	private float m_initialWaitTime = 2.0f;
	private float m_timeToAddSpecialPower = 5.0f;
	private bool m_blink = true;
	private bool m_bIncrease = false;
	private bool m_bGameStarted = false;
	
	
	public GameObject m_helpPrefab;

	void Start()
	{
		// Calculate the high score.
		m_scoreTextMesh.text = "0";
		// The key concatenates to "TGHighScore0Score".
		m_bestScoreTextMesh.text = ""+PreviewLabs.PlayerPrefs.GetInt("TGHighScore"+0+"Score");


		// Calculate the position of all the boxes here
		float leftX = -2.1f;
		// Cells are 0.7 apart, so rows run from y = -2.15 (row 0) to y = 3.45 (row 8) and columns
		// from x = -2.1 to x = 2.1.
		float bottomY = -2.15f;
		float distanceBet = 0.7f;

		float zCooridnate = -3.0f;

		for(int i = 0; i < m_rows; ++i)
		{
			float temp = leftX;
			ArrayList rowBoxes = new ArrayList();
			for(int j = 0; j < m_cols; ++j)
			{
				Box box = new Box();
				box.m_row = i;
				box.m_col = j;
				box.m_position = new Vector3(temp, bottomY, zCooridnate);
				rowBoxes.Add(box);
				temp += distanceBet;
			}
			bottomY += distanceBet;
			m_boxRows.Add(rowBoxes);
		}

		// Pre-creates (9+2)*(7+2) = 99 boxes, more than the 63 cells, so a drop never runs the
		// pool dry.
		int numberOfBoxes = (m_rows+2) * (m_cols+2);

		Vector3 tempPosition = new Vector3(m_boxPrefab.transform.position.x,m_startYPosition,m_boxPrefab.transform.position.z);
		for(int i = 0; i < numberOfBoxes;++i)
		{
			GameObject tempBox = (GameObject) Instantiate(m_boxPrefab,tempPosition,m_boxPrefab.transform.rotation);
			tempBox.name = "Box"+i;
			tempBox.transform.parent = m_boxContainer.transform;

			tempBox.SetActive(false);
			
			m_boxesNotInGame.Add(tempBox);
		}


		// The help screen shows only on the first run, because the flag is written as 0 and
		// flushed right away. Pausing keeps the game still until the help screen resumes it.
		if(PreviewLabs.PlayerPrefs.GetInt("ShowHelp",1) == 1)
		{
			PreviewLabs.PlayerPrefs.SetInt("ShowHelp",0);
			PreviewLabs.PlayerPrefs.Flush();
			
			m_bPause = true;
			
			Instantiate(m_helpPrefab,m_helpPrefab.transform.position,m_helpPrefab.transform.rotation);
		}

		WorkOnBackgroundSounds();
	}

	void Update()
	{
		// A pause also blocks the Escape check, so the rating screen cannot be opened twice.
		if(m_bPause)
			return;

		// On android
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown (KeyCode.Menu))
		{
			m_bPause = true;
			Instantiate(m_ratingScreenPrefab,m_ratingScreenPrefab.transform.position,m_ratingScreenPrefab.transform.rotation);
			return;
		}
		
		if(m_bGameOver)
			return;


		// The light steps by 0.1 per frame and reverses at 0 and 1. This runs during the opening
		// wait and again when boxes reach the second-to-top row.
		if(m_blink)
		{
			
			m_directionalLight.intensity += 0.1f * (m_bIncrease ? 1 : -1);

			if(m_directionalLight.intensity <= 0.0f)
			{
				m_bIncrease = true;
			}
			else if(m_directionalLight.intensity >= 1.0f)
			{
				m_bIncrease = false;
			}
		}

		// Input is handled before the start check, so buttons work during the opening wait.
		HandleTouchActions();

		if(!m_bGameStarted) {
			m_initialWaitTime -= Time.deltaTime;
			if(m_initialWaitTime > 0.0f)
				return; 
			// When the wait ends the light is set back to a steady 0.5 and blinking stops.
			m_directionalLight.intensity = 0.5f;


			m_bGameStarted = true;
			m_blink = false;
		}

		//	Reduce the time for adding the special power
		m_timeToAddSpecialPower -= Time.deltaTime;

		// Now reduce the time for the new row
		m_timeOutForNewRow -= Time.deltaTime;

		// The timer starts at 0, so the first drop comes right after the opening wait. If the
		// timer runs out during an animation it is not reset, and the drop starts on the first
		// frame after the animation ends.
		if(m_timeOutForNewRow < 0.0f && !m_bAnimating)
		{
			m_timeOutForNewRow = m_durationForNewRow;
			StartCoroutine(DropANewRow());
		}
	}

	/// <summary>
	/// Fills the lowest empty cell of each column from the pool and animates the new boxes down
	/// from m_startYPosition. It then sets the warning blink from row m_rows-2 and ends the game if
	/// row m_rows-1 holds any box.
	/// </summary>
	IEnumerator DropANewRow()
	{
		m_bAnimating = true;

		ArrayList animatingBoxes = new ArrayList();

		// -1 means no special box this drop; otherwise it names the column that gets a kBoxType6
		// box.
		int specialPowerIndex = -1;
		if(m_timeToAddSpecialPower < 0.0f)
		{
			m_timeToAddSpecialPower = m_durationForSpecialPower;
			specialPowerIndex = TGUnityUtilities.RandomNumber(0,m_cols-1);
		}

		for(int col = 0;col < m_cols; ++col)
		{
			// The break after the first empty cell means each column gets at most one new box per
			// drop.
			for(int row = 0;row < m_rows;++row)
			{
				ArrayList rowBoxes = (ArrayList)m_boxRows[row];
				Box box = (Box)rowBoxes[col];
				if(box.m_boxGO == null)
				{
					//	This box can be filled in with a box from the boxes pool
					if(m_boxesNotInGame.Count > 0)
					{
						box.m_boxGO = (GameObject)m_boxesNotInGame[0];
						box.m_boxGO.transform.position = new Vector3(box.m_position.x,m_startYPosition,box.m_position.z);
						box.m_name = box.m_boxGO.name;
						m_boxesNotInGame.RemoveAt(0);
						box.m_boxGO.SetActive(true);

						int randomType = TGUnityUtilities.RandomNumber(m_minType,m_maxType);
						if(specialPowerIndex == col)
							randomType = (int)BoxType.kBoxType6;

						box.m_boxGO.renderer.material = m_boxMaterials[randomType];
						box.m_type = (BoxType)randomType;
						box.m_animationStartTime = Time.time;

						box.m_journeyLength = Vector3.Distance(box.m_boxGO.transform.position,box.m_position);
						animatingBoxes.Add(box);
					}
					break;
				}
			}
		}

		if(SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_bringDownAudioClip,new Vector3(0.0f, 0.0f,Camera.main.transform.position.z));

		while(animatingBoxes.Count > 0)
		{
			int i = 0;
			while(i<animatingBoxes.Count)
			{
				Box box = (Box)animatingBoxes[i];
				
				// The fraction is taken against the current position, not the start, so the box
				// eases in and Lerp clamps at the target once it exceeds 1. For example, with
				// speed 1 and a 5.6-unit journey, 0.5 s gives 3.0 units covered and a fraction of
				// about 0.54.
				float distCovered = (Time.time - box.m_animationStartTime) * m_boxAnimationSpeed * 6.0f;
				float fracJourney = Mathf.Abs(distCovered / box.m_journeyLength);
				box.m_boxGO.transform.position = Vector3.Lerp(box.m_boxGO.transform.position,box.m_position,fracJourney); 
				
				// Within 0.1 units the box snaps to its cell and leaves the list. The i-- cancels
				// the i++, so the element that moves into index i is not skipped.
				if(Mathf.Abs(Vector3.Distance(box.m_boxGO.transform.position, box.m_position)) < 0.1f)
				{
					box.m_boxGO.transform.position = box.m_position;
					box.m_bAnimating = false;
					animatingBoxes.RemoveAt(i);
					i--;
				}
				
				i++;
			}
			
			// Steps the animation about every 20 ms rather than every frame.
			yield return new WaitForSeconds(0.02f);
		}

		m_bAnimating = false;

		// Check whether we have anything in the second last row
		// if there is something there, we dont have time,
		// so blink the light
		bool bAnyNearBoxes = false;
		ArrayList lastButOneRowBoxes = (ArrayList)m_boxRows[m_rows - 2];
		for(int col = 0;col < m_cols; ++col)
		{
			Box box = (Box)lastButOneRowBoxes[col];
			// The warning sound and blink start only when they are not already on.
			if(box.m_boxGO != null && !m_blink)
			{

				Camera.main.audio.Play();

				bAnyNearBoxes = true;
				m_blink = true;
				
				break;
			}
		}

		// If stop the blinking
		if(!bAnyNearBoxes && m_blink)
		{

			Camera.main.audio.Stop();

			m_blink = false;
			m_directionalLight.intensity = 0.5f;
		}


		// Check whether the game is over
		ArrayList lastRowBoxes = (ArrayList)m_boxRows[m_rows - 1];
		// A box in the top row means the stack has reached the top, which ends the game.
		for(int col = 0;col < m_cols; ++col)
		{
			Box box = (Box)lastRowBoxes[col];
			if(box.m_boxGO != null)
			{
				ShowGameOver();
				break;
			}
		}
	}


	void ShowGameOver()
	{
		m_bGameOver = true;

		// The score is stored as a string under CurrentScore, and the flush writes it before the
		// scene changes.
		PreviewLabs.PlayerPrefs.SetInt("ShowReplay",1);
		PreviewLabs.PlayerPrefs.SetString("CurrentScore",""+m_score);
		PreviewLabs.PlayerPrefs.Flush();


	
		StartCoroutine(GameOverAnimation());
	}

	/// <summary>
	/// Waits for any running animation, then throws every box to a random point on one of the four
	/// screen edges before loading the Leaderboard scene.
	/// </summary>
	IEnumerator GameOverAnimation()
	{
		// Wait till the current animation is done
		while(m_bAnimating)
		{
			yield return new WaitForSeconds(0.05f);
		}
		// Set without being cleared until the end, so taps on boxes and new drops stay blocked
		// while the boxes fly off.
		m_bAnimating = true;

		if(SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_finalBlastAudioClip,new Vector3(0.0f, 0.0f,Camera.main.transform.position.z));

		m_animatingBoxes.Clear();

		// Now, animate all the boxes in the view
		for(int row = 0;row < m_rows; ++row)
		{
			ArrayList rowBoxes = (ArrayList)m_boxRows[row];
			for(int col = 0; col < m_cols; ++col)
			{
				Box box = (Box)rowBoxes[col];
				if(box.m_boxGO != null)
				{
					int randomSide = TGUnityUtilities.RandomNumber(0,3);
					
					box.m_newEndPoint.z = box.m_boxGO.transform.position.z;
					
					// Cases 0 to 3 are the top, left, bottom and right edges. Each case fixes one
					// coordinate at that edge and picks the other at random between its corners.
					switch(randomSide)
					{
					case 0:
						box.m_newEndPoint.x = Random.Range(m_topLeftEndPoint.x,m_topRightEndPoint.x);
						box.m_newEndPoint.y = m_topLeftEndPoint.y;
						break;
					case 1:
						box.m_newEndPoint.x = m_topLeftEndPoint.x;
						box.m_newEndPoint.y = Random.Range(m_topLeftEndPoint.y,m_bottomLeftEndPoint.y);
						break;
					case 2:
						box.m_newEndPoint.x = Random.Range(m_bottomLeftEndPoint.x,m_bottomRightEndPoint.x);
						box.m_newEndPoint.y = m_bottomLeftEndPoint.y;
						break;
					case 3:
						box.m_newEndPoint.x = m_topRightEndPoint.x;
						box.m_newEndPoint.y = Random.Range(m_topRightEndPoint.y,m_bottomRightEndPoint.y);
						break;
						
					}
					
					box.m_bAnimating = true;
					box.m_animationStartTime = Time.time;
					box.m_journeyLength = Vector3.Distance(box.m_boxGO.transform.position,box.m_newEndPoint);
					
					m_animatingBoxes.Add(box);
				}
			}
		}

		while(m_animatingBoxes.Count > 0)
		{
			int i = 0;
			while(i<m_animatingBoxes.Count)
			{
				Box box = (Box)m_animatingBoxes[i];

				float distCovered = (Time.time - box.m_animationStartTime) * m_boxAnimationSpeed * 3.0f;
				float fracJourney = Mathf.Abs(distCovered / box.m_journeyLength);
				box.m_boxGO.transform.position = Vector3.Lerp(box.m_boxGO.transform.position,box.m_newEndPoint,fracJourney); 

				if(Mathf.Abs(Vector3.Distance(box.m_boxGO.transform.position, box.m_newEndPoint)) < 0.1f)
				{
					box.m_boxGO.transform.position = box.m_newEndPoint;
					box.m_bAnimating = false;
					m_animatingBoxes.RemoveAt(i);
					i--;
				}

				i++;
			}
			
			yield return new WaitForSeconds(0.02f);
		}


		m_bAnimating = false;

		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel("Leaderboard");



	}


	/// <summary>
	/// Depth-first flood fill over the four neighbours, collecting cells that hold a box of
	/// m_currentBox's type into m_similarBoxes. The tapped box is found again as the first match.
	/// </summary>
	void GetSameBoxesAround(Box box)
	{
		if(box.m_boxGO == null)
			return;



		if(box.m_type == m_currentBox.m_type)
		{
			for(int i = 0; i < m_similarBoxes.Count; ++i)
			{
				Box innerBox = (Box)m_similarBoxes[i];
				// Boxes are told apart by name, since each pooled GameObject is named "Box" plus a
				// unique index. Stopping at a box already found ends the recursion.
				if(innerBox.m_name == box.m_name)
					return;
			}


			m_similarBoxes.Add(box);

			if(box.m_col > 0)
			{
				ArrayList rowBoxes = (ArrayList)m_boxRows[box.m_row];
				Box lefBox = (Box)rowBoxes[box.m_col-1];
				GetSameBoxesAround(lefBox);
			}
			if(box.m_col < m_cols - 1)
			{
				ArrayList rowBoxes = (ArrayList)m_boxRows[box.m_row];
				Box rightBox = (Box)rowBoxes[box.m_col+1];
				GetSameBoxesAround(rightBox);
			}

			if(box.m_row > 0)
			{
				ArrayList rowBoxes = (ArrayList)m_boxRows[box.m_row-1];
				Box topBox = (Box)rowBoxes[box.m_col];
				GetSameBoxesAround(topBox);
			}
			if(box.m_row < m_rows - 1)
			{
				ArrayList rowBoxes = (ArrayList)m_boxRows[box.m_row+1];
				Box bottomBox = (Box)rowBoxes[box.m_col];
				GetSameBoxesAround(bottomBox);
			}
		}
		else
		{
			return;
		}

	}
	
	/// <summary>
	/// Runs the whole elimination for the boxes in m_similarBoxes. It scores them, flies them off,
	/// returns them to the pool, lets boxes above fall, then shifts columns left over empty ones.
	/// </summary>
	IEnumerator EliminateBoxes()
	{
		m_bAnimating = true;

		while(m_eliminatingAnimatingBoxes.Count > 0)
		{
			yield return new WaitForSeconds(0.05f);
		}


		//	Play a sound
		if(SoundManager.IsSoundEnabled())
		{
			// The integer overload excludes the upper bound, so this gives 1 to 3, one case for
			// each sound.
			int rndmSound = UnityEngine.Random.Range(1,4);
			switch(rndmSound)
			{
				case 1:
					AudioSource.PlayClipAtPoint(m_rightMoveAudioClip,new Vector3(0.0f, 0.0f,Camera.main.transform.position.z));
					break;
				case 2:
					AudioSource.PlayClipAtPoint(m_rightMoveAudioClip1,new Vector3(0.0f, 0.0f,Camera.main.transform.position.z));
					break;
				case 3:
					AudioSource.PlayClipAtPoint(m_rightMoveAudioClip2,new Vector3(0.0f, 0.0f,Camera.main.transform.position.z));
					break;
			}
		}

		m_eliminatingAnimatingBoxes.Clear();


		// The score grows with the square of the group size: 3 boxes add 9 points and 5 boxes add
		// 25.
		m_score += m_similarBoxes.Count * m_similarBoxes.Count;
		m_scoreTextMesh.text = ""+m_score;


		for(int i = 0; i < m_similarBoxes.Count; ++i)
		{
			Box box = (Box)m_similarBoxes[i];

			int randomSide = TGUnityUtilities.RandomNumber(0,3);
			
			box.m_newEndPoint.z = box.m_boxGO.transform.position.z;
			
			switch(randomSide)
			{
			case 0:
				box.m_newEndPoint.x = UnityEngine.Random.Range(m_topLeftEndPoint.x,m_topRightEndPoint.x);
				box.m_newEndPoint.y = m_topLeftEndPoint.y;
				break;
			case 1:
				box.m_newEndPoint.x = m_topLeftEndPoint.x;
				box.m_newEndPoint.y = UnityEngine.Random.Range(m_topLeftEndPoint.y,m_bottomLeftEndPoint.y);
				break;
			case 2:
				box.m_newEndPoint.x = UnityEngine.Random.Range(m_bottomLeftEndPoint.x,m_bottomRightEndPoint.x);
				box.m_newEndPoint.y = m_bottomLeftEndPoint.y;
				break;
			case 3:
				box.m_newEndPoint.x = m_topRightEndPoint.x;
				box.m_newEndPoint.y = UnityEngine.Random.Range(m_topRightEndPoint.y,m_bottomRightEndPoint.y);
				break;
				
			}
			
			box.m_bAnimating = true;
			box.m_animationStartTime = Time.time;
			box.m_journeyLength = Vector3.Distance(box.m_boxGO.transform.position,box.m_newEndPoint);
			
			m_eliminatingAnimatingBoxes.Add(box);
		}


		while(m_eliminatingAnimatingBoxes.Count > 0)
		{
			int i = 0;
			while(i<m_eliminatingAnimatingBoxes.Count)
			{
				Box box = (Box)m_eliminatingAnimatingBoxes[i];
			
				float distCovered = (Time.time - box.m_animationStartTime) * m_boxAnimationSpeed * 3.0f;
				float fracJourney = Mathf.Abs(distCovered / box.m_journeyLength);
				box.m_boxGO.transform.position = Vector3.Lerp(box.m_boxGO.transform.position,box.m_newEndPoint,fracJourney); 
			
				if(Mathf.Abs(Vector3.Distance(box.m_boxGO.transform.position, box.m_newEndPoint)) < 0.1f)
				{
					box.m_boxGO.transform.position = box.m_newEndPoint;
					box.m_bAnimating = false;
					m_eliminatingAnimatingBoxes.RemoveAt(i);
					i--;
				}
			
				i++;
			}
			
			yield return new WaitForSeconds(0.02f);
		}
	
		// Remove the boxes of the same type in the view
		for(int i = 0; i < m_similarBoxes.Count; ++i)
		{
			Box sameBox = (Box)m_similarBoxes[i];
			sameBox.m_boxGO.SetActive(false);
			sameBox.m_bActive = false;
			// Boxes go back to the end of the pool inactive; their cells become empty by clearing
			// m_boxGO.
			m_boxesNotInGame.Add(sameBox.m_boxGO);
			sameBox.m_boxGO = null;
		}

		m_eliminatingAnimatingBoxes.Clear();

		//	Now, bring all the boxes down
		for(int col = 0; col < m_cols; ++col)
		{
			m_tempEmptyBoxes.Clear();
			for(int row = 0; row < m_rows; ++row)
			{
				ArrayList rowBoxes = (ArrayList)m_boxRows[row];

				Box box = (Box)rowBoxes[col];
				if(box.m_boxGO != null)
				{
					if(m_tempEmptyBoxes.Count > 0)
					{
						Box emptyBox = (Box)m_tempEmptyBoxes[0];
						m_tempEmptyBoxes.RemoveAt(0);
						emptyBox.m_boxGO = box.m_boxGO;
						// Type and name move with the GameObject, so later matching and the name
						// lookup on tap still find the box in its new cell.
						emptyBox.m_type = box.m_type;
						emptyBox.m_name = box.m_name;
						box.m_boxGO = null;
						m_tempEmptyBoxes.Add(box);
						
						emptyBox.m_animationStartTime = Time.time;
						emptyBox.m_journeyLength = Vector3.Distance(emptyBox.m_boxGO.transform.position,emptyBox.m_position);
						m_eliminatingAnimatingBoxes.Add(emptyBox);
					}
				}
				else
				{
					m_tempEmptyBoxes.Add(box);
				}
			}
		}

		while(m_eliminatingAnimatingBoxes.Count > 0)
		{
			int i = 0;
			while(i<m_eliminatingAnimatingBoxes.Count)
			{
				Box box = (Box)m_eliminatingAnimatingBoxes[i];
				
				float distCovered = (Time.time - box.m_animationStartTime) * m_boxAnimationSpeed * 3.0f;
				float fracJourney = Mathf.Abs(distCovered / box.m_journeyLength);
				box.m_boxGO.transform.position = Vector3.Lerp(box.m_boxGO.transform.position,box.m_position,fracJourney); 
				
				if(Mathf.Abs(Vector3.Distance(box.m_boxGO.transform.position, box.m_position)) < 0.1f)
				{
					box.m_boxGO.transform.position = box.m_position;
					box.m_bAnimating = false;
					m_eliminatingAnimatingBoxes.RemoveAt(i);
					i--;
				}
				
				i++;
			}
			
			yield return new WaitForSeconds(0.02f);
		}

		//	Now. Check whether any row is empty in the First row
		m_tempEmptyBoxes.Clear();
		ArrayList firstRowBoxes = (ArrayList)m_boxRows[0];
		for(int col = 0; col < m_cols; ++col)
		{
			Box box = (Box)firstRowBoxes[col];

			if(box.m_boxGO == null)
			{
				m_tempEmptyBoxes.Add(box);
			}
			else
			{
				if(m_tempEmptyBoxes.Count > 0)
				{
					Box emptyBox = (Box)m_tempEmptyBoxes[0];

					int emptyCol = emptyBox.m_col;
					int boxCol = box.m_col;


					//	Move all the boxes to the empty column
					for(int row = 0; row < m_rows; ++row)
					{
						ArrayList rowBoxes = (ArrayList)m_boxRows[row];


						Box box1 = (Box)rowBoxes[boxCol];
						Box box2 = (Box)rowBoxes[emptyCol];

						// Every row is moved, including empty ones, so the source column ends up
						// fully empty and can take the next column over.
						box2.m_boxGO = box1.m_boxGO;
						box1.m_boxGO = null;
						
						if(box2.m_boxGO != null)
						{
							box2.m_type = box1.m_type;
							box2.m_name = box1.m_name;
							box2.m_animationStartTime = Time.time;
							box2.m_journeyLength = Vector3.Distance(box2.m_boxGO.transform.position,box2.m_position);
							m_eliminatingAnimatingBoxes.Add(box2);
						}
					}

					// The column just vacated becomes the next target. With column 1 empty, column
					// 2 moves into 1, then column 3 moves into 2.
					m_tempEmptyBoxes.RemoveAt(0);
					m_tempEmptyBoxes.Add(box);
				}
			}
		}



		// The sliding sound plays only when some column actually moves.
		if(m_eliminatingAnimatingBoxes.Count > 0 && SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_bringCloseAudioClip,new Vector3(0.0f, 0.0f,Camera.main.transform.position.z));

		while(m_eliminatingAnimatingBoxes.Count > 0)
		{
			int i = 0;
			while(i<m_eliminatingAnimatingBoxes.Count)
			{
				Box box = (Box)m_eliminatingAnimatingBoxes[i];
				
				float distCovered = (Time.time - box.m_animationStartTime) * m_boxAnimationSpeed * 8.0f;
				float fracJourney = Mathf.Abs(distCovered / box.m_journeyLength);
				box.m_boxGO.transform.position = Vector3.Lerp(box.m_boxGO.transform.position,box.m_position,fracJourney); 
				
				if(Mathf.Abs(Vector3.Distance(box.m_boxGO.transform.position, box.m_position)) < 0.1f)
				{
					box.m_boxGO.transform.position = box.m_position;
					box.m_bAnimating = false;
					m_eliminatingAnimatingBoxes.RemoveAt(i);
					i--;
				}
				
				i++;
			}
			
			yield return new WaitForSeconds(0.02f);
		}
		
		m_bAnimating = false;
	}

	/// <summary>
	/// Adds every occupied cell in the tapped special box's column, itself included, to
	/// m_similarBoxes, whatever their types. The caller eliminates them without the group-size
	/// check.
	/// </summary>
	void ApplySpecialPower()
	{
		for(int row = 0; row < m_rows; ++row)
		{
			ArrayList rowBoxes = (ArrayList)m_boxRows[row];
			Box box = (Box)rowBoxes[m_currentBox.m_col];
			
			if(box.m_boxGO != null)
			{
				m_similarBoxes.Add(box);
			}
		}

		// The lightning is moved to the tapped column's x, keeping its own y and z, and is hidden
		// again 0.4 s later by StopLighting.
		m_lightningEmitter.transform.position = new Vector3(m_currentBox.m_boxGO.transform.position.x,m_lightningEmitter.transform.position.y,m_lightningEmitter.transform.position.z);
		m_lightningEmitter.SetActive(true);
		Invoke("StopLighting",0.4f);

		if(SoundManager.IsSoundEnabled())
			AudioSource.PlayClipAtPoint(m_electricAudioClip,new Vector3(0.0f, 0.0f,Camera.main.transform.position.z));

	}

	void StopLighting()
	{
		m_lightningEmitter.SetActive(false);
	}

	/// <summary>
	/// On phones only the first touch is read. On other platforms the left mouse button stands in
	/// for it, and there is no cancel case.
	/// </summary>
	void HandleTouchActions() {
		// Touch for iPhone, Android and Windows Phone devices
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player)
		{
			if (Input.touchCount > 0) {	
				if(Input.GetTouch(0).phase == TouchPhase.Began) {
					TouchDownAt(Input.GetTouch(0).position);
				}
			}
			if(Input.touchCount>0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					TouchUpAt(Input.GetTouch(0).position);
				}
			}
			if(Input.touchCount>0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					TouchCanceled(Input.GetTouch(0).position);
				}
			}
		}
		// For all other devices
		else
		{
			if(Input.GetMouseButtonDown(0)) {
				TouchDownAt(Input.mousePosition);
			}
			if(Input.GetMouseButtonUp(0)) {
				TouchUpAt(Input.mousePosition);
			}
		}
		
	}
	
	void TouchDownAt(Vector3 position) {
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit rayHit;
		if(Physics.Raycast (ray, out rayHit, 1000.0f))
		{
			// Button presses give feedback even during animations; the box branch below returns
			// while m_bAnimating is set.
			if(rayHit.transform.tag == "Button")
			{
					ButtonState theButton = rayHit.transform.GetComponent<ButtonState>();
					theButton.TouchDown ();
					
					if(SoundManager.IsSoundEnabled())
						AudioSource.PlayClipAtPoint(m_buttonAudioClip,new Vector3(0.0f, 0.0f,Camera.main.transform.position.z));
			}
			else if(rayHit.transform.tag == "Box")
			{
				if(m_bAnimating)
					return;

				bool bFound = false;

				// Finds the grid cell whose GameObject name matches the hit object. The outer loop
				// ends through bFound, and the inner loop through the break after a match.
				for(int row = 0;row < m_rows && !bFound; ++row)
				{
					ArrayList rowBoxes = (ArrayList)m_boxRows[row];
					for(int col = 0; col < m_cols;++col)
					{
						Box box = (Box)rowBoxes[col];
						if( box.m_boxGO != null && box.m_boxGO.name == rayHit.transform.name)
						{
							m_currentBox = box;

							m_similarBoxes.Clear();

							if(m_currentBox.m_type == BoxType.kBoxType6)
							{
								ApplySpecialPower();
								StartCoroutine(EliminateBoxes());
							}
							else
							{
								GetSameBoxesAround(box);
								
								// A group needs at least two boxes including the tapped one; a
								// single box plays the wrong-move sound instead.
								if(m_similarBoxes.Count >= 2)
								{
									StartCoroutine(EliminateBoxes());
								}
								else
								{
									if(SoundManager.IsSoundEnabled())
										AudioSource.PlayClipAtPoint(m_wrongMoveAudioClip,new Vector3(0.0f, 0.0f,Camera.main.transform.position.z));

								}
							}
							break;
						}

					}
				}
			}
		}
	}
	
	void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit rayHit;
		if(Physics.Raycast (ray, out rayHit, 1000.0f))
		{
			if(rayHit.transform.tag == "Button")
			{
				ButtonState theButton = rayHit.transform.GetComponent<ButtonState>();
				// A button acts only if TouchDown pressed it before, so a release that started
				// elsewhere does nothing.
				if(theButton.m_bPressed)
				{
					if(rayHit.transform.name == "PauseButton")
					{
						m_bPause = true;
						Instantiate(m_pauseScreenPrefab,m_pauseScreenPrefab.transform.position,m_pauseScreenPrefab.transform.rotation);

					}

				}
			}
		}
		
		// Check all the button states
		GameObject[] gos = GameObject.FindGameObjectsWithTag("Button"); 
		for (int i = 0; i < gos.Length; i++) 
		{
			ButtonState buttonState = gos[i].GetComponent<ButtonState>();
			if(buttonState!=null)
			{
				buttonState.TouchUp ();
			}
		}
	}
	
	/// <summary>
	/// Resets every button like TouchUpAt does, but never triggers a button's action.
	/// </summary>
	void TouchCanceled(Vector3 position) {
		// Check all the button states
		GameObject[] gos = GameObject.FindGameObjectsWithTag("Button"); 
		for (int i = 0; i < gos.Length; i++) 
		{
			ButtonState buttonState = gos[i].GetComponent<ButtonState>();
			if(buttonState!=null)
			{
				buttonState.TouchUp ();
			}
		}

	}

	//	Level info implementation
	public string GetAsString()
	{
		return "";
	}
	
	/// <summary>
	/// Clears the pause so that Update runs again.
	/// </summary>
	public void ContinueFromPausedState()
	{
		m_bPause = false;
	}

	/// <summary>
	/// Starts or stops this object's own AudioSource to match the current sound setting.
	/// </summary>
	public void WorkOnBackgroundSounds()
	{
		if(SoundManager.IsSoundEnabled())
		{
			audio.Play();
		}
		else
		{
			audio.Stop();
		}
	}

	/// <summary>
	/// Calls Utilities.EndSessionLog when the application quits.
	/// </summary>
	public void OnApplicationQuit() {
		Utilities.EndSessionLog();
	}
}
