/*
 * Shows download progress for the currently persisted game and decides when the front end may move
 * past it. Each enabled Update reads the game's status code and progress from PERSISTANTCONTROL,
 * and SetupState maps the code to one of four panels: error, confirmation, corruption retry or
 * progress. Update then decides when to play the transition-in animation and when to set
 * m_NextState to StateFollowingMe. AnimateIn resets all timers and state, or skips straight ahead
 * when the game is already accessible. Button callbacks confirm, retry or back out to
 * DISCIPLINESELECT.
 */
using UnityEngine;

public class DOWNLOADMENU : MonoBehaviour
{
    private ANIMATIONWRAPPER				AnimWrapper;

	public TextMesh							ErrorText;

	private FRONTENDCONTROLLER.MenuState 	m_NextState;
	public FRONTENDCONTROLLER.MenuState		StateFollowingMe;

	private bool							m_bEnable;
	/// <summary>
	/// Last status code from RequestGameStatus; Update branches on 3, on values below 2 and on all
	/// others.
	/// </summary>
	public int								Status;

	private GAMETYPE						WatchingDownload;

	private PROGRESSBAR						m_Progress;

    private enum DisplayState
    {
		InternetError,
        Confirmation,
        Downloading,
		Corruption,
    }
    private DOWNLOADMENU.DisplayState       m_State;

    /// <summary>
    /// Real time at which the Downloading panel was shown; 0 while any other panel is shown.
    /// </summary>
    private float                           m_fTimeBecameDownloading;

	private float							tComplete;
	private float							tDisabled;
	private float							tAnimateIn;
	private bool							bAnimatedIn;
	private bool							bRendering = true;

