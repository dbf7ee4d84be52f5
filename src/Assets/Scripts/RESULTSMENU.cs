/*
 * Drives the results screen. AnimateIn builds a result for the current game, lays out one text row
 * and one score row per result step, and enables per-frame work. Update then counts each step's
 * score up in turn and sums the shown counters into a rating drawn as stars with particle effects.
 * When all steps are done it checks profile locks, queues a performer animation and accepts taps.
 * A tap or Escape sets the next menu state, which callers poll through GetNextState. AnimateOut
 * disables the screen, and Update then deactivates the object one second later.
 */
using UnityEngine;

public class RESULTSMENU : MonoBehaviour
{
	/// <summary>
	/// Indexed by the game type cast to int. Start overwrites each entry's game type with its
	/// index, so the array order must follow the enum.
	/// </summary>
	public RESULTGAMEINFO[] m_GameResultInfo;
	public float m_FlashSpeed = 0.5f;
	public GameObject m_ResultPrefab;
	/// <summary>
	/// Seconds each step takes to count from zero to its total, whatever the total's size.
	/// </summary>
	public float m_TimePerResult = 2f;
	public GameObject m_BronzePFX;
	public GameObject m_SilverPFX;
	public GameObject m_GoldPFX;
	public AnimationClip m_OneStarAnim;
	public AnimationClip m_TwoStarAnim;
	public AnimationClip m_ThreeStarAnim;
	
	public Vector3 m_TextScoreOffset;
	
	private ANIMATIONWRAPPER AnimWrapper;

	private GameObject m_MenuBack;
	private GameObject m_ContinueText;
	private GameObject m_TextMeshRoot;
	private GameObject m_RsltTop;
	private GameObject m_RsltBtm;
	private TextMesh m_Title;
	private TextMesh m_TotalValue;
	private Transform m_Stars;
	private Transform[] m_AllStars;

	/// <summary>
	/// Stays RESULTS until LeaveState picks the follow-on state; AnimateIn resets it.
	/// </summary>
	private FRONTENDCONTROLLER.MenuState m_NextState = FRONTENDCONTROLLER.MenuState.RESULTS;
	private FRONTENDCONTROLLER.MenuState SinglePlayerStateFollowingMe = FRONTENDCONTROLLER.MenuState.LEVELSELECT;
	private FRONTENDCONTROLLER.MenuState MultiplayerStateFollowingMe = FRONTENDCONTROLLER.MenuState.MULTIPLAYER_RESULTS;

	private RESULTSSTEP[] m_ResultSteps;
	private GameObject[] m_ResultsTexts;
	private GameObject[] m_ResultsScores;

	private GAMETYPE m_Game;
	private GAMERESULT 	m_GameResult;

	private bool		m_bWasLocalBest;
	private bool		m_bWasGlobalBest;

	private bool		m_bFlashTitle;

	private bool 	m_bTouchEnable;
	private bool	m_bCheckedLocks;
	
	private bool 	m_bEnable;
	private float	m_fFlashTimer;
	private bool 	m_bFlashOn;
	
	
	/// <summary>
	/// Index of the step now counting. Rows up to this index are visible, and a value equal to the
	/// row count means counting has finished.
	/// </summary>
	private int m_iResultState;
	private float m_fScoreCounter;
	
	private bool bRendering = true;

	/// <summary>
	/// When nonzero, replaces the summed total before display and rating.
	/// </summary>
	private uint CheatScore = 0;
	
	/// <summary>
	/// Seconds since the screen was disabled; once it reaches 1, Update deactivates the object.
	/// </summary>
	private float tDisabled = 0.0f;
	
	/// <summary>
	/// One flag per star slot, so each star's effect and animation play once per AnimateIn.
	/// </summary>
	private bool[] m_PFXDone = new bool[3] {false,false,false};
	
	/// <summary>
	/// Set once a performer result animation is queued, either by SetupRatingView for two or three
	/// stars or by Update after counting. It stops the animation being queued twice.
	/// </summary>
	private bool m_PerformerAnimSet = false;

