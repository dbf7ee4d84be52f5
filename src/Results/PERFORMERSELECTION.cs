using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Performer objects and controllers live in static arrays indexed by (int)PERFORMERTYPE, so every
/// instance and the static API share one set.
/// </summary>
public class PERFORMERSELECTION : MonoBehaviour
{
	private enum INSTRANIMID
	{
		/// <summary>
		/// Instruction step n plays sequence 100 + n. For example, step 2 plays 102.
		/// </summary>
		ANIM_FIRST = 100
	}

	private enum INSTRLASTANIM
	{
		/// <summary>
		/// The hold sequence for instruction step n is 300 + n. Step 2 defaults to 302 once its
		/// queue empties.
		/// </summary>
		FINAL_FIRST = 300
	}

	/// <summary>
	/// Full result sequences are registered in Start from each game's good and bad clip lists.
	/// </summary>
	private enum RESULTANIMID
	{
		ANIM_GOOD = 200,
		ANIM_BAD = 201
	}

	/// <summary>
	/// These hold only the last clip of the good or bad result list, used as the default after the
	/// result plays.
	/// </summary>
	private enum RESULTLASTANIM
	{
		FINAL_FIRST_GOOD = 400,
		FINAL_FIRST_BAD = 500
	}

	/// <summary>
	/// Any performer value at or above this count is treated as "no performer" by the range checks
	/// below.
	/// </summary>
	private const int NUMPERFORMERS = (int)PERFORMERTYPE.NUM_PERFORMERS;

	static GameObject[] m_Performers = new GameObject[NUMPERFORMERS];
	static ANIMATIONCONTROLLER[] m_AnimControllers = new ANIMATIONCONTROLLER[NUMPERFORMERS];

	RESULTSMENU m_Results;
	public PERFORMERTYPE CurrentPerformer = PERFORMERTYPE.NONE;

	static PERFORMERTYPE m_CurrentPerformer = PERFORMERTYPE.NONE;

	static Dictionary<GAMETYPE, PERFORMERTYPE> m_GamePerformers = new Dictionary<GAMETYPE, PERFORMERTYPE>();
	static Dictionary<GameObject, Renderer[]> m_GamePerfRenderers = new Dictionary<GameObject, Renderer[]>();


	/// <summary>
	/// The indexer overwrites existing keys, so running this again never throws on duplicates.
	/// </summary>
	void Awake()
	{
		m_GamePerformers[GAMETYPE.GAME_KNIFETHROW] = PERFORMERTYPE.KNIFETHROWER;
		m_GamePerformers[GAMETYPE.GAME_PLATESPIN] = PERFORMERTYPE.PLATESPINNER;
		m_GamePerformers[GAMETYPE.GAME_HIGHDIVE] = PERFORMERTYPE.HIGHDIVER;
		m_GamePerformers[GAMETYPE.GAME_JUGGLING] = PERFORMERTYPE.JUGGLER;
		m_GamePerformers[GAMETYPE.GAME_TEETERBOARD] = PERFORMERTYPE.TEETERGIRL;
		m_GamePerformers[GAMETYPE.GAME_TRAPEZE] = PERFORMERTYPE.TRAPEZEGIRL;
		m_GamePerformers[GAMETYPE.GAME_CLOWNINGAROUND] = PERFORMERTYPE.CLOWN;
		m_GamePerformers[GAMETYPE.GAME_TIGERTRAINING] = PERFORMERTYPE.TIGERTRAINER;
		m_GamePerformers[GAMETYPE.GAME_BALLOONMODELLING] = PERFORMERTYPE.BALLOONGUY;
		m_GamePerformers[GAMETYPE.GAME_ROLLINGGLOBE] = PERFORMERTYPE.GLOBEGIRL;
	}

	/// <summary>
	/// Renderers must already be cached for this object; Start caches them before the first
	/// HidePerformer call.
	/// </summary>
	void ShowPerformer(GameObject perf)
	{
		foreach (Renderer r in m_GamePerfRenderers[perf])
		{
			r.enabled = true;
		}

		perf.SetActiveRecursively(true);
	}

	void HidePerformer(GameObject perf)
	{
		foreach (Renderer r in m_GamePerfRenderers[perf])
		{
			r.enabled = false;
		}

		perf.SetActiveRecursively(false);
	}

