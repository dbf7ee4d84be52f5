/*
 * Runs one tiger as a state machine: it walks in and sits, climbs the podium once hunger is 0.5 or
 * less, grows hunger while on the podium, and climbs back down when hunger reaches 1. GiveTreat
 * moves it to CATCH_MEAT, which resets hunger. PerformTrick, accepted only while IsWaitingForTrick
 * is true, moves it to PERFORM_TRICK, which reports the score to the manager or tutorial manager
 * and spawns a score popup. Most state changes wait for the animation controller to fall back to
 * its DefaultSequence. Animation callbacks make the meat prop follow the tiger. A HUD bar shows a
 * damped hunger value that FixedUpdate smooths.
 */
using UnityEngine;

public class TIGER : MonoBehaviour 
{
	/// <summary>
	/// TRICK_FIRST and TRICK_JUMPHOP share 10, so the ten tricks take 10 to 19 and TRICK_LAST
	/// equals TRICK_TIGERZEN. TRICK_FAIL is 9, the same value as PODIUM_GROWL, so a failed trick
	/// plays the growl sequence.
	/// </summary>
	public enum TIGERSEQUENCES	{ START_WALK_IN,
								SIT_IDLE,
								CATCHMEAT, 
								GETONPODIUM, 
								GETOFFPODIUM, 
								PODIUMIDLE_IDLE, 
								PODIUMIDLE_LICK, 
								PODIUMIDLE_LOOK, 
								PODIUMIDLE_BORED, 
								PODIUM_GROWL, 
								TRICK_FIRST = 10, 
								TRICK_JUMPHOP = 10,
								TRICK_BACKFLIP,
								TRICK_FACEPAWS,
								TRICK_WAVE,
								TRICK_HANDSTAND,
								TRICK_CLAP,
								TRICK_PLAYDEAD,
								TRICK_BEG,
								TRICK_GECKO,
								TRICK_TIGERZEN,
								TRICK_LAST = 19 ,
								TRICK_FAIL = 9	};
	/// <summary>
	/// The order matters: IsOnPodium tests &gt;= ONPODIUM, so CATCH_MEAT and PERFORM_TRICK also
	/// count as on the podium.
	/// </summary>
	public enum TIGERSTATE { START, TO_ONGROUND, ONGROUND, TO_ONPODIUM, ONPODIUM, CATCH_MEAT, PERFORM_TRICK };

	public GameObject m_ScorePrefab;

	public GameObject m_PodiumMeat = null;
	Transform m_ScoreDummy;
	
	TIGERMANAGER m_Manager = null;
	TIGERMANAGER_TUTORIAL m_TutorialManager = null;
	ANIMATIONCONTROLLER m_HungerAnimCtrl;
	ANIMATIONCONTROLLER m_MeatAnimCtrl;

	
	/// <summary>
	/// Seconds until hunger reaches 1 at the current rate; for example, hunger 0.5 with a rate of
	/// 0.05 gives (1 - 0.5) / 0.05 = 10.
	/// </summary>
	public float HungerTimeLeft
	{
		get
		{
			return (1.0f - m_fHungerLevel) / m_fHungerGrow;
		}
	}

	[HideInInspector]
	public bool m_bSelected;
	[HideInInspector]
	public bool m_bHungerEnabled;
	
	TIGERSTATE m_CurrentState;

	/// <summary>
	/// Starts at 1 and does not grow on the ground, so the tiger stays seated until GiveTreat sets
	/// it to 0.
	/// </summary>
	private float m_fHungerLevel = 1.0f;
	private float m_fHungerLevelDamped = 1.0f; // Gradual transition towards m_fHungerLevel.
	/// <summary>
	/// Start overwrites this with 1 / SecondsPerHungerBar; for example, 20 seconds gives 0.05 per
	/// second.
	/// </summary>
	public float  m_fHungerGrow = 0.05f;
	
	bool m_bTrickReady;
	int m_iTrickScore;
	bool m_bTrickQueued;
	bool m_bTrickPlayed;
	TIGERSEQUENCES m_TrickToPlay = TIGERSEQUENCES.PODIUM_GROWL;
	
	bool m_bTreatCaught;

	ANIMATIONCONTROLLER AnimCtrl;
	Renderer m_HungerHiLightRenderer;

