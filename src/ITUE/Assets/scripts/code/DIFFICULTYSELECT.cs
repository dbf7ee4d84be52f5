/*
 * Difficulty menu. Tapping one of three buttons stores the matching difficulty and sets the next
 * state to level select, which the caller reads through GetNextState. AnimateIn reactivates the
 * menu, refreshes the lock display and plays the in transition. Start leaves the menu disabled,
 * and while disabled it deactivates itself and all children after about a second.
 */
using UnityEngine;

public class DIFFICULTYSELECT : MonoBehaviour
{
	private FRONTENDCONTROLLER.MenuState m_NextState = FRONTENDCONTROLLER.MenuState.DIFFICULTYSELECT;

	private ANIMATIONWRAPPER AnimWrapper;
	private BUTTONCONTROLLER m_ButtonController;
	private bool m_bEnable;
	private bool bRendering = true;
	private float tDisabled;

	void Start()
	{
		string[] names = new string[] { "cont_Easy", "cont_Medium", "cont_Hard" };
		for(int i = 0; i < names.Length; ++i)
		{
			BUTTON3D btn = transform.FindChild(names[i]).GetComponent<BUTTON3D>();
			// Button IDs 0, 1 and 2 are cast straight to DIFFICULTY, so the order of names must
			// match the enum order starting at EASY.
			btn.m_ID = i;
			btn.AddHitCallback(OnButtonDown);
		}

		m_ButtonController = transform.GetComponent<BUTTONCONTROLLER>();

		AnimWrapper = GetComponent<ANIMATIONWRAPPER>();
		m_bEnable = false;

		AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
		AnimWrapper.Pause();
	}

	void Update()
	{
		if(!m_bEnable)
		{
			// tDisabled counts up a second of disabled time before hiding. AnimateIn resets it and
			// enables the menu, so coming back in within a second never hides it.
			if(tDisabled < 1.0f)
			{
				tDisabled += Time.deltaTime;
			}
			else if(bRendering)
			{
				bRendering = false;
				gameObject.SetActiveRecursively(false);
			}
		}
	}

	void OnButtonDown(int ID)
	{
		AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.FE_SELECT);
		PERSISTANTCONTROL.SetGameDifficulty((DIFFICULTY)ID);
		m_NextState = FRONTENDCONTROLLER.MenuState.LEVELSELECT;
	}

	public void AnimateIn()
	{
		m_bEnable = true;
		tDisabled = 0.0f;
		if(!bRendering)
		{
			bRendering = true;
			gameObject.SetActiveRecursively(true);
		}

		LOCKABLEITEMROOT lockableRoot;
		if((lockableRoot = GetComponentInChildren<LOCKABLEITEMROOT>()) != null
		 || (lockableRoot = GetComponent<LOCKABLEITEMROOT>()) != null)
		{
			lockableRoot.ApplyUnlockState();
		}

		m_NextState = FRONTENDCONTROLLER.MenuState.DIFFICULTYSELECT;
		AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);

		PERFORMERSELECTION.SelectPerformer(PERSISTANTCONTROL.GetGame());
	}

	public void AnimateOut()
	{
		m_bEnable = false;
		AnimWrapper.PlayNow("MenuItem_Transition_out", WrapMode.Once);
	}

	public void OnTap(Vector2 pos)
	{
		m_ButtonController.OnTouchTap(pos);
	}

	public FRONTENDCONTROLLER.MenuState GetNextState()
	{
		return m_NextState;
	}
}