	void PlayIdleNow(GameObject perf)
	{
		// Setting the default keeps the performer idling after the queue drains.
		perf.GetComponent< ANIMATIONCONTROLLER >().PlayNow_StopAllLayers(0.0f, (int)INSPECTORSEQUENCEID.MENU_IDLE);
		perf.GetComponent< ANIMATIONCONTROLLER >().DefaultSequence = (int)INSPECTORSEQUENCEID.MENU_IDLE;
	}

	// Use this for initialization, after PERSISTANTCONTROL has already awakened (so don't Awake()) for now.
	void Start ()
	{
		// 999 is outside the performer range, so the first SelectPerformer skips the exit
		// animation and always sees a change.
		m_CurrentPerformer = (PERFORMERTYPE)999;
		m_Results = GameObject.Find("Pref_Results_mobile").GetComponent< RESULTSMENU >();

		// These are declared outside the loop, so a performer without MENU_ENTER or MENU_EXIT
		// reuses the previous performer's clip names.
		string strEnterSeq = string.Empty;
		string strExitSeq = string.Empty;

		for (int i = 0; i < NUMPERFORMERS; i++)
		{
			m_Performers[i] = GameObject.FindGameObjectWithTag(((PERFORMERTYPE)i).ToString());

			if (m_Performers[i] == null)
			{
				PERSISTANTCONTROL.AndroidDebugLog("Oops, didn't find performer with tag " + ((PERFORMERTYPE)i).ToString());
			}

			m_AnimControllers[i] = m_Performers[i].GetComponent< ANIMATIONCONTROLLER >();

			foreach (INSPECTORSEQUENCE seq in m_AnimControllers[i].InspectorSequences)
			{
				if (seq.ID == INSPECTORSEQUENCEID.MENU_ENTER)
				{
					strEnterSeq = seq.AnimSequence[0].name;
				}
				if (seq.ID == INSPECTORSEQUENCEID.MENU_EXIT)
				{
					strExitSeq = seq.AnimSequence[seq.AnimSequence.Length - 1].name;
				}
			}

			// Shows the performer 1/15 s (about 0.067 s) into its first enter clip.
			m_AnimControllers[i].AddCallback(strEnterSeq, (1.0f / 15.0f), ShowPerformer);
			// Hides the performer once the last exit clip has played its full length.
			m_AnimControllers[i].AddCallback(strExitSeq, m_AnimControllers[i].animation[ strExitSeq ].length, HidePerformer);

			// Cached before HidePerformer, which looks the renderers up by object.
			m_GamePerfRenderers[m_Performers[i]] = m_Performers[i].GetComponentsInChildren< Renderer >();
			HidePerformer(m_Performers[i]);
		}

		// All but the final transition anim will re-enable this performer... gotta do it manually for him
		foreach (INSPECTORSEQUENCE seq in m_AnimControllers[(int)PERFORMERTYPE.RINGMASTER].InspectorSequences)
		{
			if (seq.ID == INSPECTORSEQUENCEID.MENU_ENTER)
			{
				strEnterSeq = seq.AnimSequence[seq.AnimSequence.Length - 1].name;
			}
		}

		// When the ringmaster's last enter clip ends, he switches straight to idle.
		m_AnimControllers[(int)PERFORMERTYPE.RINGMASTER].AddCallback(strEnterSeq, m_AnimControllers[(int)PERFORMERTYPE.RINGMASTER].animation[ strEnterSeq ].length, PlayIdleNow);

		foreach (GAMETYPE gameType in GAMEIMPLEMENTATIONLIST.ImplementedGames)
		{
			// setup animation sequences for each of these guys
			string[] arrRess = new string[ m_Results.m_GameResultInfo[(int)gameType].m_GoodAnimation.Length ];

			// An empty clip list registers nothing, so the result calls fall back to MENU_IDLE as
			// the default.
			if (arrRess.Length > 0)
			{
				for (int rr = 0; rr < m_Results.m_GameResultInfo[(int)gameType].m_GoodAnimation.Length; rr++)
				{
					arrRess[rr] = m_Results.m_GameResultInfo[(int)gameType].m_GoodAnimation[rr].name;
				}

				m_AnimControllers[(int)m_GamePerformers[gameType]].AddAnimationSequence((int)RESULTANIMID.ANIM_GOOD, arrRess);
				// With clips [a, b, c], 200 plays a, b, c, and 400 holds c.
				m_AnimControllers[(int)m_GamePerformers[gameType]].AddAnimationSequence((int)RESULTLASTANIM.FINAL_FIRST_GOOD, new string[] { arrRess[arrRess.Length - 1] });
			}

			arrRess = new string[ m_Results.m_GameResultInfo[(int)gameType].m_BadAnimation.Length ];
			if (arrRess.Length > 0)
			{
				for (int rr = 0; rr < m_Results.m_GameResultInfo[(int)gameType].m_BadAnimation.Length; rr++)
				{
					arrRess[rr] = m_Results.m_GameResultInfo[(int)gameType].m_BadAnimation[rr].name;
				}

				m_AnimControllers[(int)m_GamePerformers[gameType]].AddAnimationSequence((int)RESULTANIMID.ANIM_BAD, arrRess);
				m_AnimControllers[(int)m_GamePerformers[gameType]].AddAnimationSequence((int)RESULTLASTANIM.FINAL_FIRST_BAD, new string[] { arrRess[arrRess.Length - 1] });
			}
		}

	}