	void Start()
	{
		for (int i = 0; i < m_GameResultInfo.Length; ++i)
		{
			m_GameResultInfo[i].m_GameType = (GAMETYPE) i;
		}

		AnimWrapper = GetComponent<ANIMATIONWRAPPER>();
		
		m_MenuBack = transform.FindChild("ImpactRoot/menubk_result").gameObject;
		m_ContinueText = transform.FindChild("ImpactRoot/Trigger").gameObject;
		m_TextMeshRoot = transform.FindChild("ImpactRoot/TextMeshRoot").gameObject;
		m_Stars = transform.FindChild("ImpactRoot/Stars");
		
		m_RsltTop = m_TextMeshRoot.transform.FindChild("Results_Top").gameObject;	
		m_RsltBtm = m_TextMeshRoot.transform.FindChild("Results_Btm").gameObject;

		m_AllStars = new Transform[m_Stars.GetChildCount()];

		for (int i = 0; i < m_AllStars.Length; i++)
		{
			m_AllStars[i] = m_Stars.GetChild(i);
		}	

		m_Title = m_TextMeshRoot.transform.FindChild("Title_Pos/TitleText").GetComponent<TextMesh>();
		
		m_TotalValue = m_TextMeshRoot.transform.FindChild("Total_Pos/TotalValue").GetComponent<TextMesh>();
		
		m_NextState = FRONTENDCONTROLLER.MenuState.RESULTS;

		// Starts the intro transition and pauses it at once, and leaves the screen disabled so
		// Update only runs its deactivation countdown.
		AnimWrapper.PlayNow("MenuItem_Transition_in",WrapMode.Once);
		AnimWrapper.Pause();
		m_bEnable = false;
	}