	/// <summary>
	/// The Time.time at which CATCH_MEAT starts the catch animation, set from GiveTreat's delay.
	/// </summary>
	float m_fGetTreatAt = 0;

	void Start () 
	{
		AnimCtrl = GetComponent<ANIMATIONCONTROLLER>();
		AnimCtrl.DefaultSpeed = 1.0f;
		// Behaviors
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.START_WALK_IN, new[] { "Walk into Sit" } );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.SIT_IDLE, new[] { "Sit Loop" } );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.CATCHMEAT, new[] { "Catch Meat" } );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.GETONPODIUM, new[] { "Walk", "Walk with Growl", "Jump to podium eat meat" } );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.GETOFFPODIUM, new[] { "Podium - Jump Down", "Walk back to Start Pose", "Turn 180 walk", "Walk into Sit" } );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.PODIUMIDLE_IDLE, new[] { "Podium - Idle" } );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.PODIUMIDLE_LICK, new[] { "Podium - Lick Paw Idle" } );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.PODIUMIDLE_LOOK, new[] { "Podium - Look About Idle" } );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.PODIUMIDLE_BORED, new[] { "Look down Bored" } );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.PODIUM_GROWL, new[] { "Podium - Growl" } );

		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.TRICK_FACEPAWS, new[] { "Trick - Face Paws"} );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.TRICK_PLAYDEAD, new[] { "Trick - Play Dead"} );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.TRICK_JUMPHOP, new[] {"Trick - Jump Hop"} );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.TRICK_BACKFLIP, new[] {"Trick - Backflip"} );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.TRICK_WAVE, new[] {"Trick - Wave"} );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.TRICK_HANDSTAND, new[] {"Trick - Hand Stand"} );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.TRICK_CLAP, new[] {"Trick - Clap"} );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.TRICK_BEG, new[] {"Trick - Beg"} );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.TRICK_GECKO, new[] {"Trick - Gecko"} );
		AnimCtrl.AddAnimationSequence( (int)TIGERSEQUENCES.TRICK_TIGERZEN, new[] {"Trick - Tiger Zen"} );

		// The meat starts following the tiger shortly after each clip begins, and HideMeat hides
		// it later in that clip.
		AnimCtrl.AddCallback( "Jump to podium eat meat", 0.1f, SyncMeatPodium);
		AnimCtrl.AddCallback( "Jump to podium eat meat", 6.9f, HideMeat);
		AnimCtrl.AddCallback( "Catch Meat", 0.1f, SyncMeatCatch);
		AnimCtrl.AddCallback( "Catch Meat", 3.0f, HideMeat);

		Transform cHUDObj = transform.parent.FindChild("HUD_HungerLevel");
		m_HungerAnimCtrl = cHUDObj.GetComponent<ANIMATIONCONTROLLER>();
		m_HungerAnimCtrl.AddAnimationSequence(0, new[] {"anim_TigerHunger"});
		m_HungerAnimCtrl.DefaultSequence = 0;
		// With speed 0 the HUD clip does not run on its own; Update sets its position from the
		// hunger value each frame.
		m_HungerAnimCtrl.DefaultSpeed = 0.0f;
		cHUDObj = cHUDObj.FindChild("HUD_HungerLevelHiLight");
		m_HungerHiLightRenderer = cHUDObj.GetComponent<Renderer>();
		Color HungerHiLightColor = m_HungerHiLightRenderer.material.GetColor("_TintColor");
		HungerHiLightColor.a = 0.0f;
		m_HungerHiLightRenderer.material.SetColor("_TintColor", HungerHiLightColor);

		m_MeatAnimCtrl = m_PodiumMeat.GetComponent<ANIMATIONCONTROLLER>();
		m_MeatAnimCtrl.AddAnimationSequence(0, new[] {"Jump to Podium Eat Meat"});
		m_MeatAnimCtrl.AddAnimationSequence(1, new[] {"Catch Meat"});
		m_MeatAnimCtrl.DefaultSequence = 0;
		m_MeatAnimCtrl.DefaultSpeed = 0.0f;
		
		m_CurrentState = TIGERSTATE.START;

		m_ScoreDummy = transform.parent.parent.FindChild("ScoreDummy");
		
		m_Manager = GameObject.FindGameObjectWithTag("GameController").GetComponent<TIGERMANAGER>();

		// Falls back to the tutorial manager only if the GameController object has no
		// TIGERMANAGER. Later calls pick a manager by TUTORIAL_SWITCH.TutorialActive, not by which
		// one was found.
		if( m_Manager == null )
		{
			m_TutorialManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<TIGERMANAGER_TUTORIAL>();
		}
		
		m_fHungerGrow = 1.0f / PERSISTANTCONTROL.GetGameLevellingData<TIGERTRAINING_LEVELS>().SecondsPerHungerBar[(int)PERSISTANTCONTROL.GetGameDifficulty()];
	}
	
	void Update () 
	{
		m_bHungerEnabled = !TUTORIAL_SWITCH.TutorialActive;

		Color HungerHiLightColor = m_HungerHiLightRenderer.material.GetColor("_TintColor");
		// The highlight fades at 4 alpha per second, so full alpha is gone in 0.25 s. Callers of
		// SetHungerBarHilight must call it every frame to keep it lit.
		SetHungerBarHilight(HungerHiLightColor.a -= 4.0f * Time.deltaTime);

		switch (m_CurrentState)
		{
		case TIGERSTATE.START:
		{
			AnimCtrl.PlayNow_EmptyQueue( 0, (int)TIGERSEQUENCES.START_WALK_IN );
			// Jumps to a random point within the first 90% of the walk-in sequence.
			AnimCtrl.SetAnimationPosition(0, Random.Range(0.0f, AnimCtrl.GetSequenceLength(0) * 0.9f));
			m_CurrentState = TIGERSTATE.ONGROUND;
		}
			break;
			
		case TIGERSTATE.ONGROUND:
		{
			AnimCtrl.DefaultSequence = (int)TIGERSEQUENCES.SIT_IDLE;
			
			// Are we ready to go to the podium?
			if (m_fHungerLevel <= 0.5f)
			{
				// A sitting tiger cuts straight to walking with a 0.25 blend; otherwise the walk
				// waits for the current sequence, such as the walk-in, to finish.
				if ( AnimCtrl.GetCurrentSequence(0) == (int)TIGERSEQUENCES.SIT_IDLE ) // Quick switch from sitting to walking
				{
					AnimCtrl.PlayNow_EmptyQueue( 0, 0.25f, (int)TIGERSEQUENCES.GETONPODIUM );
				}
				else // normal walk out
				{
					AnimCtrl.QueueAfterCurrSeq( 0, (int)TIGERSEQUENCES.GETONPODIUM );
				}

				// TO_ONPODIUM ends when the current sequence equals this default, which means the
				// climb has finished.
				AnimCtrl.DefaultSequence = (int)TIGERSEQUENCES.PODIUMIDLE_IDLE;
				
				m_CurrentState = TIGERSTATE.TO_ONPODIUM;
			}
		}
			break;

		case TIGERSTATE.TO_ONPODIUM:
		{
			if ( AnimCtrl.GetCurrentSequence(0) == AnimCtrl.DefaultSequence )
			{
				m_CurrentState = TIGERSTATE.ONPODIUM;
			}
		}
			break;
		
		case TIGERSTATE.ONPODIUM:
		{
			AnimCtrl.DefaultSequence = (int)TIGERSEQUENCES.PODIUMIDLE_IDLE;
			if (m_fHungerLevel >= 1.0f)
			{
				AnimCtrl.PlayNow_EmptyQueue( 0, 0.25f, (int)TIGERSEQUENCES.GETOFFPODIUM );
				// With the default set to -1, TO_ONGROUND ends when the controller reports -1 as
				// its current sequence.
				AnimCtrl.DefaultSequence = -1;

				m_CurrentState = TIGERSTATE.TO_ONGROUND;
				PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_TIGERBORED );
			}
			if (m_bTrickReady)
			{
				m_CurrentState = TIGERSTATE.PERFORM_TRICK;
				PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_TIGERTRICK );
			}

			// Don't apply hunger until the tiger arrives on the podium.
			if (!m_bSelected && m_bHungerEnabled)
			{
				// Clamp01 caps hunger at 1; for example, a rate of 0.05 with a 0.02 s frame adds
				// 0.001.
				m_fHungerLevel = Mathf.Clamp01( m_fHungerLevel + (Time.deltaTime * m_fHungerGrow) );
			}
		}
			break;

		case TIGERSTATE.CATCH_MEAT:
		{
			if (!m_bTreatCaught)
			{
				// First phase: wait out the treat delay and play the catch once. Second phase:
				// wait for the return to idle, then zero hunger.
				if (Time.time >= m_fGetTreatAt)
				{
					AnimCtrl.PlayNow_EmptyQueue( 0, 0.25f, (int)TIGERSEQUENCES.CATCHMEAT );
					
					m_bTreatCaught = true;
				}
			}
			else
			{
				if ( AnimCtrl.GetCurrentSequence(0) == AnimCtrl.DefaultSequence )
				{
					m_fHungerLevel = 0;
					
					m_CurrentState = TIGERSTATE.ONPODIUM;
				}
			}
		}
			break;

		case TIGERSTATE.TO_ONGROUND:
		{
			if ( AnimCtrl.GetCurrentSequence(0) == AnimCtrl.DefaultSequence )
			{
				// Finally, we are at the bottom. 
				m_CurrentState = TIGERSTATE.ONGROUND;
			}
		}
			break;
				
		case TIGERSTATE.PERFORM_TRICK:
		{
			AnimCtrl.DefaultSequence = (int)TIGERSEQUENCES.PODIUMIDLE_IDLE;
			// Three phases: start the trick once; wait until the controller reports it as current,
			// then report the score; then wait for the return to idle and clear all trick flags.
			if( !m_bTrickQueued )
			{
				m_bTrickQueued = true;
				AnimCtrl.PlayNow_EmptyQueue( 0, 0.25f, (int)m_TrickToPlay );
			}
			else
			{
				// The Meat gets hidden by the "Jump to podium eat meat" animation's callback
				
				if( m_bTrickPlayed )
				{
					if ( AnimCtrl.GetCurrentSequence(0) == AnimCtrl.DefaultSequence )
					{
						m_CurrentState = TIGERSTATE.ONPODIUM;
						
						m_bTrickQueued = false;
						m_bTrickPlayed = false;
						m_bTrickReady = false;
					}
				}
				else
				{
					if ( AnimCtrl.GetCurrentSequence(0) == (int)m_TrickToPlay )
					{
						m_bTrickPlayed = true;
	
						if ( TUTORIAL_SWITCH.TutorialActive )
						{
							m_TutorialManager.OnTrickComplete(m_iTrickScore);
						}
						else
						{
							m_Manager.OnTrickComplete(m_iTrickScore);
						}

						GameObject cPopup = Instantiate(m_ScorePrefab ) as GameObject;
						
						if( cPopup != null)
						{
							SCOREPOPUP cScorePopup = cPopup.GetComponentInChildren<SCOREPOPUP>();
							if (cScorePopup != null)
							{
								cScorePopup.SetScore((uint)m_iTrickScore);
								// The score dummy's world position goes to screen space through
								// the scene camera, then back to world space through the GUI
								// camera, so the popup appears over the tiger.
								cScorePopup.SetOrigin( FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint( FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint(m_ScoreDummy.position)) );
							}
						}
					}
				}
			}
		}
			break;
		}

		// The bar position is 1 minus hunger, so a well-fed tiger shows the bar near its end.
		m_HungerAnimCtrl.SetAnimationPosition(0, 1.0f - m_fHungerLevelDamped);
	}

	void FixedUpdate()
	{
		// Gradually approach target hunger value.
		m_fHungerLevelDamped = Mathf.Clamp( Mathf.Lerp( m_fHungerLevelDamped, m_fHungerLevel, 0.2f ), 0.001f, 1.0f );
	}
	
	void SyncMeatPodium()
	{
		// Sequence 0 is the podium jump-and-eat clip of the meat; SyncMeatCatch uses 1, the catch
		// clip.
		m_MeatAnimCtrl.PlayNow_EmptyQueue( 0, 0 );
		m_MeatAnimCtrl.SyncWith = AnimCtrl;
	}
	
	void SyncMeatCatch()
	{
		m_MeatAnimCtrl.PlayNow_EmptyQueue( 0, 1 );
		m_MeatAnimCtrl.SyncWith = AnimCtrl;
	}
	
	void HideMeat()
	{
		m_MeatAnimCtrl.SyncWith = null;
		// When we hide the meat, put back to "ready" position	
		m_MeatAnimCtrl.PlayNow_EmptyQueue( 0, 0 );
		m_MeatAnimCtrl.SetAnimationPosition( 0, 0 );
		// SetMeatVisible(true) must be called again before the meat shows.
		SetMeatVisible(false);
	}

	public void SetHungerBarHilight(float alpha)
	{
		Color HungerHiLightColor = m_HungerHiLightRenderer.material.GetColor("_TintColor");
		HungerHiLightColor.a = Mathf.Clamp01(alpha);
		m_HungerHiLightRenderer.material.SetColor("_TintColor", HungerHiLightColor);
	}

	public void SetMeatVisible(bool bVisible = true)
	{
		Renderer[] cMeatRenderers = m_PodiumMeat.GetComponentsInChildren<Renderer>();
		foreach ( Renderer rendr in cMeatRenderers )
		{
			rendr.enabled = bVisible;
		}
	}
	
	public void GiveTreat( float delay = 0.0f )
	{
		// If we crap out with meat before the anim is over, and get new meat, we need
		// to wait for the new anim end again.
		m_bTreatCaught = false;
		
		// Only ONPODIUM waits for a catch. A call during CATCH_MEAT zeroes hunger straight away,
		// and because m_bTreatCaught was cleared and m_fGetTreatAt has already passed, the catch
		// replays on the next frame.
		if (m_CurrentState == TIGERSTATE.ONPODIUM)
		{
			m_CurrentState = TIGERSTATE.CATCH_MEAT;
			m_fGetTreatAt = Time.time + delay;
		}
		else
		{
			// If we're not on the podium, skip the meat animation and reset hunger right now.
			m_fHungerLevel = 0.0f;
		}
		
		// Play event EVNT_TIGERFEED 
		PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_TIGERFEED );
	}
	
	public void PerformTrick(TIGERSEQUENCES Trick, int Score)
	{
		if ( IsWaitingForTrick() )
		{
			m_bTrickReady = true;
			m_TrickToPlay = Trick;
			m_iTrickScore = Score;
			
			int numTigersOnPodiums = ( TUTORIAL_SWITCH.TutorialActive ) ? m_TutorialManager.NumTigersOnPodiums() : m_Manager.NumTigersOnPodiums();
			
			// Bonus of 25% of Score for each other tiger on a podium, rounded up; for example,
			// Score 100 with 3 tigers gives 2 others, so ceil(50) = 50 and the total is 150. Calls
			// made while not waiting are ignored.
			int numTigersOtherPodiums = Mathf.Max( numTigersOnPodiums-1, 0)  ;	

			int AddScore = Mathf.CeilToInt(Score * 0.25f * numTigersOtherPodiums);
			m_iTrickScore += AddScore;
		}
	}
	
	// Public accessors
	public bool IsOnPodium()
	{
		return (int)m_CurrentState >= (int)TIGERSTATE.ONPODIUM;
	}
	
	public bool IsPerforming()
	{
		return m_CurrentState == TIGERSTATE.PERFORM_TRICK;
	}

	public bool IsReadyForTreat()
	{
		// Also true while walking off, once the jump-down clip has finished and no meat renderer
		// is still enabled.
		if ( m_CurrentState == TIGERSTATE.ONPODIUM || m_CurrentState == TIGERSTATE.ONGROUND)
		{
			return true;
		}

		bool bMeatVisible = false;
		Renderer[] meatRenderers = m_PodiumMeat.GetComponentsInChildren<Renderer>();
		foreach (Renderer meatRenderer in meatRenderers)
		{
			if (meatRenderer.enabled)
			{
				bMeatVisible = true;
				break;
			}
		}
		if (!bMeatVisible && m_CurrentState == TIGERSTATE.TO_ONGROUND &&
			!AnimCtrl.IsPlaying(
			0, "Podium - Jump Down"))
		{
			return true;
		}

		return false;
	}
	
	public bool IsWaitingForTrick()
	{
		if( m_bTrickReady )
		{
			return false;
		}
		// Bit of a hack to get it to "wait for trick" around 1.5 secs through the animation
		if( m_CurrentState == TIGERSTATE.TO_ONPODIUM && AnimCtrl.IsPlaying( 0, "Jump to podium eat meat" ) && AnimCtrl.GetAnimationPosition(0) >= 1.5f)
		{
			return true;
		}
		
		return m_CurrentState == TIGERSTATE.ONPODIUM;
	}
}