	/// <summary>
	/// INITIAL_PERFORMER resolves through the menu start state. If that state is null, the value is
	/// kept as is. Selecting the current performer does nothing.
	/// </summary>
	static public void SelectPerformer(PERFORMERTYPE perf)
	{
		if (perf == PERFORMERTYPE.INITIAL_PERFORMER)
		{
			FRONTENDCONTROLLER.MenuState startState = PERSISTANTCONTROL.m_MenuStartState;
			MENUSTATE state = FRONTENDCONTROLLER.GetState(startState);

			if (state != null)
			{
				perf = state.GetPerformerType();
			}
		}

		if (m_CurrentPerformer != perf)
		{
			if ((int)m_CurrentPerformer < NUMPERFORMERS && m_AnimControllers[(int)m_CurrentPerformer] != null)
			{
				// Exit runs on layer 1 with a 0.25 s crossfade. Its hide callback fires when the
				// clip ends.
				m_AnimControllers[(int)m_CurrentPerformer].PlayNow_EmptyQueue(1, 0.25f, (int)INSPECTORSEQUENCEID.MENU_EXIT); // exit
			}

			m_CurrentPerformer = perf;

			if ((int)m_CurrentPerformer < NUMPERFORMERS && m_AnimControllers[(int)m_CurrentPerformer] != null)
			{
				// The object is activated and placed at its parent's origin before the enter
				// animation starts.
				m_Performers[(int)m_CurrentPerformer].SetActiveRecursively(true);
				m_Performers[(int)m_CurrentPerformer].transform.localPosition = Vector3.zero;
				// Enter plays on layer 1 while idle starts underneath on layer 0.
				m_AnimControllers[(int)m_CurrentPerformer].PlayNow_EmptyQueue(1, (int)INSPECTORSEQUENCEID.MENU_ENTER); // enter
				m_AnimControllers[(int)m_CurrentPerformer].PlayNow_EmptyQueue(0, (int)INSPECTORSEQUENCEID.MENU_IDLE); // idle
				m_AnimControllers[(int)m_CurrentPerformer].DefaultSequence = (int)INSPECTORSEQUENCEID.MENU_IDLE;
			}
		}
	}

	static public PERFORMERTYPE GetGamePerformer(GAMETYPE game)
	{
		if (m_GamePerformers.ContainsKey(game))
		{
			return m_GamePerformers[game];
		}

		// Games not mapped in Awake have no performer.
		return PERFORMERTYPE.NONE;
	}

	static public GameObject GetPerformerObject(PERFORMERTYPE perf)
	{
		// Out-of-range values return null instead of indexing past the array.
		if (m_Performers.Length > (int)perf)
		{
			return m_Performers[(int)perf];
		}

		return null;
	}

	static public void SelectPerformer(GAMETYPE game)
	{
		SelectPerformer(GetGamePerformer(game));
	}

	static public bool IsPerformerAtQueueEnd()
	{
		if ((int)m_CurrentPerformer < NUMPERFORMERS)
		{
			return m_AnimControllers[(int)m_CurrentPerformer].HasEmptyQueue();
		}

		// Returns false when no valid performer is selected.
		return false;
	}