    void SetupState()
    {
        // Codes -1 and 0 select the error panel, 1 confirmation and 4 corruption; any other code
        // means downloading and forces ambient spawning on each call.
        DisplayState    newstate = m_State;
        Status = PERSISTANTCONTROL.RequestGameStatus(WatchingDownload);
        switch (Status)
        {
			case -1:
			case 0:
				newstate = DisplayState.InternetError;
				break;
			case 1:
				newstate = DisplayState.Confirmation;
				break;
			case 4:
				newstate = DisplayState.Corruption;
				break;
			default:
				newstate = DisplayState.Downloading;
				AMBIENTBAHAVIOURCONTROLLER.ForceSpawning(true);
				break;
        }

        // Prevent from flicking between states
        if (newstate != m_State && Mathf.Abs(Time.realtimeSinceStartup - m_fTimeBecameDownloading) >= 2.0f )
        {
            // Reached only when the state changes and at least two seconds have passed since
            // Downloading began; entering at 100.0 and seeing code 1 at 101.2 is ignored, and the
            // switch happens from 102.0 onwards.
            PERSISTANTCONTROL.AndroidDebugLog("STATE CHANGE " + m_State + "->" + newstate);
            m_State = newstate;

            switch (m_State)
            {
                case DisplayState.InternetError:
                    {
                        // Turn (on/off)
                        m_fTimeBecameDownloading = 0.0f;
                        // Each branch shows exactly one of the four child panels and hides the
                        // other three.
                        transform.FindChild("DownloadError").gameObject.SetActiveRecursively(true);
                        transform.FindChild("DownloadConfirmation").gameObject.SetActiveRecursively(false);
						transform.FindChild("DownloadCorrupted").gameObject.SetActiveRecursively(false);
                        transform.FindChild("DownloadProgress").gameObject.SetActiveRecursively(false);
                    }
					break;
                case DisplayState.Confirmation:
                    {
                        // Turn (on/off)
                        m_fTimeBecameDownloading = 0.0f;
                        transform.FindChild("DownloadError").gameObject.SetActiveRecursively(false);
                        transform.FindChild("DownloadConfirmation").gameObject.SetActiveRecursively(true);
						transform.FindChild("DownloadCorrupted").gameObject.SetActiveRecursively(false);
                        transform.FindChild("DownloadProgress").gameObject.SetActiveRecursively(false);

                        // Update description based on load
                        transform.FindChild("DownloadConfirmation/Info").GetComponent<TextMesh>().text = "Download " + TYPELOOKUP.GameNameString(WatchingDownload) + "?\n" + PERSISTANTCONTROL.GetDownloadSizeKB(WatchingDownload) + " KB";
                    }
					break;
				case DisplayState.Corruption:
                    {
                        // Turn (on/off)
                        m_fTimeBecameDownloading = 0.0f;
                        transform.FindChild("DownloadError").gameObject.SetActiveRecursively(false);
                        transform.FindChild("DownloadConfirmation").gameObject.SetActiveRecursively(false);
						transform.FindChild("DownloadCorrupted").gameObject.SetActiveRecursively(true);
                        transform.FindChild("DownloadProgress").gameObject.SetActiveRecursively(false);

                        // Update description based on load
                        transform.FindChild("DownloadCorrupted/Info").GetComponent<TextMesh>().text = "Retry " + TYPELOOKUP.GameNameString(WatchingDownload) + "?\n" + PERSISTANTCONTROL.GetDownloadSizeKB(WatchingDownload) + " KB";
                    }
					break;
                case DisplayState.Downloading:
                    {
                        // Turn (on/off)
                        m_fTimeBecameDownloading = Time.realtimeSinceStartup;
                        // The title tells apart a cached game, which is only loading, from one
                        // still being fetched.
                        transform.FindChild("DownloadError").gameObject.SetActiveRecursively(false);
                        transform.FindChild("DownloadConfirmation").gameObject.SetActiveRecursively(false);
						transform.FindChild("DownloadCorrupted").gameObject.SetActiveRecursively(false);
                        transform.FindChild("DownloadProgress").gameObject.SetActiveRecursively(true);

                        // Update description based on load
                        transform.FindChild("DownloadProgress/Title").GetComponent<TextMesh>().text = PERSISTANTCONTROL.IsGameDataCached(WatchingDownload) ? "LOADING GAME" : "DOWNLOADING";
                    }
					break;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        AnimWrapper = GetComponent<ANIMATIONWRAPPER>();

		m_NextState = FRONTENDCONTROLLER.MenuState.DOWNLOAD_PROGRESS;

		// Force off and make selectable - Animate In sequence completes animations
		AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
		// Starts the in-transition and pauses it at once; Update plays it properly when the menu
		// should appear.
		AnimWrapper.Pause();

		// Progress bar
		m_Progress = GetComponentInChildren<PROGRESSBAR>();

		m_bEnable = false;

        BUTTONCONTROLLER[] buttons = GetComponentsInChildren<BUTTONCONTROLLER>();
        foreach (BUTTONCONTROLLER bc in buttons)
        {
            // Every child button controller reports to ButtonCallback, where 1 means yes and -1
            // means no.
            bc.AddHitCallbackToAllButtons(ButtonCallback);
        }
	}

    public void OnTap(Vector2 pos)
    {
        BUTTONCONTROLLER[] tapControl = GetComponentsInChildren<BUTTONCONTROLLER>();
        foreach (BUTTONCONTROLLER bc in tapControl)
        {
            bc.OnTouchTapReg(pos);
        }
    }

    private void ButtonCallback(int ID)
    {
        // On Yes
        if (ID == 1)
        {
			// Check for Corruption Reset
			if (m_State == DisplayState.Corruption)
			{
				// A corrupt loader is reset before the download is confirmed again.
				PERSISTANTCONTROL.ResetCorruptGameLoader(WatchingDownload);
			}

            PERSISTANTCONTROL.ConfirmDownloadGame(WatchingDownload);
        }

        // On No
        if (ID == -1)
        {
            // Back out
            m_NextState = FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_bEnable)
        {
			if (tDisabled < 1f)
			{
				tDisabled += Time.deltaTime;
			}
			else if (bRendering)
			{
				bRendering = false;
				// Once inactive, the object gets no Update calls until AnimateIn reactivates it.
				gameObject.SetActiveRecursively(false);
			}
			return;
		}

		if (m_State != DisplayState.Downloading)
		{
			// Outside Downloading this keeps the two-second guard from blocking the next state
			// change.
			m_fTimeBecameDownloading = 0.0f;
		}

        float   exactProgress = PERSISTANTCONTROL.GetDownloadProgress(WatchingDownload);
		m_Progress.SetValue(exactProgress);

        SetupState();

		// With status 3 the menu leaves at once if it never animated in, otherwise after 0.75
		// seconds so the panel is briefly seen.
		if (Status == 3)
		{
			tComplete += Time.deltaTime;

			if (!bAnimatedIn || tComplete > 0.75f)
			{
				m_NextState = StateFollowingMe;
				return;
			}
		}
		else if (Status < 2)
		{
			// Codes below 2 need input or show an error, so the panel animates in at once.
			if (!bAnimatedIn)
			{
				bAnimatedIn = true;
				AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
			}
		}
		else
		{
			// For other codes the panel waits until progress starts or 1.5 seconds pass, so a
			// quick load may finish without it ever appearing.
			tAnimateIn += Time.deltaTime;
			if (exactProgress < 1f)
			{
				if (!bAnimatedIn)
				{
					if (tAnimateIn > 1.5f || exactProgress > 0f)
					{
						bAnimatedIn = true;
						AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
					}
				}
			}
		}

		// tAnimateIn grows only in the branch above, so the error text shows after four seconds
		// there with progress still exactly zero.
		ErrorText.renderer.enabled = (tAnimateIn > 4.0f && exactProgress == 0f);
	}

	public void AnimateIn()
	{
        m_fTimeBecameDownloading = 0.0f;

		WatchingDownload = PERSISTANTCONTROL.GetGame();

		// Check for direct completion
		bool isCached = PERSISTANTCONTROL.RequestGameAccess(WatchingDownload);
		// An accessible game skips the menu entirely and leaves it disabled.
		if (isCached)
		{
			m_NextState = StateFollowingMe;
			return;
		}

		tComplete = 0f;
		tDisabled = 0f;
		if (!bRendering)
		{
			bRendering = true;
			gameObject.SetActiveRecursively(true);
		}

		ErrorText.renderer.enabled = false;
		m_NextState = FRONTENDCONTROLLER.MenuState.DOWNLOAD_PROGRESS;
		bAnimatedIn = false;
		tAnimateIn = 0f;
		m_Progress.Reset();
		m_bEnable = true;
		// -1 matches no DisplayState member, so SetupState treats any status as a change; the
		// guard passes because m_fTimeBecameDownloading is 0, once more than two seconds have
		// passed since startup.
		m_State = (DisplayState)(-1);
		SetupState();
	}

	public void AnimateOut()
	{
		if (m_bEnable)
		{
			m_bEnable = false;

			// The out animation plays only if the in animation did.
			if (bAnimatedIn)
				AnimWrapper.PlayNow("MenuItem_Transition_out", WrapMode.Once);
		}

		// Runs even when the menu was never enabled, undoing SetupState's forced spawning and any
		// pending confirmation.
		AMBIENTBAHAVIOURCONTROLLER.ForceSpawning(false);
		PERSISTANTCONTROL.CancelDownloadConfirmations();
	}

	public FRONTENDCONTROLLER.MenuState GetNextState()
	{
		return m_NextState;
	}
}