	void Update()
	{
		
		if (false == m_bEnable)
		{
			// bRendering makes the deactivation happen once, not every frame after the first
			// second.
			if (tDisabled < 1.0f)
			{
				tDisabled += Time.deltaTime;
			}
			else if ( bRendering )
			{
				bRendering = false;
				gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			// Rows and the total are rebuilt every frame from the counters shown so far, so the
			// star rating rises while the scores count up.
			uint TotalScore = 0;
			
			for (int i = 0; i < m_ResultsTexts.Length; i++)
			{
				m_ResultsTexts[i].renderer.enabled = ( i <= m_iResultState );
				m_ResultsScores[i].renderer.enabled = ( i <= m_iResultState );
				
				m_ResultsTexts[i].GetComponent<TextMesh>().text = m_ResultSteps[i].ResultsText;
				m_ResultsScores[i].GetComponent<TextMesh>().text = m_ResultSteps[i].ScoreCounter.ToString();
				
				TotalScore += m_ResultSteps[i].ScoreCounter;
			}

			if(0 != CheatScore)
			{
				TotalScore = CheatScore;
			}
			
			m_TotalValue.text = TotalScore.ToString();
			SetupRatingView(PERSISTANTCONTROL.GetRatingFromScore_CurrSet(TotalScore));
			
			if ( m_iResultState < m_ResultsTexts.Length )
			{
				// Count up to value
				if ( !m_ResultSteps[m_iResultState].AtMax )
				{
					// Gains total/m_TimePerResult per second. A step of 1000 at 2 seconds gains
					// 500 per second, about 8.3 per frame at 60 fps. Adding 0.5 rounds to the
					// nearest value.
					m_fScoreCounter += Time.deltaTime * ( m_ResultSteps[m_iResultState].TotalScore / m_TimePerResult );
					m_ResultSteps[m_iResultState].ScoreCounter = (uint)(m_fScoreCounter + 0.5f);
					
					// Clamping lands the last frame exactly on the total. A step whose total is 0
					// finishes on its first frame.
					if ( m_ResultSteps[m_iResultState].ScoreCounter >= m_ResultSteps[m_iResultState].TotalScore )
					{
						m_ResultSteps[m_iResultState].ScoreCounter = m_ResultSteps[m_iResultState].TotalScore;
						m_ResultSteps[m_iResultState].AtMax = true;
					}
				}
				else
				{
					// Moving to the next step uses a frame of its own. After the last step, the
					// title is chosen from the best-score checks.
					m_iResultState++;
					m_fScoreCounter = 0.0f;
					
					if ( m_iResultState == m_ResultsTexts.Length )
					{
						SetupTitleText();
					}
				}
			}
			if ( m_fFlashTimer >= m_FlashSpeed )
			{
				m_fFlashTimer -= m_FlashSpeed;
				m_bFlashOn = !m_bFlashOn;
			}
			
			if (m_iResultState >= m_ResultsTexts.Length)
			{
				// Lock checking runs once, when counting ends, and taps are accepted only from
				// then on.
				if (! m_bCheckedLocks)
				{
					m_bCheckedLocks = true;
					PERSISTANTCONTROL.CheckCurrentProfileLocks();
					m_bTouchEnable = true;
				}
				
				if ( m_fFlashTimer >= m_FlashSpeed )
				{
					m_fFlashTimer -= m_FlashSpeed;
					m_bFlashOn = !m_bFlashOn;
				}
				
				m_fFlashTimer += Time.deltaTime;

				if ( !m_PerformerAnimSet )
				{			
					// A rating of one star or none queues the result animation with false, and two
					// or three stars queue it with true.
					switch (m_GameResult.Rating)
					{
						case RATING.RATING_NOSTARS:
						case RATING.RATING_1BRONZE:
						case RATING.RATING_1SILVER:
						case RATING.RATING_1GOLD:
							PERFORMERSELECTION.QueuePerformerResultAnimation(false,0.25f);
							break;
						case RATING.RATING_2BRONZE:
						case RATING.RATING_3BRONZE:
						case RATING.RATING_2SILVER:
						case RATING.RATING_3SILVER:
						case RATING.RATING_2GOLD:						
						case RATING.RATING_3GOLD:
							PERFORMERSELECTION.QueuePerformerResultAnimation(true,0.25f);
							break;
					}
					
					m_PerformerAnimSet = true;
				}
			}
			else
			{
				// While counting, taps are refused and the flash timer is preset to a full period.
				// This makes the continue prompt switch on the very frame counting ends.
				m_bTouchEnable = false;
				m_fFlashTimer = m_FlashSpeed;
				m_bFlashOn = false;
			}
			
			m_ContinueText.renderer.enabled = m_bFlashOn;
			// The title stays visible unless flagged to flash, in which case it follows the
			// continue prompt.
			m_Title.renderer.enabled = ( m_bFlashOn || !m_bFlashTitle );
			
			// Escape leaves at any point, even mid-count, unlike a tap.
			if ( Input.GetKeyDown(KeyCode.Escape) )
			{
				LeaveState();
			}
		}
	}
	
	public void OnTap( Vector2 pos )
	{
		if ( !m_bTouchEnable )
		{
			return;
		}
		
		// In multiplayer, the screen leaves only when LoadNextMultiplayerGame returns false. Taps
		// are disabled afterwards either way, and come back only after the next AnimateIn finishes
		// counting.
		if ( PERSISTANTCONTROL.IsSinglePlayer() || !PERSISTANTCONTROL.LoadNextMultiplayerGame() )
		{
			LeaveState();
		}
		
		m_bTouchEnable = false;
	}
	
	/// <summary>
	/// Only records the follow-on state and plays a select sound; hiding the screen is left to
	/// AnimateOut.
	/// </summary>
	private void LeaveState()
	{
		m_NextState = PERSISTANTCONTROL.IsSinglePlayer()
			? SinglePlayerStateFollowingMe
			: MultiplayerStateFollowingMe;
		
		AUDIOPLAYER.PlayOneShotSound (AUDIOPLAYER.SOUNDTYPE.FE_SELECT);
	}

	public void AnimateIn()
	{
		m_bEnable = true;
		m_bCheckedLocks = false;

		tDisabled = 0.0f;

		if ( !bRendering )
		{
			bRendering = true;
			gameObject.SetActiveRecursively(true);
		}
		
		m_NextState = FRONTENDCONTROLLER.MenuState.RESULTS;
		
		m_Game = PERSISTANTCONTROL.GetGame();
		// Sets the texture on the shared material, so every renderer using that material changes
		// with it.
		m_MenuBack.renderer.sharedMaterial.mainTexture = m_GameResultInfo[(int)m_Game].m_ResultTexture;
		m_GameResult = LADATABASE.AllocGameResult(m_Game);
		m_GameResult.Level = PERSISTANTCONTROL.GetGameLevel ();
		m_GameResult.Difficulty = PERSISTANTCONTROL.GetGameDifficulty();
		
		// Fills the freshly allocated result with the last score; its steps then decide how many
		// rows are built.
		PERSISTANTCONTROL.GetLastGameScore(m_GameResult);

		m_GameResult.GetResultSteps(out m_ResultSteps);

		m_bFlashTitle = false;
		m_Title.text = "CONGRATULATIONS";
		m_iResultState = 0;
		m_fScoreCounter = 0.0f;
		
		int count = m_ResultSteps.Length;
		Vector3 rootpos = m_RsltTop.transform.localPosition;
		// Splits the top-to-bottom gap into count+1 parts. With 3 steps, rows sit 1/4, 2/4 and 3/4
		// of the way down, and both markers stay empty.
		Vector3 stepsize = ( m_RsltTop.transform.localPosition - m_RsltBtm.transform.localPosition ) / ( count + 1 );


		// Rows from an earlier showing are destroyed first, so the row count always matches the
		// current steps.
		if ( m_ResultsTexts != null )
		{
			for (int i = 0; i < m_ResultsTexts.Length; i++)
			{
				GameObject.Destroy(m_ResultsTexts[i]);
			}
			
			m_ResultsTexts = null;
		}

		m_ResultsTexts = new GameObject[count];


		if ( m_ResultsScores != null )
		{
			for (int i = 0; i < m_ResultsScores.Length; i++)
			{
				GameObject.Destroy(m_ResultsScores[i]);
			}
			
			m_ResultsScores = null;
		}
		
		m_ResultsScores = new GameObject[count];
		
		for (int i = 0; i < count; i++)
		{
			m_ResultsTexts[i] = Instantiate(m_ResultPrefab) as GameObject;
			
			m_ResultsTexts[i].transform.parent = m_TextMeshRoot.transform;
			// Each text row shares its score row's position, shifted by m_TextScoreOffset.
			m_ResultsTexts[i].transform.localPosition = rootpos - stepsize * ( i + 1 ) + m_TextScoreOffset;
			m_ResultsTexts[i].transform.localRotation = Quaternion.identity;
			m_ResultsTexts[i].transform.localScale = Vector3.one;
			
			m_ResultsTexts[i].GetComponent<TextMesh>().text = m_ResultSteps[i].ResultsText;
			
			m_ResultsScores[i] = Instantiate(m_ResultPrefab) as GameObject;
			
			m_ResultsScores[i].transform.parent = m_TextMeshRoot.transform;
			m_ResultsScores[i].transform.localPosition = rootpos - stepsize * ( i + 1 );
			m_ResultsScores[i].transform.localRotation = Quaternion.identity;
			m_ResultsScores[i].transform.localScale = Vector3.one;
			
			m_ResultsScores[i].GetComponent<TextMesh>().text = "0";
		}
		
		AnimWrapper.PlayNow("MenuItem_Transition_in",WrapMode.Once);		
	
		m_PerformerAnimSet = false;

		// Clearing lets the star effects play again for this showing.
		System.Array.Clear(m_PFXDone, 0, m_PFXDone.Length);
		PERFORMERSELECTION.SelectPerformer(m_Game);
	}
	
	public void AnimateOut()
	{
		// Locks are still checked if the player leaves before counting ends.
		if ( !m_bCheckedLocks )
		{
			m_bCheckedLocks = true;
			PERSISTANTCONTROL.CheckCurrentProfileLocks();
		}

		// Disabling starts Update's one-second countdown to deactivation.
		m_bEnable = false;
		AnimWrapper.PlayNow("MenuItem_Transition_out",WrapMode.Once);

		PERFORMERSELECTION.QueuePerformerIdle(true);

	}
	
	public FRONTENDCONTROLLER.MenuState GetNextState()
	{
		return m_NextState;
	}
	
	/// <summary>
	/// Runs every enabled frame. All stars are hidden, then the three slots are shown again, filled
	/// up to the star count and faded beyond it. Only the effects and animation, guarded by
	/// m_PFXDone, happen once.
	/// </summary>
	private void SetupRatingView( RATING r )
	{
		// Do effects	
		GameObject pfx = null;
		string    starString = string.Empty;
		
		// Turn all stars off
		foreach ( Transform star in m_AllStars )
		{
			star.renderer.enabled = false;
		}
	
		// Build string
		string faded_start = "Star_V";
		string filled_star = "Star_";
		
		// Add the tier of effect
		switch (r)
		{
		case RATING.RATING_1BRONZE:
		case RATING.RATING_2BRONZE:
		case RATING.RATING_3BRONZE:
			filled_star += "B";
			pfx = m_BronzePFX;
			break;
		case RATING.RATING_1SILVER:
		case RATING.RATING_2SILVER:
		case RATING.RATING_3SILVER:
			filled_star += "S";
			
			pfx = m_SilverPFX;
			break;
		case RATING.RATING_1GOLD:
		case RATING.RATING_2GOLD:
		case RATING.RATING_3GOLD:
			filled_star += "G";
			
			pfx = m_GoldPFX;
			break;
		}
		
		int iStars = 0;
		
		// Add the number of filled stars
		switch (r)
		{
		case RATING.RATING_NOSTARS:
			iStars = 0;
			break;
		case RATING.RATING_1BRONZE:
		case RATING.RATING_1SILVER:
		case RATING.RATING_1GOLD:
			iStars = 1;
			starString = m_OneStarAnim.name;
			break;
		case RATING.RATING_2BRONZE:
		case RATING.RATING_2SILVER:
		case RATING.RATING_2GOLD:
			iStars = 2;
			starString = m_TwoStarAnim.name;
	
			if(! m_PerformerAnimSet)
			{
				PERFORMERSELECTION.QueuePerformerResultAnimation(true,0.25f);
				m_PerformerAnimSet = true;
			}
				
			break;
		case RATING.RATING_3BRONZE:
		case RATING.RATING_3SILVER:
		case RATING.RATING_3GOLD:

			iStars = 3;
			starString = m_ThreeStarAnim.name;
			
			if(! m_PerformerAnimSet)
			{
				PERFORMERSELECTION.QueuePerformerResultAnimation(true,0.25f);
				m_PerformerAnimSet = true;
			}
			
			break;
		}
		
		// RATING_2SILVER shows Star_S1, Star_S2 and Star_V3.
		for ( int iStar = 1; iStar <= 3; iStar++ )
		{
			if ( iStar <= iStars )
			{
				Transform t = m_Stars.FindChild(filled_star+iStar);
				t.renderer.enabled = true;
				
				// Each star reached while the rating climbs spawns its effect once and restarts
				// the ImpactRoot animation with the clip for the current star count.
				if( ! m_PFXDone[iStar-1])
				{
					m_PFXDone[iStar-1] = true;
						
					// play the star animation
					
					Vector3 pos = GameObject.Find ("Main Camera").transform.position;
					pos.y -= 0.5f;
					
					Instantiate (pfx, t.position,	Quaternion.LookRotation(new Vector3(0.5f,-3.00f,1.0f), Vector3.up));
					transform.FindChild("ImpactRoot").animation.Stop();
					transform.FindChild("ImpactRoot").animation.CrossFade(starString, 0, PlayMode.StopAll);
				}
			}
			else
			{
				m_Stars.FindChild(faded_start+iStar).renderer.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// A global best outranks a personal best; either one makes the title flash with the continue
	/// prompt.
	/// </summary>
	private void SetupTitleText()
	{
		m_bWasLocalBest = PERSISTANTCONTROL.WasLastLocalBest( m_Game );
		m_bWasGlobalBest = PERSISTANTCONTROL.WasLastGlobalBest( m_Game );

		if( m_bWasGlobalBest )
		{
			m_bFlashTitle = true;
			m_Title.text = "!! BEST SCORE EVER !!";
		}
		else if( m_bWasLocalBest )
		{
			m_bFlashTitle = true;
			m_Title.text = "! NEW PERSONAL BEST !";
		}
		else
		{
			m_bFlashTitle = false;
			m_Title.text = "CONGRATULATIONS";
		}
	}
}