	/// <summary>
	/// Appends after the current queue. With iStep 3, it queues 103 and defaults to 303, or to
	/// MENU_IDLE if 303 is not registered.
	/// </summary>
	static public void QueuePerformerInstructionAnimation(int iStep, float crossfade=0.0f)
	{
		if ((int)m_CurrentPerformer < NUMPERFORMERS)
		{
			m_AnimControllers[(int)m_CurrentPerformer].QueueAtEnd(0, crossfade, (int)INSTRANIMID.ANIM_FIRST + iStep);
			m_AnimControllers[(int)m_CurrentPerformer].DefaultSequence = (int)INSTRLASTANIM.FINAL_FIRST + iStep;
			if (!m_AnimControllers[(int)m_CurrentPerformer].HasAnimationID((int)INSTRLASTANIM.FINAL_FIRST + iStep))
			{
				m_AnimControllers[(int)m_CurrentPerformer].DefaultSequence = (int)INSPECTORSEQUENCEID.MENU_IDLE;
			}
		}
	}
	/// <summary>
	/// Like the queued version, but this clears the queue and plays immediately.
	/// </summary>
	static public void QueuePerformerInstructionAnimationNow(int iStep, float crossfade=0.25f)
	{
		if ((int)m_CurrentPerformer < NUMPERFORMERS)
		{
			m_AnimControllers[(int)m_CurrentPerformer].PlayNow_EmptyQueue(0, crossfade, (int)INSTRANIMID.ANIM_FIRST + iStep);
			m_AnimControllers[(int)m_CurrentPerformer].DefaultSequence = (int)INSTRLASTANIM.FINAL_FIRST + iStep;
			if (!m_AnimControllers[(int)m_CurrentPerformer].HasAnimationID((int)INSTRLASTANIM.FINAL_FIRST + iStep))
			{
				m_AnimControllers[(int)m_CurrentPerformer].DefaultSequence = (int)INSPECTORSEQUENCEID.MENU_IDLE;
			}
		}
	}

	/// <summary>
	/// The default falls back to MENU_IDLE when the game registered no clips for this outcome.
	/// </summary>
	static public void QueuePerformerResultAnimation(bool bGood, float crossfade=0.25f)
	{
		if ((int)m_CurrentPerformer < NUMPERFORMERS)
		{
			int nSeq = (bGood ? (int)RESULTANIMID.ANIM_GOOD : (int)RESULTANIMID.ANIM_BAD);
			int nSeqFinal = (bGood? (int)RESULTLASTANIM.FINAL_FIRST_GOOD : (int)RESULTLASTANIM.FINAL_FIRST_BAD);

			m_AnimControllers[(int)m_CurrentPerformer].PlayNow_EmptyQueue(0, crossfade, nSeq);
			m_AnimControllers[(int)m_CurrentPerformer].DefaultSequence = nSeqFinal;
			if (!m_AnimControllers[(int)m_CurrentPerformer].HasAnimationID(nSeqFinal))
			{
				m_AnimControllers[(int)m_CurrentPerformer].DefaultSequence = (int)INSPECTORSEQUENCEID.MENU_IDLE;
			}
		}
	}

	/// <summary>
	/// bNow cuts in with a 0.25 s crossfade. Otherwise idle waits for the queue to finish.
	/// </summary>
	static public void QueuePerformerIdle(bool bNow=true)
	{
		if ((int)m_CurrentPerformer < NUMPERFORMERS)
		{
			// idle
			if (bNow)
			{
				m_AnimControllers[(int)m_CurrentPerformer].PlayNow_EmptyQueue(0, 0.25f, (int)INSPECTORSEQUENCEID.MENU_IDLE);
			}
			else
			{
				m_AnimControllers[(int)m_CurrentPerformer].QueueAtEnd(0, (int)INSPECTORSEQUENCEID.MENU_IDLE);
			}
			m_AnimControllers[(int)m_CurrentPerformer].DefaultSequence = (int)INSPECTORSEQUENCEID.MENU_IDLE;
		}
	}

	static private bool IsCurrent(PERFORMERTYPE pf)
	{
		return m_CurrentPerformer == pf;
	}

}
