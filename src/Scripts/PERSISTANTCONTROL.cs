/*
 * Keeps game-wide state alive across scene loads: the selected game, difficulty and level, the
 * multiplayer roster and its results, and the static handles to the LADATABASE profile store, the
 * OpenFeint facade and the in-app billing plugin. Awake sets the device class from the processor
 * count, keeps only one instance tagged PersistantControl, builds the per-game scene table and
 * initialises the database, OpenFeint and billing; Start then loads the main profile and
 * reconciles purchases. Most static accessors check m_bMainProfileDataReady and m_LADatabase first
 * and fall back to a default value or do nothing. Scene changes go through the loading screen
 * scene: callers set m_LoadType, and LoadingScreenSceneDone dispatches on it. Update tracks real
 * frame time, records app time, averages frame rate and low-pass filters the accelerometer at a
 * fixed step.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PERSISTANTCONTROL : MonoBehaviour {
    /// <summary>
    /// Copied into m_SelectedLevel in Awake, so it becomes the starting level before any menu
    /// choice.
    /// </summary>
    public int DebugDefaultLevel = 1;
    /// <summary>
    /// Weight kept from the previous filtered reading in AccelerometerFilterer. At 0.8 each 20 ms
    /// step keeps 80% of the old value and takes 20% of the new sample. The TiltSmoothing setter
    /// rewrites it within [0.65, 0.98].
    /// </summary>
    public float AccelerometerFilter = 0.8f;
	public const bool m_bIsLiteVersion=false;
	/// <summary>
	/// These four constants are passed to m_OpenFeint.Init in Awake in the order app name, product
	/// key, product secret, app ID, which is not their declaration order.
	/// </summary>
	private const string OF_ClientAppName = @"Big Top THD";
	private const string OF_ClientAppID = @"YOUR_OPENFEINT_APP_ID";
	private const string OF_ProductKey = @"YOUR_OPENFEINT_PRODUCT_KEY";
	private const string OF_ProductSecret = @"YOUR_OPENFEINT_PRODUCT_SECRET";
	/// <summary>
	/// Created in Awake and set to null in OnApplicationQuit. Almost every static accessor checks
	/// it for null before use.
	/// </summary>
	private static LADATABASE m_LADatabase = null;
	/// <summary>
	/// Created in Awake, disposed and set to null on quit. SetGameEndScore and
	/// RegisterOpenFeintAchievement skip their OpenFeint calls when it is null.
	/// </summary>
	private static OpenFeintFacade m_OpenFeint = null;
	/// <summary>
	/// Static copy of the inspector field m_PopupMessagePrefab, made in Awake so that static code
	/// can reach it.
	/// </summary>
	public static GameObject sm_PopupMessagePrefab = null;
	/// <summary>
	/// TiltSmoothMin and TiltSmoothMax bound the range into which the 0..1 TiltSmoothing value is
	/// mapped onto AccelerometerFilter.
	/// </summary>
	private const float TiltSmoothMin = 0.65f;
	private const float TiltSmoothMax = 0.98f;
	public const int MAX_ANIM_LAYERS = 2;
	/// <summary>
	/// LoadFrontend compares the loaded level against this name and skips the reload when the menu
	/// scene is already up.
	/// </summary>
	private const string MainMenuScene=@"s_NewFrontend_mobile";
	/// <summary>
	/// Game, frontend, OpenFeint and purchase transitions all load this scene first.
	/// OnLevelWasLoaded forwards to the database only when this scene arrives.
	/// </summary>
	private const string LoadingScreenScene=@"s_LoadingScreen_mobile";
	/// <summary>
	/// Set from InitInAppBillingSupport in Awake, and again before each purchase in
	/// LoadingScreenSceneDone. RestorePurchaseDatabase refuses to run while it is false.
	/// </summary>
	public static bool m_bIAPSupported=false;
	public GameObject m_PopupMessagePrefab=null;
	/// <summary>
	/// Chosen in Awake from the processor count and exposed read-only through DeviceClass.
	/// </summary>
	private static DEVICECLASS m_DeviceClass;
	/// <summary>
	/// Set in Awake once the device class is known and EVNT_TEGRASWITCH has been raised. A
	/// duplicate instance sets it too, before it destroys itself.
	/// </summary>
	public static bool m_DeviceClassReady=false;
    /// <summary>
    /// Tells LoadingScreenSceneDone what to do once the loading screen scene is up.
    /// </summary>
    public enum LOADTYPE
    {
        LOAD_GAME,
        LOAD_FRONTEND,
        LOAD_OPENFEINT,
        LOAD_IAP,
	};
	/// <summary>
	/// Callers set this before starting the loading screen. The OpenFeint and IAP branches reset it
	/// to LOAD_FRONTEND, so the next loading-screen pass returns to the menu.
	/// </summary>
	public static LOADTYPE m_LoadType=LOADTYPE.LOAD_GAME;
    /// <summary>
    /// Indexed by (int)GAMETYPE, with one entry per game below GAME_NUMGAMES. Built in Awake, so
    /// GetCurrentGameSceneName and LoadSelectedGame need Awake to have run.
    /// </summary>
    private static GAMESETUP[] m_GameSetups = null;
    /// <summary>
    /// Awake replaces this with the first game bundled free, and Start replaces that with the main
    /// profile's LastGamePlayed.
    /// </summary>
    public static GAMETYPE m_GameSelection = GAMETYPE.GAME_KNIFETHROW;
    public static DIFFICULTY m_SelectedDifficulty = DIFFICULTY.EASY;
    /// <summary>
    /// One-based. The rating lookups index scoring arrays with m_SelectedLevel - 1, so level 1
    /// reads slot 0.
    /// </summary>
    public static int m_SelectedLevel = 1;
    /// <summary>
    /// IsSinglePlayer returns its negation. It decides whether a finished game's score goes into
    /// the multiplayer round results or to OpenFeint.
    /// </summary>
    public static bool m_IsMultiplayerMode = false;
    /// <summary>
    /// Set by LoadSelectedGame and cleared by CancelGame and FinishedGame. It gates the pause keys
    /// in Update, the pause in OnApplicationPause and how BootGameStateIfCancelled leaves a game.
    /// </summary>
    public static bool m_InGameNow = false;

    /*
     * Debugging Aid
     */
    public DIFFICULTY DebugDefaultDifficulty;
    public GAMETYPE DebugingGame;

    /// <summary>
    /// Menu state recorded for the next frontend load. CancelGame, FinishedGame,
    /// BeginInAppPurchase, LaunchOpenFeintDashboard and BootGameStateIfCancelled all write it.
    /// </summary>
    public static FRONTENDCONTROLLER.MenuState m_MenuStartState = FRONTENDCONTROLLER.MenuState.INTRO;
	/// <summary>
	/// Captured by LoadGameStartScene when a game launches, and copied back into m_MenuStartState
	/// by CancelGame. It holds LEVELSELECT when no frontend controller was found or the controller
	/// was still in INTRO.
	/// </summary>
	private static FRONTENDCONTROLLER.MenuState m_MenuStateFromGameLoad = FRONTENDCONTROLLER.MenuState.LEVELSELECT;
	/// <summary>
	/// Becomes true only after SetupForMainProfile succeeds, in Start or in CreateMainProfile.
	/// Until then profile reads return defaults and profile writes are dropped.
	/// </summary>
	private static bool m_bMainProfileDataReady = false;
    /// <summary>
    /// Accumulates frame time in Update. Each time it reaches 5 seconds it resets, app time is
    /// flushed and the minutes achievements are rechecked.
    /// </summary>
    private float m_fAppTimeRecorder = 0.0f;
    /// <summary>
    /// Profile IDs in turn order. m_MultiplayerProfileCounter indexes the profile whose turn it is.
    /// </summary>
    private static List<string> m_MultiplayerProfiles = new List<string>();
    private static int m_MultiplayerProfileCounter = 0;
    /// <summary>
    /// One result per profile ID for the current round. SetMultiplayerCurrentScore fills it, and
    /// SetupForFirstMultiplayerProfile clears it at the start of a round.
    /// </summary>
    private static Dictionary<string, GAMERESULT> m_MultiplayerCurrentResults = new Dictionary<string, GAMERESULT>();
    /// <summary>
    /// Placement points per profile ID across rounds. SetupMultiplayerList creates every key with
    /// 0, and SetMultiplayerCumulativeScores depends on that, because += on a missing Dictionary
    /// key throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<string, uint> m_MultiplayerCumulativeResults = new Dictionary<string, uint>();

    /// <summary>
    /// The instance that survived Awake's duplicate check. Coroutines started from static methods,
    /// and the TiltSmoothing fallback, go through it.
    /// </summary>
    private static PERSISTANTCONTROL sInstance = null;
    /// <summary>
    /// Product ID of the purchase in progress. It is set in BeginInAppPurchase and cleared to empty
    /// once LoadingScreenSceneDone has handled the IAP load.
    /// </summary>
    public static string CurrentRequestIAP_ID {
        get { return m_IAPProductID; }
    }
    public bool bForceDeviceClass = false;
    public DEVICECLASS eForceDeviceClass;
    private static string m_IAPProductID = null;
    /// <summary>
    /// These private name and ID properties log an error when the database is missing. The public
    /// Get* methods below return the same empty string without logging.
    /// </summary>
    private static string m_CurrentPlayerName {
        get {
            if (m_LADatabase != null) {
                return m_LADatabase.GetCurrentProfileName();
            }
            Debug.LogError("m_LADatabase is null!");
            return string.Empty;
        }
    }
    private static string m_CurrentProfileID {
        get {
            if (m_LADatabase != null) {
                return m_LADatabase.GetCurrentProfileID();
            }
            Debug.LogError("m_LADatabase is null!");
            return string.Empty;
        }
    }
    private static string m_MainPlayerName {
        get {
            if (m_LADatabase != null) {
                return m_LADatabase.GetMainProfileName();
            }
            Debug.LogError("m_LADatabase is null!");
            return string.Empty;
        }
    }
    private static string m_MainProfileID {
        get {
            if (m_LADatabase != null) {
                return m_LADatabase.GetMainProfileID();
            }
            Debug.LogError("m_LADatabase is null!");
            return string.Empty;
        }
    }
    public static DEVICECLASS DeviceClass {
        get { return m_DeviceClass; }
    }

    /// <summary>
    /// The object tagged LevelDetails, found in Awake, which carries the per-game levelling
    /// components. GetScoringForGame generates a fallback table when it is missing, while
    /// GetGameLevellingData uses it unchecked.
    /// </summary>
    private static GameObject m_LevellingGO = null;
	
	/// <summary>
	/// Indexes m_GameSetups, so it fails if Awake has not built the table.
	/// </summary>
	public static string GetCurrentGameSceneName() { return m_GameSetups[ (int)m_GameSelection ].MainScene; }
	public static bool IsMainProfileDataReady() { return m_bMainProfileDataReady; }
	
	/// <summary>
	/// Does nothing when the database is missing, unlike CreateMainProfile, CreateGuestProfile and
	/// DeleteProfile, which throw.
	/// </summary>
	public static void EditProfileName(string id, string newName) {
		if (m_LADatabase != null) {
			m_LADatabase.RegisterNewProfileName(id, newName);
		}
	}
	
	public static string GetCurrentPlayerName() {
		if (m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfileName();
		}
		return string.Empty;
	}
	
	public static string GetCurrentProfileID() {
		if (m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfileID();
		}
		return string.Empty;
	}
	
	public static string GetMainPlayerName() {
		if (m_LADatabase != null) {
			return m_LADatabase.GetMainProfileName();
		}
		return string.Empty;
	}
	
	public static string GetMainProfileID() {
		if (m_LADatabase != null) {
			return m_LADatabase.GetMainProfileID();
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Returns null until the main profile is ready, so callers must check the result.
	/// </summary>
	public static UNLOCKDATA GetCurrentUnlockData() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentUnlockData();
		}
		return null;
	}
	
	/// <summary>
	/// TotalGamePlayTime is indexed by game type, so each game keeps its own play-time total.
	/// </summary>
	public static uint GetCurrentPlayTime(GAMETYPE gt) {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalGamePlayTime[gt];
		}
		return 0;
	}
	
	/// <summary>
	/// First flushes the time since m_AppStart into the database through DoDataRecordAppTime, so
	/// the returned total includes the running session up to this moment.
	/// </summary>
	public static float GetCurrentAppTime() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			DoDataRecordAppTime();
			return m_LADatabase.GetCurrentProfile().TotalAppRunTime;
		}
		return 0;
	}
	
	/// <summary>
	/// Each stat getter from here on reads one running total from the current profile and returns 0
	/// before the main profile is ready.
	/// </summary>
	public static ulong GetCurrentTotalScore() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
            return m_LADatabase.GetCurrentProfile().TotalScoreEarned;
		}
		return 0;
	}
	
	public static uint GetCurrentBalloonModels() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalBalloonModels;
		}
		return 0;
	}
	
	public static uint GetCurrentBalloonReleases() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalBalloonsReleased;
		}
		return 0;
	}
	
	public static uint GetCurrentTeeterTricks() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalTeeterTricks;
		}
		return 0;
	}
	
	public static uint GetCurrentPiesThrown() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalPiesThrown;
		}
		return 0;
	}
	
	public static uint GetCurrentClownsHit() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalClownsHit;
		}
		return 0;
	}
	
	public static uint GetCurrentPerfectDives() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalPerfectHighDives;
		}
		return 0;
	}
	
	public static uint GetCurrentTrapezeTricks() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalTrapezeTricks;
		}
		return 0;
	}
	
	public static uint GetCurrentJugglingTricks() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalJugglingTricks;
		}
		return 0;
	}
	
	public static uint GetCurrentGlobeTricks() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalGlobeTricks;
		}
		return 0;
	}
	
	public static uint GetCurrentGlobeFalls() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalGlobeFalls;
		}
		return 0;
	}
	
	public static float GetCurrentGlobeDistance() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalGlobeDistance;
		}
		return 0;
	}
	
	public static uint GetCurrentTigerTricks() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalTigerTricks;
		}
		return 0;
	}
	
	public static uint GetCurrentTigerFeeds() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalTigerFeeds;
		}
		return 0;
	}
	
	public static uint GetCurrentTigersBored() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalTigersBored;
		}
		return 0;
	}
	
	public static float GetCurrentPlateSpinTime() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalPlateSpinTime;
		}
		return 0;
	}
	
	public static uint GetCurrentPlatesSmashed() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalPlatesSmashed;
		}
		return 0;
	}
	
	public static uint GetCurrentKnivesThrown() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalKnivesThrown;
		}
		return 0;
	}
	
	public static uint GetCurrentBallonsBurst() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().TotalBalloonsBurst;
		}
		return 0;
	}
	/// <summary>
	/// Rechecks every lock on the current profile's unlock data; it does nothing before the main
	/// profile is ready.
	/// </summary>
	public static void CheckCurrentProfileLocks() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
            m_LADatabase.GetCurrentUnlockData().CheckAllLocks(true, true);
		}
	}
	
	/// <summary>
	/// The flag is stored per game, keyed by the current selection from GetGame, so set the game
	/// before reading or writing it.
	/// </summary>
	public static  bool GetSeenInstructions() {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetCurrentProfile().InstructionsSeen[GetGame()];
		}
		return false;
	}
	
	public static  void SetSeenInstructions(bool bSeen=true) {
		if (m_bMainProfileDataReady && m_LADatabase != null) {
			m_LADatabase.GetCurrentProfile().InstructionsSeen[GetGame()] = bSeen;
		}
	}
	
	/// <summary>
	/// Stored on the current profile. Reads return 0.5 before the profile is ready, and writes are
	/// dropped then.
	/// </summary>
	public static float TiltSensitivity {
		get {
			if (m_bMainProfileDataReady && m_LADatabase != null) {
				return m_LADatabase.GetCurrentProfile().TiltSensitivity;
			}
			return 0.5f;
		}
		set {
			if (m_bMainProfileDataReady && m_LADatabase != null) {
				m_LADatabase.GetCurrentProfile().TiltSensitivity = value;
			}
		}
	}

    /// <summary>
    /// Before the profile is ready, the value is derived from the live AccelerometerFilter: with
    /// the filter at 0.8 it returns 0.65 + 0.33 * 0.8 = 0.914. It returns 0.5 only when no instance
    /// exists.
    /// </summary>
    public static float TiltSmoothing {
        get {
            if (m_bMainProfileDataReady && m_LADatabase != null) {
                return m_LADatabase.GetCurrentProfile().TiltSmoothing;
            }
            if (sInstance) {
                const float rr = TiltSmoothMax - TiltSmoothMin;
                return TiltSmoothMin + rr * sInstance.AccelerometerFilter;
            }
            return 0.5f;
        }
        // Clamps to 0..1 and stores that on the profile; the same clamped value is mapped onto
        // AccelerometerFilter. The two writes are independent, so the filter changes even before
        // the profile is ready: for example, 0.5 gives 0.65 + 0.33 * 0.5 = 0.815.
        set {
            if (m_bMainProfileDataReady && m_LADatabase != null) {
                m_LADatabase.GetCurrentProfile().TiltSmoothing = Mathf.Clamp01(value);
            }
            if (sInstance) {
                sInstance.AccelerometerFilter = Mathf.Lerp(TiltSmoothMin, TiltSmoothMax, Mathf.Clamp01(value));
            }
        }
    }
	
	/// <summary>
	/// TiltInvertX and TiltInvertY live on the current profile, read false before it is ready and
	/// ignore writes then.
	/// </summary>
	public static bool TiltInvertX {
		get {
			if (m_bMainProfileDataReady && m_LADatabase != null) {
				return m_LADatabase.GetCurrentProfile().TiltInvertX;
			}
			return false;
		}
		set {
			if (m_bMainProfileDataReady && m_LADatabase != null) {
				m_LADatabase.GetCurrentProfile().TiltInvertX = value;
			}
		}
	}

	public static bool TiltInvertY {
		get {
			if (m_bMainProfileDataReady && m_LADatabase != null) {
				return m_LADatabase.GetCurrentProfile().TiltInvertY;
			}
			return false;
		}
		set {
			if (m_bMainProfileDataReady && m_LADatabase != null) {
				m_LADatabase.GetCurrentProfile().TiltInvertY = value;
			}
		}
	}

	/// <summary>
	/// Stored on the main profile rather than the current one, so a guest's turn uses the main
	/// player's calibration. The default is the unit vector along (-0.7, 0, -0.7), about (-0.707,
	/// 0, -0.707).
	/// </summary>
	public static Vector3 TiltCalibration {
		get {
			if (m_bMainProfileDataReady && m_LADatabase != null) {
				return m_LADatabase.GetMainProfile().TiltCalibration;
			}
			return new Vector3(-0.7f, 0.0f, -0.7f).normalized;
		}
		set {
			if (m_bMainProfileDataReady && m_LADatabase != null) {
				AndroidDebugLog2("Tilt Calibration Set To: " + value);
				m_LADatabase.GetMainProfile().TiltCalibration = value;
			}
		}
	}
	void Awake()
	{
		// Update treats a time scale of 0 as paused, so a fresh instance starts unpaused.
		Time.timeScale=1.0f;
		sm_PopupMessagePrefab=m_PopupMessagePrefab;
		// Maps the processor count to a device class: 2 gives T20, 4 gives T30, any count above 4
		// gives HIGHER, and 0, 1 or 3 give UNKNOWN.
		int nVal=System.Environment.ProcessorCount;
		switch(nVal)
		{
		case 0:
		case 1:
		case 3:
			m_DeviceClass=DEVICECLASS.UNKNOWN;
			break;
		case 2:
			m_DeviceClass=DEVICECLASS.T20;
			break;
		case 4:
			m_DeviceClass=DEVICECLASS.T30;
			break;
		default:
			m_DeviceClass=DEVICECLASS.HIGHER;
			break;
		}
		// Raised before the duplicate check, so an instance that is about to destroy itself still
		// notifies the receivers registered in the static list.
		ExecuteEvent(LAEVENTTYPE.EVNT_TEGRASWITCH);
		m_DeviceClassReady=true;
		// Naming and tagging this object first makes it count itself in the search below. Any
		// count other than one means an earlier persistent instance exists, so this copy is
		// destroyed and none of the setup below runs.
		name="PersistantControls";
		tag="PersistantControl";
		if(GameObject.FindGameObjectsWithTag("PersistantControl").Length != 1)
		{
			Destroy(gameObject);
			return;
		}
		sInstance=this;
        // One GAMESETUP per game, each marked FirstRun, before the scene names are filled in.
        m_GameSetups = new GAMESETUP[(int)GAMETYPE.GAME_NUMGAMES];
        for( int i = 0; i < (int)GAMETYPE.GAME_NUMGAMES; ++i ) {
            m_GameSetups[i] = new GAMESETUP();
            m_GameSetups[i].FirstRun = true;
        }
        // These names are passed to Application.LoadLevel by LoadSelectedGame, so each must match
        // a scene included in the build.
        m_GameSetups[(int)GAMETYPE.GAME_KNIFETHROW].MainScene= @"s_KnifeThrow_game_mobile";
        m_GameSetups[(int)GAMETYPE.GAME_CLOWNINGAROUND].MainScene= @"s_ClowningAround_mobile";
        m_GameSetups[(int)GAMETYPE.GAME_PLATESPIN].MainScene= @"s_PlateSpinning_mobile";
        m_GameSetups[(int)GAMETYPE.GAME_HIGHDIVE].MainScene= @"s_StuntHighDive_mobile";
        m_GameSetups[(int)GAMETYPE.GAME_JUGGLING].MainScene= @"s_Juggling_mobile";
        m_GameSetups[(int)GAMETYPE.GAME_TEETERBOARD].MainScene= @"s_TeeterBoard_game_mobile";
        m_GameSetups[(int)GAMETYPE.GAME_TRAPEZE].MainScene= @"s_Trapeze_game_mobile";
        m_GameSetups[(int)GAMETYPE.GAME_TIGERTRAINING].MainScene= @"s_TigerTraining_mobile";
        m_GameSetups[(int)GAMETYPE.GAME_BALLOONMODELLING].MainScene= @"s_BalloonModelling_mobile";
        m_GameSetups[(int)GAMETYPE.GAME_ROLLINGGLOBE].MainScene= @"s_RollingGlobe_mobile";

        // The inspector debug values become the starting difficulty and level.
        m_SelectedDifficulty = DebugDefaultDifficulty;
        m_SelectedLevel = DebugDefaultLevel;
		
		// Selects the first game, in enum order, that TYPELOOKUP reports as bundled free. If there
		// is none, the selection keeps its earlier value. Start may later replace it with the last
		// game played.
		for(GAMETYPE i=GAMETYPE.GAME_KNIFETHROW;(int)i<(int)GAMETYPE.GAME_NUMGAMES;++i)
		{
			if(TYPELOOKUP.IsGameBundledFree(i))
			{
				m_GameSelection=i;
				break;
			}
		}
		m_MenuStartState = FRONTENDCONTROLLER.MenuState.INTRO;
		// FindGameObjectWithTag returns null when no object has the tag; GetScoringForGame handles
		// that case, while GetGameLevellingData does not.
		m_LevellingGO = GameObject.FindGameObjectWithTag("LevelDetails");
		// The database must exist and be initialised before EnumerateProfiles below and before
		// Start calls SetupForMainProfile.
		m_LADatabase=new LADATABASE();			
		m_LADatabase.Init();

		AndroidDebugLog("Creating OpenFeint!");
		m_OpenFeint=new OpenFeintFacade();
		// Init is called only when the facade reports that it is not yet initialised.
		if(!m_OpenFeint.isInitialized())
		{
			AndroidDebugLog("OpenFeint Initialisation!");
			m_OpenFeint.Init(OF_ClientAppName, OF_ProductKey, OF_ProductSecret, OF_ClientAppID);
		}
		OPENFEINTIDS.Setup();
		{
			// A failure here shows two messages but does not stop startup. The flag it sets later
			// gates restores and purchases.
			m_bIAPSupported=RRInappBillingPluginKit.InitInAppBillingSupport();
			AndroidDebugLog2("Billing Support Returned "+m_bIAPSupported);
			if(!m_bIAPSupported) {
				NicelyFittedFrontendGameMessage("In-App Purchases are disabled.", 3.0f);
				NicelyFittedFrontendGameMessage("Please Setup Your Market Place.", 5.0f);
			} 
		}
		m_LADatabase.EnumerateProfiles(true);
		// Keeps this object, and the static state it set up, alive across Application.LoadLevel
		// calls.
		DontDestroyOnLoad(gameObject);
	}
	/// <summary>
	/// Without billing support it only shows messages. With the main profile ready, it first
	/// revokes "game_full" locally through CancelPurchase and then asks the store to restore; the
	/// purchase callbacks grant the product again when the store reports it. Nothing happens when
	/// the profile is not ready.
	/// </summary>
	public static void RestorePurchaseDatabase()	{
		AndroidDebugLog("RestorePurchaseDatabase");
		if(!m_bIAPSupported) {
			NicelyFittedFrontendGameMessage("Cannot Restore Purchases.", 3.0f);
			NicelyFittedFrontendGameMessage("Please Setup Your Market Place.", 5.0f);
			return;
		}
		if(m_LADatabase != null && m_bMainProfileDataReady) {
			CancelPurchase("game_full");
			AndroidDebugLog("RestorePurchaseDatabase: Requesting purchase info from server");
			if(RRInappBillingPluginKit.RestorePurchases())
			{
				NicelyFittedFrontendGameMessage("Your Purchases are being requested.", 3.0f);
			}
			else
			{
				NicelyFittedFrontendGameMessage("Error Restoring Purchases.", 3.0f);
				NicelyFittedFrontendGameMessage("Please Setup Your Market Place.", 5.0f);
			}
		}
	}
	/// <summary>
	/// Reconciles "game_full" between the plugin's purchase count and the profile. A count of 0 or
	/// less with a local record revokes it and tells the user; a count of 1 or more without a local
	/// record grants it through OnPurchaseSuccessful. Start calls this only after the main profile
	/// is ready, which IsProductPurchased needs.
	/// </summary>
	private void CheckPurchasesWithDatabase(){
		string fullProdID="game_full";
		int nPurchased=RRInappBillingPluginKit.IsProductPurchased(fullProdID);
		AndroidDebugLog(TYPELOOKUP.InAppPurchaseDescription(fullProdID)+" purchased "+nPurchased+" times");
		if(nPurchased<=0) // NOT AVAILABLE
		{
			if(IsProductPurchased(fullProdID)==true)
			{
				CancelPurchase(fullProdID);
				NicelyFittedFrontendGameMessage("The purchase of "+TYPELOOKUP.InAppPurchaseDescription(fullProdID)+" was cancelled by Android Market.", 4.0f);
			}	
		}else if(nPurchased>=1){ // ONLY 1 TIME SUPPORTED ANYWAY...
			if(IsProductPurchased(fullProdID)==false)
			{
				OnPurchaseSuccessful(fullProdID);
			}
		}
	}
	void Start()
	{
		// Baselines for realDelta, for the pause toggle and for app-time accounting.
		lastRealTime=Time.realtimeSinceStartup;
		m_bAppPaused=false;
		m_AppStart=DateTime.Now;
		// Polls once per frame until ProcessLevellingDataMemory hands over data.
		StartCoroutine(WaitForAndInstallLevellingData());
		// Stays false if SetupForMainProfile fails; then only CreateMainProfile can set it later.
		m_bMainProfileDataReady=false;
		if(m_LADatabase.SetupForMainProfile())
		{
			m_bMainProfileDataReady=true;
			AndroidDebugLog("Loaded Main Profile: "+m_MainPlayerName+" ("+m_MainProfileID+")");
			// The restore runs first and clears "game_full" locally; the reconcile right after
			// re-grants it at once if the plugin already counts it as purchased.
			if(RRInappBillingPluginKit.NeedPurchaseRestore()) {
				AndroidDebugLog("Need Purchase Restore!");
				RestorePurchaseDatabase();
			}
			CheckPurchasesWithDatabase();
			// The main profile's last game replaces the free default chosen in Awake.
			m_GameSelection=m_LADatabase.GetMainProfile().LastGamePlayed;
		}
        TOUCHINPUT.RegisterTapCallback(OnTap);
		ASSETVERSIONING.Initialise();
	}
    void OnTap(Vector2 pos)
    {
        float x = pos.x / Screen.width;
        float y = pos.y / Screen.height;
    }
	/// <summary>
	/// Flipped on each OnApplicationPause call rather than read from an argument, so it depends on
	/// pause and resume calls alternating from an unpaused start.
	/// </summary>
	private static bool m_bAppPaused=false;
	/// <summary>
	/// The handlers are static, and OnDisable removes each one added here, so subscriptions stay
	/// matched with enable and disable.
	/// </summary>
	void OnEnable() {
		lastRealTime = Time.realtimeSinceStartup;
		RRInappBillingCallback.purchaseSuccessful+=OnPurchaseSuccessful;
		RRInappBillingCallback.purchaseFailed+=OnPurchaseFailed;
		RRInappBillingCallback.purchaseCancelled+=OnPurchaseCancelled;
		RRInappBillingCallback.purchaseUserCancelled+=OnPurchaseUserCancelled;
		RRInappBillingCallback.purchaseRefunded+=OnPurchaseRefunded;
		RRInappBillingCallback.purchaseRequested+=OnPurchaseRequested;
		RRInappBillingCallback.purchaseRestoreResponse+=OnPurchaseRestoreResponse;
	}
	void OnDisable() {
		RRInappBillingCallback.purchaseSuccessful-=OnPurchaseSuccessful;
		RRInappBillingCallback.purchaseFailed-=OnPurchaseFailed;
		RRInappBillingCallback.purchaseCancelled-=OnPurchaseCancelled;
		RRInappBillingCallback.purchaseUserCancelled-=OnPurchaseUserCancelled;
		RRInappBillingCallback.purchaseRefunded-=OnPurchaseRefunded;
		RRInappBillingCallback.purchaseRequested-=OnPurchaseRequested;
		RRInappBillingCallback.purchaseRestoreResponse-=OnPurchaseRestoreResponse;
	}
	/// <summary>
	/// After checking the ID, it records the response in PurchaseResponses, which
	/// OnPurchaseRequested checks. It adds the product to ProfilePurchases at most once, then
	/// resets and rechecks the IAP lock range so that unlocks follow the new purchase list, and
	/// raises EVNT_IAPUPDATE.
	/// </summary>
	private static void OnPurchaseSuccessful(string productID) {
        AndroidDebugLog("OnPurchaseSuccessful: "+productID);	
		if(!TYPELOOKUP.IsValidInAppPurchase(productID))
		{
			AndroidDebugLog("Invalid IAP ID: "+productID);
			return;
		}
		if(m_LADatabase != null && m_bMainProfileDataReady) {
			// Added on every call, duplicates included. LoadingScreenSceneDone removes every copy
			// before the next buy of the same product.
			m_LADatabase.GetMainProfile().PurchaseResponses.Add(productID);
			if(!m_LADatabase.GetMainProfile().ProfilePurchases.Contains(productID)) {
				m_LADatabase.GetMainProfile().ProfilePurchases.Add(productID);
			}
			// Reset & Check IAP locks
			m_LADatabase.GetCurrentUnlockData().ResetIAPLockRange();
			m_LADatabase.GetCurrentUnlockData().CheckIAPLockRange();
			ExecuteEvent(LAEVENTTYPE.EVNT_IAPUPDATE, productID);
			NicelyFittedFrontendGameMessage("Purchased "+TYPELOOKUP.InAppPurchaseDescription(productID)+" Successfully.", 4.0f);
		} else {
			NicelyFittedFrontendGameMessage("Error: Profile not loaded when purchasing product.", 4.0f);
		}
	}
	/// <summary>
	/// The failed, cancelled, refunded and user-cancelled handlers share one pattern: check the ID,
	/// record the response, revoke the product locally through CancelPurchase, then show a message.
	/// The message describes the first space-separated token of the ID; Split returns the whole
	/// string when there is no space.
	/// </summary>
	private static void OnPurchaseFailed(string productID) {
		AndroidDebugLog("OnPurchaseFailed: "+productID);	
		if(!TYPELOOKUP.IsValidInAppPurchase(productID))
		{
			AndroidDebugLog("Invalid IAP ID: "+productID);
			return;
		}
		if(m_LADatabase != null && m_bMainProfileDataReady) {
			m_LADatabase.GetMainProfile().PurchaseResponses.Add(productID);
			CancelPurchase(productID);
		}
		NicelyFittedFrontendGameMessage("The "+TYPELOOKUP.InAppPurchaseDescription(productID.Split(' ')[0])+" purchase failed.", 4.0f);
		NicelyFittedFrontendGameMessage("Please check your internet connection.", 4.0f);
	}
	/// <summary>
	/// Only informs the user; the products themselves arrive through the other purchase callbacks.
	/// </summary>
	private static void OnPurchaseRestoreResponse(bool bSuccess) {
		AndroidDebugLog("OnPurchaseRestoreResponse: "+bSuccess);
		if(bSuccess) {
			NicelyFittedFrontendGameMessage("Purchases requested sent successfully, awaiting Android Market messages.", 3f);
		}else
		{
			NicelyFittedFrontendGameMessage("The purchase request failed.", 3f);
			NicelyFittedFrontendGameMessage("Please check your internet connection and restart the app.", 3f);
		}
	}
	private static void OnPurchaseCancelled(string productID) {
		AndroidDebugLog("OnPurchaseCancelled: "+productID);
		if(!TYPELOOKUP.IsValidInAppPurchase(productID))
		{
			AndroidDebugLog("Invalid IAP ID: "+productID);
			return;
		}
		if(m_LADatabase != null && m_bMainProfileDataReady) {
			m_LADatabase.GetMainProfile().PurchaseResponses.Add(productID);
			CancelPurchase(productID);
		}
		NicelyFittedFrontendGameMessage("The "+TYPELOOKUP.InAppPurchaseDescription(productID.Split(' ')[0])+" purchase was cancelled by Android Market.", 4.0f);
		NicelyFittedFrontendGameMessage("Please check your Android Market payment details.", 4.0f);
	}
	private static void OnPurchaseRefunded(string productID) {
		AndroidDebugLog("OnPurchaseRefunded: "+productID);
		if(!TYPELOOKUP.IsValidInAppPurchase(productID))
		{
			AndroidDebugLog("Invalid IAP ID: "+productID);
			return;
		}
		if(m_LADatabase != null && m_bMainProfileDataReady) {
			m_LADatabase.GetMainProfile().PurchaseResponses.Add(productID);
			CancelPurchase(productID);
		}
		NicelyFittedFrontendGameMessage("Your "+TYPELOOKUP.InAppPurchaseDescription(productID.Split(' ')[0])+" purchase was refunded.", 4.0f);
	}
	private static void OnPurchaseUserCancelled(string productID) {
		AndroidDebugLog("OnPurchaseUserCancelled: "+productID);
		if(!TYPELOOKUP.IsValidInAppPurchase(productID))
		{
			AndroidDebugLog("Invalid IAP ID: "+productID);
			return;
		}
		if(m_LADatabase != null && m_bMainProfileDataReady) {
			m_LADatabase.GetMainProfile().PurchaseResponses.Add(productID);
			CancelPurchase(productID);
		}
		NicelyFittedFrontendGameMessage("You cancelled the "+TYPELOOKUP.InAppPurchaseDescription(productID.Split(' ')[0])+" purchase.", 4.0f);
	}
	/// <summary>
	/// If no response is recorded yet for this product, every game that is not bundled free gets
	/// UnlockNow(true) followed by TempUnlock, and EVNT_IAPUPDATE is raised. The later response
	/// handlers reset and recheck the IAP lock range. Nothing happens before the profile is ready.
	/// </summary>
	private static void OnPurchaseRequested(string productID) {
        AndroidDebugLog("OnPurchaseRequested: "+productID);
		if(!TYPELOOKUP.IsValidInAppPurchase(productID))
		{
			AndroidDebugLog("Invalid IAP ID: "+productID);
			return;
		}
		if(m_LADatabase != null && m_bMainProfileDataReady) {
			bool responseReceived = m_LADatabase.GetMainProfile().PurchaseResponses.Contains(productID);
			if(responseReceived==false) {
				// GRANT TEMP PERMISSION TO PLAY GAMES
				for(GAMETYPE gt=GAMETYPE.GAME_KNIFETHROW;(int)gt<(int)GAMETYPE.GAME_NUMGAMES;++gt) {
					if(!TYPELOOKUP.IsGameBundledFree(gt)) {
						m_LADatabase.GetCurrentUnlockData().m_GamesUnlocked[gt].UnlockNow(true);
						m_LADatabase.GetCurrentUnlockData().m_GamesUnlocked[gt].TempUnlock();
					}
				}
				ExecuteEvent(LAEVENTTYPE.EVNT_IAPUPDATE, productID);
			}
		}
	}
	/// <summary>
	/// Removes the product from the main profile, resets and rechecks the IAP lock range, raises
	/// EVNT_IAPUPDATE, and then moves the player away from a game this product covered. Nothing
	/// happens before the profile is ready.
	/// </summary>
	private static void CancelPurchase(string productID) {
		if(!TYPELOOKUP.IsValidInAppPurchase(productID))
		{
			AndroidDebugLog("Invalid IAP ID: "+productID);
			return;
		}
		if(m_LADatabase != null && m_bMainProfileDataReady) {
			m_LADatabase.GetMainProfile().CancelPurchase(productID);
			// Reset & Check IAP locks
			m_LADatabase.GetCurrentUnlockData().ResetIAPLockRange();
			m_LADatabase.GetCurrentUnlockData().CheckIAPLockRange();
			ExecuteEvent(LAEVENTTYPE.EVNT_IAPUPDATE, productID);
			BootGameStateIfCancelled(productID);
		}
	}
	/// <summary>
	/// Acts only when the selected game is not free and this product is that game's product. In a
	/// game, it ends the game and returns to the main menu. In the frontend, it redirects states
	/// that belong to a chosen game to DISCIPLINESELECT through m_NextState and leaves other states
	/// alone.
	/// </summary>
	private static void BootGameStateIfCancelled(string productID) {
		if(!TYPELOOKUP.IsValidInAppPurchase(productID))
		{
			AndroidDebugLog("Invalid IAP ID: "+productID);
			return;
		}
		if(!TYPELOOKUP.IsGameBundledFree(GetGame()) && productID.Equals(TYPELOOKUP.InAppPurchaseProductID(GetGame()))) {
			AndroidDebugLog("gameproduct is selected!");
			if(m_InGameNow) {
				AndroidDebugLog("CancelGame!");
				CancelGame();
				// Set after CancelGame, overriding the state CancelGame restored, so the player
				// lands on the main menu.
				PERSISTANTCONTROL.m_MenuStartState = FRONTENDCONTROLLER.MenuState.MAINMENU;
			}else {
				AndroidDebugLog("Move menu!!");
				GameObject fecGO=GameObject.Find("Pref_Controller");
				if(fecGO) {
					FRONTENDCONTROLLER fec=fecGO.GetComponent("FRONTENDCONTROLLER") as FRONTENDCONTROLLER;
					if(fec) {
						switch(fec.m_State) {
							case FRONTENDCONTROLLER.MenuState.DIFFICULTYSELECT:
							case FRONTENDCONTROLLER.MenuState.LEVELSELECT:
							case FRONTENDCONTROLLER.MenuState.RESULTS:
							case FRONTENDCONTROLLER.MenuState.MULTIPLAYER_RESULTS:
							case FRONTENDCONTROLLER.MenuState.DOWNLOAD_PROGRESS:
							case FRONTENDCONTROLLER.MenuState.MULTIPLAYER_TOTALS:
							fec.m_NextState=FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT;
							break;
						}
					}
				}
			}
		}
	}
    /// <summary>
    /// Records the frontend's current state to come back to, or MAINMENU when there is no
    /// controller, then stores the product and starts the loading screen. BuyProduct itself is
    /// called later, in LoadingScreenSceneDone. Unlike LaunchOpenFeintDashboard, this keeps an
    /// INTRO state as it is.
    /// </summary>
    public static void BeginInAppPurchase(string productID) {
		if(!TYPELOOKUP.IsValidInAppPurchase(productID))
		{
			AndroidDebugLog("Invalid IAP ID: "+productID);
			return;
		}
		GameObject fecGO=GameObject.Find("Pref_Controller");
		FRONTENDCONTROLLER fec=null;
		if(fecGO!=null) {
			fec=fecGO.GetComponent("FRONTENDCONTROLLER") as FRONTENDCONTROLLER;
		}
		if(fec!=null) {
			PERSISTANTCONTROL.m_MenuStartState=fec.m_State;
		}else {
			PERSISTANTCONTROL.m_MenuStartState=FRONTENDCONTROLLER.MenuState.MAINMENU;
		}
        m_LoadType = LOADTYPE.LOAD_IAP;
        m_IAPProductID = productID;
        LOADINGSCREEN.StartLoadingIAP(LoadLoadingScreenScene);

    }
    /// <summary>
    /// "free" always counts as purchased once it passes validation. Other products are looked up in
    /// the main profile's ProfilePurchases, and the result is false before the profile is ready.
    /// </summary>
    public static bool IsProductPurchased(string productID) {
		if(!TYPELOOKUP.IsValidInAppPurchase(productID))
		{
			AndroidDebugLog("IsProductPurchased Invalid IAP ID: "+productID);
			return false;
		}
		if(productID.Equals("free"))
			return true;
		if(m_LADatabase!=null && m_bMainProfileDataReady){
			return m_LADatabase.GetMainProfile().ProfilePurchases.Contains(productID);
		}else {
			return false;
		}
	}
	/// <summary>
	/// App time is flushed before the database gets its quit call, and the static handles are then
	/// set to null, so later static calls take their no-database paths.
	/// </summary>
	void OnApplicationQuit() {
		DoDataRecordAppTime();
		if(m_LADatabase!=null) {
			m_LADatabase.OnApplicationQuit(true);
			m_LADatabase=null;
		}
		if(m_OpenFeint!=null) {
			m_OpenFeint.Dispose();
			m_OpenFeint=null;
		}
	}
	/// <summary>
	/// LateUpdate turns this into DoKillNextFrame, so GestureVisualisation objects are destroyed
	/// one LateUpdate later than the request.
	/// </summary>
	private bool KillFingerVisualisations=false;
	
	/// <summary>
	/// Set on pause so that Update resets lastRealTime and the paused interval does not show up as
	/// one large realDelta.
	/// </summary>
	bool bPauseKilledTime=false;
	/// <summary>
	/// On pause it flushes app time and lets the database save. On resume it restarts m_AppStart,
	/// so time spent paused is not counted. It pauses a running game unless a load is in progress,
	/// and it sets m_bHasHadVideoPause, which VideoPlaybackCoroutine waits for.
	/// </summary>
	void OnApplicationPause() {
		bPauseKilledTime=true;
		AndroidDebugLog("OnApplicationPause!");
		m_bAppPaused = !m_bAppPaused;
		if(m_bMainProfileDataReady) {
			if(m_bAppPaused) {
				DoDataRecordAppTime();
			}else {
				m_AppStart = DateTime.Now;
			}
			if(m_LADatabase!=null && m_bAppPaused)
				m_LADatabase.OnApplicationPause(true);
		}
		if (m_InGameNow && !LOADINGSCREEN.IsLoading) {
			PAUSE_GAME.Pause ();
		}
		m_bHasHadVideoPause=true;
	}
    /// <summary>
    /// LoadSelectedGame and LoadFrontend clear this before Application.LoadLevel, and
    /// OnLevelWasLoaded sets it; both coroutines poll it.
    /// </summary>
    bool m_bLevelWasLoaded = false;
	void OnLevelWasLoaded(int level) {
		m_bLevelWasLoaded = true;		
		// The database is told about a level load only when the loading screen scene arrives.
		if(m_LADatabase != null && Application.loadedLevelName == LoadingScreenScene)
			m_LADatabase.OnLevelWasLoaded(level, true);
	}
    /// <summary>
    /// Builds a list from a fresh GAMERESULT per non-null round result and sorts it by TotalScore,
    /// highest first. Ties compare as equal, and List.Sort is not stable, so tied players have no
    /// fixed order.
    /// </summary>
    public static void GetSortedProfileScores(out List<GAMERESULT> sortedList) {
		sortedList = new List<GAMERESULT>();
		GAMERESULT tmpGR=null;
		foreach(string val in m_MultiplayerCurrentResults.Keys) {
			if(m_MultiplayerCurrentResults[val]!=null) {
				tmpGR=LADATABASE.AllocGameResult( m_MultiplayerCurrentResults[val].Game );
				tmpGR.Copy( m_MultiplayerCurrentResults[val] );
				sortedList.Add( tmpGR );
			}
		}
		sortedList.Sort(
			delegate( GAMERESULT a, GAMERESULT b ) {
				if(a.TotalScore == b.TotalScore ) {
					return 0;
				}else if(a.TotalScore > b.TotalScore) {
					return -1;
				}else {
					return 1;
				}
			} );
	}
	/// <summary>
	/// Pairs each profile's name with its cumulative points and sorts by points, highest first,
	/// with ties in no fixed order.
	/// </summary>
	public static void GetMultiplayerCumulativeScore(out List<MULTIPLAYERGAMERESULT> sortedList) {
		sortedList=new List<MULTIPLAYERGAMERESULT>();
		MULTIPLAYERGAMERESULT result;
		foreach(string val in m_MultiplayerCumulativeResults.Keys) {
			result = new MULTIPLAYERGAMERESULT();
			result.Player = GetProfileNameFromID(val);
			result.Score = m_MultiplayerCumulativeResults[val];
			sortedList.Add(result);
		}
		sortedList.Sort(
			delegate( MULTIPLAYERGAMERESULT a, MULTIPLAYERGAMERESULT b ) {
				if(a.Score == b.Score) {
					return 0;
				}else if(a.Score > b.Score) {
					return -1;
				}else {
					return 1;
				}
			} );
	}
	/// <summary>
	/// Awards placement points: with N players, first place gets N, second N - 1, and so on. The
	/// award is recomputed only when the score drops below the one before, so tied players share
	/// the higher award, and a score of 0 earns 0. For example, 3 players scoring 500, 500 and 200
	/// get 3, 3 and 1.
	/// </summary>
	public static void SetMultiplayerCumulativeScores() {
		List<GAMERESULT> sortedList;
		GetSortedProfileScores(out sortedList);
		int place=0;
		uint _numPlayers=(uint)(m_MultiplayerProfiles.Count);
		uint award=0;
		// Starts above any normal score so that the first result always computes an award.
		uint prev=0x7FFFFFFF;
		foreach(GAMERESULT result in sortedList) {
			if(result.TotalScore < prev ) {
				if(result.TotalScore > 0) {
					award = (uint)Mathf.Max((int)((long)_numPlayers - (long)place), 0);
				}else {
					award = 0;
				}
			}
			m_MultiplayerCumulativeResults[result.PlayerID] += award;
			prev=result.TotalScore;
			place++;
		}
	}
	/// <summary>
	/// Records the round's average under the main profile: the sum of all current scores divided by
	/// their count with integer division, so 450 + 300 + 200 = 950 becomes 316. The average is
	/// rated and registered as an average play attempt.
	/// </summary>
	private static void SetMultiplayerMainProfileScore() {
        if (m_LADatabase != null && m_bMainProfileDataReady) {
            GAMERESULT res = LADATABASE.AllocGameResult(GetGame());
            if (res != null) {
                res.Player = m_LADatabase.GetMainProfileName();
                res.PlayerID = m_LADatabase.GetMainProfileID();
                res.Level = m_SelectedLevel;
                res.Difficulty = m_SelectedDifficulty;
                res.Game = m_GameSelection;
                foreach (GAMERESULT val in m_MultiplayerCurrentResults.Values) {
                    res.TotalScore += val.TotalScore;
                }
                res.TotalScore /= (uint)m_MultiplayerCurrentResults.Count;
                SetupGameRating(res);
                m_LADatabase.RegisterAverageGamePlayAttempt(res);
            } else {
                Debug.LogError("Error: failed to allocate game result");
            }
        } else {
            Debug.LogError("Error: main profile not ready");
        }
	}
	/// <summary>
	/// Resets all roster state. A duplicate ID gets two turns but shares a single cumulative entry.
	/// </summary>
	public static void SetupMultiplayerList(params string[] profileIDs) {
		m_MultiplayerProfiles.Clear();
		m_MultiplayerCumulativeResults.Clear();
		m_MultiplayerCurrentResults.Clear();
		m_MultiplayerProfileCounter = 0;
		foreach(string ID in profileIDs) {
			m_MultiplayerProfiles.Add(ID);
			m_MultiplayerCumulativeResults[ID]=0;
		}
	}
	/// <summary>
	/// Starts a round from the first profile in the roster. The application quits if that profile
	/// cannot be loaded.
	/// </summary>
	public static void SetupForFirstMultiplayerProfile() {
		m_MultiplayerCurrentResults.Clear();
		m_MultiplayerProfileCounter = 0;
		if(!m_LADatabase.SetupForProfileID( m_MultiplayerProfiles[m_MultiplayerProfileCounter] )) {
			Debug.LogError("Error loading multiplayer profile");
            Application.Quit();
		}
	}
	/// <summary>
	/// Advances to the next profile. Returns true when one was loaded, and false once the roster is
	/// exhausted; the counter is then left past the end.
	/// </summary>
	public static bool SetupForNextMultiplayerProfile() {
		AndroidDebugLog("SetupForNextMultiplayerProfile");
		m_MultiplayerProfileCounter++;
		if(m_MultiplayerProfileCounter < m_MultiplayerProfiles.Count) {
			if(!m_LADatabase.SetupForProfileID( m_MultiplayerProfiles[m_MultiplayerProfileCounter] )) {
				Debug.LogError("Error loading multiplayer profile");
                Application.Quit();
				return false;
			}
			return true;
		}else {
			return false;
		}
	}
	public static int GetNumPlayers() { return m_MultiplayerProfiles.Count; }
	public static bool IsSinglePlayer() {
		return !m_IsMultiplayerMode;
	}
	/// <summary>
	/// Keyed by the profile whose turn it is, replacing any earlier result from that profile in
	/// this round.
	/// </summary>
	private static void SetMultiplayerCurrentScore(GAMERESULT result) {
		if(!IsSinglePlayer()) {
			m_MultiplayerCurrentResults[m_MultiplayerProfiles[m_MultiplayerProfileCounter]]=result;
		}
	}
	/// <summary>
	/// Creates the profile, makes it the main profile and loads it. On success the profile is
	/// marked ready and purchases are restored for it. Throws when there is no database.
	/// </summary>
	public static void CreateMainProfile(string ProfileName) {
		if(m_LADatabase!=null) {
			string profID = m_LADatabase.CreateNewProfile(ProfileName);
			m_LADatabase.SetMainProfile(profID);
			if(m_LADatabase.SetupForMainProfile()) {
				m_bMainProfileDataReady = true;
				RestorePurchaseDatabase();
			}else {
				Debug.LogError("Could not setup main profile!");
			}
		}else {
			throw new Exception("ERROR CANNOT CREATE PROFILE: DATABASE NOT SETUP!");
		}
	}
	/// <summary>
	/// Only creates the profile; the main and current profiles are not changed here.
	/// </summary>
	public static void CreateGuestProfile(string ProfileName) {
		if(m_LADatabase!=null) {
			m_LADatabase.CreateNewProfile(ProfileName);
		}else {
			throw new Exception("ERROR CANNOT CREATE PROFILE: DATABASE NOT SETUP!");
		}
	}
	/// <summary>
	/// The main profile is refused with an error log; other profiles are marked deleted rather than
	/// removed here.
	/// </summary>
	public static void DeleteProfile(string ProfileID) {
		if(m_LADatabase!=null) {
			if(ProfileID == m_LADatabase.GetMainProfileID()) {
				Debug.LogError("You can't delete the main profile!");
				return;
			}
			m_LADatabase.MarkProfileDeleted(ProfileID);
		}else {
			throw new Exception("ERROR CANNOT DELETE PROFILE: DATABASE NOT SETUP!");
		}		
	}
	public static string GetProfileNameFromID(string ProfileID) {
		if(m_LADatabase!=null) {
			return m_LADatabase.GetProfileNameFromID(ProfileID);
		}
		return string.Empty;
	}
    
    /*
     * LINUX TIMESYNC BUG WORKAROUND
     */
    [HideInInspector]
    public static float realDelta;
    private float lastRealTime;
    /// <summary>
    /// Runs every frame: real time, pause keys, frame-rate average, periodic app-time recording,
    /// the kill switch and fixed-step accelerometer filtering.
    /// </summary>
    void Update() {
        // Workaround for Linux time-sync issues.
        if (bPauseKilledTime)
        {
            lastRealTime = Time.realtimeSinceStartup;
            bPauseKilledTime = false;
        }
        // Real time since the last frame, independent of Time.timeScale, so accelerometer
        // filtering keeps running while the game is paused at time scale 0.
        realDelta = Time.realtimeSinceStartup - lastRealTime;
        lastRealTime = Time.realtimeSinceStartup;


        ASSETVERSIONING.Update();
        if (m_InGameNow) {
            // Menu or P toggles the pause, using a time scale of 0 as the sign that the game is
            // paused.
            if (Input.GetKeyDown (KeyCode.Menu) || Input.GetKeyDown (KeyCode.P)) {
                if (Time.timeScale == 0.0f)
                    PAUSE_GAME.UnPause ();
                else
                    PAUSE_GAME.Pause ();
            }
        }

        // Ring buffer of 20 frame rates. The index starts at -1, so the first frame writes slot 0.
        // Each slot holds 1 / deltaTime rounded, and framerate is the integer mean of all slots.
        // Early slots are still 0: after a single 60 fps frame, framerate is 60 / 20 = 3.
        reading = (reading += 1) % nsamples;
        fpsreadings[reading] = (int)(1 / Time.deltaTime + 0.5);
        framerate = 0;
        foreach (var reading in fpsreadings)
            framerate += reading;
        framerate /= nsamples;

		// Every 5 seconds of frame time, app time is flushed and the 100 to 1000 minute
		// achievements are rechecked.
		if(m_bMainProfileDataReady) {
			m_fAppTimeRecorder += Time.deltaTime;
			if(m_fAppTimeRecorder >= 5.0f) {
				m_fAppTimeRecorder = 0.0f;	
				DoDataRecordAppTime();
                m_LADatabase.GetMainProfile().ProfileUnlocks.CheckLockRange(
                    ACHIEVEMENTTYPE.MINUTES_100, ACHIEVEMENTTYPE.MINUTES_1000);
			}
		}
		if(REMOTE_KILLSWITCH.m_sKillApp) {
			Application.Quit ();
		}
		// Runs the filter once per 20 ms of real time, carrying the remainder. A 50 ms frame gives
		// two steps and carries 10 ms. After 100 steps in one frame (2 seconds of backlog), the
		// backlog is dropped and the filtered value jumps to the raw acceleration.
		AccelTime += realDelta;
		int accelSanity = 0;
		while( AccelTime >= fixedDelta && accelSanity < 100 ) {
			AccelTime -= fixedDelta;
			accelSanity++;
			AccelerometerFilterer();
		}
		if(accelSanity >= 100) {
			AccelTime = 0.0f;
			AccelerometerFiltered = Input.acceleration;
		}
    }
	/// <summary>
	/// Polls once per frame under the lock. When both the data and the database exist, it loads the
	/// data, clears the buffer and ends, so data handed over after this point is not picked up
	/// here.
	/// </summary>
	private IEnumerator WaitForAndInstallLevellingData() {
		bool bWaitingForData = true;
		while(bWaitingForData) {
			lock(ms_LevellingDataLock) {
				if(ms_LevellingData!=null && m_LADatabase!=null) {
					m_LADatabase.LoadDataFromMemory(ms_LevellingData);
					ms_LevellingData=null;
					AndroidDebugLog("Loaded Levelling Data from memory!");
					bWaitingForData=false;
				}
			}
			
			yield return null;
		}				
		yield break;
	}
	/// <summary>
	/// Flips Y and applies exponential smoothing: filtered = new * (1 - f) + previous * f. With f =
	/// 0.8, a previous Y of 0 and a raw Y of 1 (flipped to -1), the new Y is -0.2.
	/// </summary>
	private void AccelerometerFilterer() {
		CurrentAcc = Input.acceleration;
		PrevAcc = AccelerometerFiltered;
		CurrentAcc.y *= -1.0f;
		AccelerometerFiltered = CurrentAcc * (1.0f - AccelerometerFilter) + PrevAcc * AccelerometerFilter;
	}
	/// <summary>
	/// Shows a message sized to the screen: the height argument is 10.2% of the screen height,
	/// floored, so an 800 pixel screen gives 81.
	/// </summary>
	public static void NicelyFittedFrontendGameMessage(string text, float time = 4.0f) {
		GAMEMESSAGE.AddMessage (text, Screen.height,
		    Mathf.FloorToInt (Screen.height * 0.102f), TextAnchor.UpperCenter, time);
	}
    /// <summary>
    /// Destroys GestureVisualisation objects one frame after a kill is requested, through a
    /// two-step flag hand-off.
    /// </summary>
    void LateUpdate() {
        if (DoKillNextFrame){
                DoKillNextFrame=false;
                GameObject[] objs = GameObject.FindGameObjectsWithTag("GestureVisualisation");            
                foreach (GameObject vis in objs) {
                    GameObject.Destroy(vis);
                }
        }

        if (KillFingerVisualisations) {
            KillFingerVisualisations = false;
            DoKillNextFrame = true;
        }
    }
	private Vector3 PrevAcc;
	/// <summary>
	/// Shared filtered accelerometer reading. Update advances it, and it starts at zero.
	/// </summary>
	public static Vector3 AccelerometerFiltered=Vector3.zero;
    
    public bool m_bSaveCurrentLevellingNow=false;
    private float UnPauseTime = 0.0f;
    private float AccelTime = 0.0f;
    private bool DoKillNextFrame=false;

    private bool bTestingGestures = false;
    private bool bTestingDexterity = false;

    /// <summary>
    /// Integer mean of the last 20 per-frame rates, refreshed every Update.
    /// </summary>
    public static int framerate;
    private int reading = -1;
    private int[] fpsreadings = new int[20];
    private const int nsamples = 20;
	
	private Vector3 CurrentAcc = Vector3.zero;
    /// <summary>
    /// Filter step length, giving 50 filter steps per second of real time.
    /// </summary>
    private float fixedDelta = 0.020f; // Default physics interval
	/// <summary>
	/// Returns to the menu state saved at game launch. After starting the loading screen, it
	/// reloads the main profile, since multiplayer turns change the current profile; the
	/// application quits if that fails.
	/// </summary>
	public static void CancelGame() {
		m_InGameNow = false;
		m_MenuStartState = m_MenuStateFromGameLoad;
		m_LoadType = LOADTYPE.LOAD_FRONTEND;
		
		LOADINGSCREEN.StartLoadingGame(LoadLoadingScreenScene, "Loading Main Menu");
		if(!m_LADatabase.SetupForProfileID(m_LADatabase.GetMainProfileID())) {
			Debug.LogError("FATAL ERROR LOADING MAIN PROFILE!");
            Application.Quit();
		}
	}
	
	/// <summary>
	/// Heads to the results screen. It leaves the current profile as it is; LoadNextMultiplayerGame
	/// and CancelGame are where the main profile is restored.
	/// </summary>
	public static void FinishedGame() {
		m_InGameNow = false;
		m_MenuStartState = FRONTENDCONTROLLER.MenuState.RESULTS;
		m_LoadType = LOADTYPE.LOAD_FRONTEND;
		LOADINGSCREEN.StartLoadingGame(LoadLoadingScreenScene, "Finished Game");
	}
    public static void SetGameLevel(int level) { m_SelectedLevel = level; }
	/// <summary>
	/// The volumes are kept here, clamped to 0..1 (1.3 becomes 1), pushed to AUDIOPLAYER, and saved
	/// to the current profile once it is ready.
	/// </summary>
	private static float FXVolume=1.0f;
    private static float MusicVolume=1.0f;
    public static void SetFXVolumeLevel(float lvl) { 
		FXVolume = Mathf.Clamp01(lvl);
		AUDIOPLAYER.SetFXVolume(FXVolume);
		if(m_bMainProfileDataReady && m_LADatabase != null) {
			m_LADatabase.GetCurrentProfile().FXVolume = FXVolume;
		}
	}
    public static void SetMusicVolumeLevel(float lvl) { 
		MusicVolume = Mathf.Clamp01(lvl);
		AUDIOPLAYER.SetMusicVolume(MusicVolume);
		if(m_bMainProfileDataReady && m_LADatabase != null) {
			m_LADatabase.GetCurrentProfile().MusicVolume = MusicVolume;
		}
	}
	public static float GetFXVolumeLevel() { return FXVolume; }
    public static float GetMusicVolumeLevel() { return MusicVolume; }
    public static int GetGameLevel() { return m_SelectedLevel; }
    public static void SetGameDifficulty(DIFFICULTY difficulty) { m_SelectedDifficulty = difficulty; }
    public static DIFFICULTY GetGameDifficulty() { return m_SelectedDifficulty; }
    public static void SetGame(GAMETYPE sel) { m_GameSelection = sel; }
    public static GAMETYPE GetGame() { return m_GameSelection; }
    public static string GetGameName() { return TYPELOOKUP.GameNameString(m_GameSelection); }
    /// <summary>
    /// Returns true when the next player's game is loading. After the last turn it switches back to
    /// the main profile, records the average, then adds placement points, and returns false; the
    /// round results are still intact at that point.
    /// </summary>
    public static bool LoadNextMultiplayerGame() {
        if (SetupForNextMultiplayerProfile()) {
            LoadGameStartScene("Loading..\n"+m_LADatabase.GetCurrentProfileName()+"'s turn");
			return true;
        } else {
			AndroidDebugLog("Finished Last Game");
            // Setup Main Profile
            if(!m_LADatabase.SetupForProfileID(m_LADatabase.GetMainProfileID())) {
                Debug.LogError("FATAL ERROR LOADING PROFILE");
                Application.Quit();
				return false;
            }
			SetMultiplayerMainProfileScore();
			SetMultiplayerCumulativeScores();
        }
		return false;
    }
    /// <summary>
    /// Remembers the menu state to return to, replacing INTRO with MAINMENU, and starts the loading
    /// screen. The dashboard opens in LoadingScreenSceneDone.
    /// </summary>
    public static void LaunchOpenFeintDashboard() {
		GameObject fecGO=GameObject.Find("Pref_Controller");
		FRONTENDCONTROLLER fec=null;
		if(fecGO!=null) {
			fec=fecGO.GetComponent("FRONTENDCONTROLLER") as FRONTENDCONTROLLER;
		}
		if(fec!=null && fec.m_State!=FRONTENDCONTROLLER.MenuState.INTRO) {
			PERSISTANTCONTROL.m_MenuStartState=fec.m_State;
		}else {
			PERSISTANTCONTROL.m_MenuStartState=FRONTENDCONTROLLER.MenuState.MAINMENU;
		}
        m_LoadType = LOADTYPE.LOAD_OPENFEINT;
		LOADINGSCREEN.StartLoadingOF(LoadLoadingScreenScene);
    }
    /// <summary>
    /// Saves the menu state for CancelGame and chooses default loading text (a turn message in
    /// multiplayer). It also writes LastGamePlayed on the main profile without checking that the
    /// profile is ready.
    /// </summary>
    public static void LoadGameStartScene(string loadingText = "") {
        AndroidDebugLog2("Loading "+GetGame()+" "+GetGameDifficulty()+" "+GetGameLevel());
		GameObject fecGO=GameObject.Find("Pref_Controller");
		FRONTENDCONTROLLER fec=null;
		if(fecGO!=null) {
			fec=fecGO.GetComponent("FRONTENDCONTROLLER") as FRONTENDCONTROLLER;
		}
		if(fec!=null && fec.m_State!=FRONTENDCONTROLLER.MenuState.INTRO) {
			m_MenuStateFromGameLoad=fec.m_State;
		}else {
			m_MenuStateFromGameLoad=FRONTENDCONTROLLER.MenuState.LEVELSELECT;
		}

        m_LoadType = LOADTYPE.LOAD_GAME;
        if (loadingText == string.Empty) {
            if (IsSinglePlayer()) {
                loadingText = "Loading Game";
            } else {
                loadingText = "Loading..\n" + m_CurrentPlayerName + "'s turn";
            }
        }
		LOADINGSCREEN.StartLoadingGame(LoadLoadingScreenScene, loadingText);
		m_LADatabase.GetMainProfile().LastGamePlayed=m_GameSelection;
    }
    /// <summary>
    /// Passed as the callback to the LOADINGSCREEN start methods.
    /// </summary>
    private static void LoadLoadingScreenScene() {
        Application.LoadLevel(LoadingScreenScene);
    }
    /// <summary>
    /// Dispatches on m_LoadType. The game and frontend branches start coroutines on sInstance.
    /// </summary>
    public static void LoadingScreenSceneDone() {
        switch (m_LoadType) {
        case LOADTYPE.LOAD_GAME:
            sInstance.StartCoroutine(sInstance.LoadSelectedGame());
            break;
        case LOADTYPE.LOAD_FRONTEND:
            sInstance.StartCoroutine(sInstance.LoadFrontend());
            break;
        case LOADTYPE.LOAD_OPENFEINT:
			LOADINGSCREENSCENE.DoOnAppPauseWait();
            // Reset before leaving, so the next loading-screen pass returns to the menu.
            m_LoadType = LOADTYPE.LOAD_FRONTEND;
            m_OpenFeint.OpenDashboard();
            break;
        case LOADTYPE.LOAD_IAP:
			LOADINGSCREENSCENE.DoOnAppPauseWait();
            m_LoadType = LOADTYPE.LOAD_FRONTEND;
            // Billing support is queried again for each purchase rather than trusting the value
            // from Awake.
            m_bIAPSupported = RRInappBillingPluginKit.InitInAppBillingSupport();
            if(m_bIAPSupported) {
                if(m_LADatabase != null && m_bMainProfileDataReady) {
					// For some reason, we get purchase responses then for the next purchase,
					// we know the response is in the list and not requested...
					// <workaround>
					while(m_LADatabase.GetMainProfile().PurchaseResponses.Contains(m_IAPProductID)) {
						m_LADatabase.GetMainProfile().PurchaseResponses.Remove(m_IAPProductID);
					}
					// </workaround>
					
                    if(!RRInappBillingPluginKit.BuyProduct(m_IAPProductID)) {
                        NicelyFittedFrontendGameMessage("Sorry, an error occurred with billing. Please try again later.", 4.0f);
						// Called on each path where BuyProduct is not reached or returns false,
						// after the DoOnAppPauseWait call at the top of this branch.
						LOADINGSCREENSCENE.OnFakeUnPause();
                    }

                } else {
                    NicelyFittedFrontendGameMessage("Sorry, the App has not initialised correctly. Please quit and restart.", 4.0f);
					LOADINGSCREENSCENE.OnFakeUnPause();
                }
            } else {
                NicelyFittedFrontendGameMessage("Sorry, In App Purchasing is not supported by your device.", 4.0f);
				LOADINGSCREENSCENE.OnFakeUnPause();
            }
            // Cleared whatever the outcome.
            m_IAPProductID = string.Empty;
            break;
        }
    }
    /// <summary>
    /// Marks the game as running before loading, waits for OnLevelWasLoaded and then half a second
    /// more before hiding the loading screen, and stamps the start time that SetGameEndScore
    /// reports.
    /// </summary>
    private IEnumerator LoadSelectedGame() {
        m_bLevelWasLoaded = false;
        m_InGameNow = true;
		Application.LoadLevel(m_GameSetups[(int)m_GameSelection].MainScene);
        while (!m_bLevelWasLoaded) {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        LOADINGSCREEN.StopLoading();
		m_GameStarts[ (int)m_GameSelection ] = DateTime.Now;
    }
    /// <summary>
    /// Skips the scene load when the menu is already loaded but still waits half a second before
    /// hiding the loading screen.
    /// </summary>
    private IEnumerator LoadFrontend() {
        if (Application.loadedLevelName != MainMenuScene) {
            m_bLevelWasLoaded = false;
			AndroidDebugLog("Load Frontend");
            Application.LoadLevel(MainMenuScene);
            while (!m_bLevelWasLoaded) {
                yield return null;
            }
            AndroidDebugLog("Got level loaded..");
        }
        yield return new WaitForSeconds(0.5f);
        LOADINGSCREEN.StopLoading();
    }
	private static object ms_LevellingDataLock=new object(); // If you are passing data from a thread apart from the
															// primary app thread, lock ms_LevellingDataLock first
	private static byte[] ms_LevellingData=null; // Compressed Levelling Data
	
    /// <summary>
    /// Rejects null. Otherwise it copies the caller's bytes before publishing them under the lock,
    /// so the caller's array can change afterwards. A later call made before the coroutine installs
    /// the data replaces the earlier data.
    /// </summary>
    public static void ProcessLevellingDataMemory(byte[] data) {
		AndroidDebugLog("ProcessLevellingData");
		if(data==null) {
			Debug.LogError("RECEIVED PROCESS NULL LEVELLING DATA!");
			return;
		}
		byte[] cached = new byte[data.Length]; // Cache them, 
		data.CopyTo(cached, 0);
		lock(ms_LevellingDataLock) {
			ms_LevellingData = cached;
		}
    }
    
    /// <summary>
    /// Uses m_LevellingGO without a null check, unlike GetScoringForGame.
    /// </summary>
    public static T GetGameLevellingData<T>() where T : Component {
		return m_LevellingGO.GetComponent<T>();
    }
    /// <summary>
    /// Returns the levelling component's scoring for six games. Without the LevelDetails object, or
    /// for other games, it builds 10 levels by 3 difficulties with thresholds 0, 1 and 2, so a
    /// score of 0 rates one star and 2 or more rates three.
    /// </summary>
    public static SCORING[] GetScoringForGame(GAMETYPE Game) {
		SCORING[] scoreObj = null;
        if (!m_LevellingGO) {
				scoreObj=new SCORING[10];
                for(int i=0;i < 10; ++i) {
                    scoreObj[i] = new SCORING();
                    for(int j=0;j < 3; ++j) {
                        scoreObj[i].scores[j] = new INT3();
                        for(int d=0;d < 3; ++d) {
                            scoreObj[i].scores[j].val[d]=0;
                            scoreObj[i].scores[j].val[d]=d;
                        }
                    }
                }
            return scoreObj;
        }
        switch (Game) {
        case GAMETYPE.GAME_KNIFETHROW:
            scoreObj = m_LevellingGO.GetComponent<KNIFETHROW_LEVELS>().m_Scoring;
            break;
        case GAMETYPE.GAME_PLATESPIN:
            scoreObj = m_LevellingGO.GetComponent<PLATESPIN_LEVELS>().m_Scoring;
            break;
        case GAMETYPE.GAME_JUGGLING:
            scoreObj = m_LevellingGO.GetComponent<JUGGLING_LEVELS>().m_Scoring;
            break;
        case GAMETYPE.GAME_HIGHDIVE:
            scoreObj = m_LevellingGO.GetComponent<HIGHDIVE_LEVELS>().m_Scoring;
            break;
        case GAMETYPE.GAME_CLOWNINGAROUND:
            scoreObj = m_LevellingGO.GetComponent<CLOWNAROUND_LEVELS>().m_Scoring;
            break;
        case GAMETYPE.GAME_TIGERTRAINING:
            scoreObj = m_LevellingGO.GetComponent<TIGERTRAINING_LEVELS>().m_Scoring;
            break;
        default:
			scoreObj=new SCORING[10];
			for(int i=0;i < 10; ++i) {
				scoreObj[i] = new SCORING();
				for(int j=0;j < 3; ++j) {
					scoreObj[i].scores[j] = new INT3();
					for(int d=0;d < 3; ++d) {
						scoreObj[i].scores[j].val[d]=0;
						scoreObj[i].scores[j].val[d]=d;
					}
				}
			}
            break;
        }
        return scoreObj;
    }
	/// <summary>
	/// Clamps to 0..3 stars and maps to RATING index stars + difficulty * 3. Difficulty index 1
	/// with 2 stars gives 5; 0 stars gives RATING_NOSTARS.
	/// </summary>
	public static RATING GetStarredRating(DIFFICULTY diff, int nStars) {
		nStars=Mathf.Clamp(nStars, 0, 3);
		if(nStars>0) {
			return (RATING)( nStars + ((int)diff*3) );
		}else {
			return RATING.RATING_NOSTARS;
		}
	}
	/// <summary>
	/// Level is one-based, hence Level - 1. Thresholds are tested from three stars down, so the
	/// highest one the score meets decides the rating.
	/// </summary>
	public static void SetupGameRating(GAMERESULT result) {
		SCORING[] scores = GetScoringForGame(result.Game);
		int star = 0; // 0 stars
		
		int one = scores[result.Level - 1].scores[(int)result.Difficulty].val[0]; // 1 star score
		int two = scores[result.Level - 1].scores[(int)result.Difficulty].val[1]; // 2 stars score
		int three = scores[result.Level - 1].scores[(int)result.Difficulty].val[2]; // 3 stars score
		
		if (result.TotalScore >= three) {
			star = 3; // 3 stars
		} else if (result.TotalScore >= two) {
			star = 2; // 2 stars
		} else if (result.TotalScore >= one) {
			star = 1; // 1 stars
		}
        result.Rating = GetStarredRating(result.Difficulty, star);
	}
    /// <summary>
    /// Builds a temporary result for the current selection and compares it with the global best
    /// using IsBetterThan. It does not need the main profile to be ready.
    /// </summary>
    public static bool IsScoreGlobalBestForCurrSetup(uint score) {
		if(m_LADatabase!=null) {
			GAMERESULT res = LADATABASE.AllocGameResult(PERSISTANTCONTROL.GetGame());
			res.Level = m_SelectedLevel;
			res.Difficulty = m_SelectedDifficulty;
			res.Game = m_GameSelection;
			res.TotalScore=score;
			return res.IsBetterThan(
				m_LADatabase.GetGlobalBestResult(res.Game, res.Difficulty, res.Level));
		}
		return false;
    }
    /// <summary>
    /// Same comparison, but against the current profile's best, and it requires the profile to be
    /// ready.
    /// </summary>
    public static bool IsScorePersonalBestForCurrSetup(uint score) {
        if (m_bMainProfileDataReady && m_LADatabase!=null) {
			GAMERESULT res = LADATABASE.AllocGameResult(PERSISTANTCONTROL.GetGame());
			res.Level = m_SelectedLevel;
			res.Difficulty = m_SelectedDifficulty;
			res.Game = m_GameSelection;
			res.TotalScore=score;
			return res.IsBetterThan(
				m_LADatabase.GetProfilesBestResult(m_CurrentProfileID, res.Game, res.Difficulty, res.Level));
        }
		return false;
    }
    /// <summary>
    /// Same thresholds as SetupGameRating, for the current selection. For example, with thresholds
    /// 100, 200 and 300 at difficulty index 2, a score of 250 earns 2 stars and RATING index 2 + 6
    /// = 8.
    /// </summary>
    public static RATING GetRatingFromScore_CurrSet(uint score) {
		SCORING[] scores = GetScoringForGame(GetGame());
		int star = 0; // 0 stars
        int one = scores[m_SelectedLevel - 1].scores[(int)m_SelectedDifficulty].val[0];
        int two = scores[m_SelectedLevel - 1].scores[(int)m_SelectedDifficulty].val[1];
        int three = scores[m_SelectedLevel - 1].scores[(int)m_SelectedDifficulty].val[2];

        if (score >= three) {
            star = 3; // 3 stars
        } else if (score >= two) {
            star = 2; // 2 stars
        } else if (score >= one) {
            star = 1; // 1 stars
        }
		if(star!=0) {
			return (RATING)( star + ((int)m_SelectedDifficulty*3));
		}else {
			return RATING.RATING_NOSTARS;
		}
    }
	/// <summary>
	/// Same calculation with an explicit game, difficulty and one-based level.
	/// </summary>
	public static RATING GetRatingFromScore(uint score, GAMETYPE gt, DIFFICULTY dif, int lvl) {
		SCORING[] scores = GetScoringForGame(gt);
		int star = 0; // 0 stars
		
		int one = scores[lvl - 1].scores[(int)dif].val[0];
		int two = scores[lvl - 1].scores[(int)dif].val[1];
		int three = scores[lvl - 1].scores[(int)dif].val[2];
		
		if (score >= three) {
			star = 3; // 3 stars
		} else if (score >= two) {
			star = 2; // 2 stars
		} else if (score >= one) {
			star = 1; // 1 stars
		}
		if(star!=0) {
			return (RATING)( star + ((int)dif*3));
		}else {
			return RATING.RATING_NOSTARS;
		}
	}
	/// <summary>
	/// Fills the result with the current player and selection, rates it, and registers it with the
	/// start time from m_GameStarts. In multiplayer it is stored as the round result. In single
	/// player both the level score and the profile's total score go to OpenFeint, using the
	/// zero-based level index Level - 1 for the leaderboard.
	/// </summary>
	public static void SetGameEndScore(GAMERESULT result) {
		if(m_LADatabase != null) {
			result.Player = m_CurrentPlayerName;
			result.PlayerID = m_CurrentProfileID;
			result.Level = m_SelectedLevel;
			result.Difficulty = m_SelectedDifficulty;
			result.Game = m_GameSelection;
			SetupGameRating(result);
			m_LADatabase.RegisterGamePlayAttempt(m_CurrentProfileID, result, m_GameStarts[(int)result.Game], DateTime.Now);
			if(!IsSinglePlayer()) {
				SetMultiplayerCurrentScore(result);
			}else {
				if(m_OpenFeint!=null) {
                    m_OpenFeint.SubmitHighScore((long)result.TotalScore, result.TotalScore.ToString(),
                        OPENFEINTIDS.GetLeaderboardID(result.Game, result.Difficulty, (result.Level-1)));
                    m_OpenFeint.SubmitHighScore((long)GetCurrentTotalScore(), GetCurrentTotalScore().ToString(),
                        OPENFEINTIDS.GetTotalScoreLeaderboardID());
				}
			}
		}
	}
	/// <summary>
	/// Registers the result as given, without filling in player, selection or rating.
	/// </summary>
	public static void SetGameEndScoreCheat(GAMERESULT result) {
		if(m_bMainProfileDataReady && m_LADatabase != null) {
			m_LADatabase.RegisterGamePlayAttemptCheat(m_CurrentProfileID, result);
		}
	}
	/// <summary>
	/// In multiplayer it reads the round result stored under the current profile ID, so that
	/// profile must have finished its turn.
	/// </summary>
	public static void GetLastGameScore(GAMERESULT gr) {
		if(m_bMainProfileDataReady && m_LADatabase != null) {
			if(IsSinglePlayer()) {
				gr.Copy(m_LADatabase.GetProfilesLastResult(m_CurrentProfileID, m_GameSelection, m_SelectedDifficulty, m_SelectedLevel));
			}else {
				gr.Copy(m_MultiplayerCurrentResults[m_CurrentProfileID]);
			}
		}
	}
	public static bool WasLastGlobalBest(GAMETYPE type) {
		return WasLastGlobalBest(type, GetGameDifficulty(), GetGameLevel());
	}
	public static bool WasLastGlobalBest(GAMETYPE type, DIFFICULTY diff, int level) {
		if(m_LADatabase!=null) {
			return m_LADatabase.WasLastGlobalBestResult(type, diff, level);
		}
		return false;
	}
	public static bool WasLastLocalBest(GAMETYPE type) {
		return WasLastLocalBest(type, GetGameDifficulty(), GetGameLevel());
	}
	public static bool WasLastLocalBest(GAMETYPE type, DIFFICULTY diff, int level) {
		if(m_LADatabase!=null) {
			return m_LADatabase.WasLastProfilesBestResult(type, diff, level);
		}
		return false;
	}
	public static void GetHighestGameScore(GAMERESULT gr) {
		if(m_bMainProfileDataReady && m_LADatabase != null) {
			gr.Copy( m_LADatabase.GetProfilesBestResult(m_CurrentProfileID, gr.Game, gr.Difficulty, gr.Level) );
		}
	}
	/// <summary>
	/// Clamps the level to 1..10. Unlike most accessors, it throws when profile data is
	/// unavailable, naming which check failed.
	/// </summary>
	public static RATING GetHighestCurrentGameRating(int level) {
		if(m_bMainProfileDataReady && m_LADatabase != null) {
			return m_LADatabase.GetProfilesBestResult( m_CurrentProfileID,
				m_GameSelection, m_SelectedDifficulty, Mathf.Clamp(level, 1, 10) ).Rating;
		}else {
			throw new Exception("PROFILE DATA INACCESSIBLE "
				+ (!m_bMainProfileDataReady ? "Profile Data Not Ready. " : string.Empty)
				+ (m_LADatabase == null ? "LADATABASE not instantiated." : string.Empty) );
		}
	}
	/// <summary>
	/// Returns 1 in single player whatever the roster holds, whereas GetNumPlayers always returns
	/// the roster size.
	/// </summary>
	public static int GetNumberOfPlayers() {
		if(IsSinglePlayer())
			return 1;
		else
			return m_MultiplayerProfiles.Count;
	}
	
	/// <summary>
	/// Achievement IDs of 0 or below are not sent.
	/// </summary>
	public static void RegisterOpenFeintAchievement(ACHIEVEMENTTYPE type) {
		if(m_OpenFeint != null) {
			int achievementID = OPENFEINTIDS.GetAchievementID(type);
			if(achievementID > 0)
				m_OpenFeint.UnlockAchievement(achievementID);
		}
	}
	
	//=========================================================
	// GENERIC / MISC
	//=========================================================
	#region PERSISTANT_GENERIC
	public static void SetPersistantValue(string name, object pval) {
		// Overwrites any value already stored under the name. GetPersistantValue returns null both
		// for a missing name and for a stored null.
		PersistantValues[name]=pval;
	}
	public static object GetPersistantValue(string name) {
		object retval;
		if(PersistantValues.TryGetValue(name, out retval)) {
			return retval;
		}
		return null;
	}
	#endregion PERSISTANT_GENERIC
	
	//=========================================================
	// RECORDING DATA
	//=========================================================
	#region PERSISTANT_RECORDDATA
	private static Dictionary<string, object> PersistantValues=new Dictionary<string, object>();
	
	/// <summary>
	/// Adds the seconds since m_AppStart to the main profile and restarts the clock. It is skipped
	/// while paused, and OnApplicationPause restarts the clock on resume.
	/// </summary>
	private static void DoDataRecordAppTime() {
		if(m_bMainProfileDataReady && !m_bAppPaused) {
			TimeSpan dSpan = DateTime.Now - m_AppStart;
			m_LADatabase.RegisterAppTime(m_LADatabase.GetMainProfileID(), dSpan.TotalSeconds);
            m_AppStart = DateTime.Now;
		}
	}
	/// <summary>
	/// Start time per game, indexed by (int)GAMETYPE, written by LoadSelectedGame and read by
	/// SetGameEndScore.
	/// </summary>
	private static DateTime[] m_GameStarts = new DateTime[(int)GAMETYPE.GAME_NUMGAMES];
	#endregion PERSISTANT_RECORDDATA
	
	//=========================================================
	// EVENT STUFF
	//=========================================================
	#region PERSISTANT_EVENTS
	private static DateTime m_AppStart = DateTime.Now;
	/// <summary>
	/// Created on first use by any of the three methods below.
	/// </summary>
	private static List<LAEVENT_RECEIVER> ms_EventReceivers = null;
	
	/// <summary>
	/// Duplicates are allowed, and a receiver added twice is notified twice.
	/// </summary>
	public static void AddEventReceiver(LAEVENT_RECEIVER evnt_rx) {
		if(ms_EventReceivers == null) {
			ms_EventReceivers = new List<LAEVENT_RECEIVER>();
		}
		ms_EventReceivers.Add(evnt_rx);
	}
	public static void RemoveEventReceiver(LAEVENT_RECEIVER evnt_rx) {
		if(ms_EventReceivers == null) {
			ms_EventReceivers = new List<LAEVENT_RECEIVER>();
		}
		ms_EventReceivers.Remove(evnt_rx);
	}
	/// <summary>
	/// Notifies receivers in registration order. Receivers must not add or remove receivers from
	/// inside OnEvent, since the list is being enumerated.
	/// </summary>
	public static void ExecuteEvent(LAEVENTTYPE typ, params object[] parameters) {
		if(ms_EventReceivers == null) {
			ms_EventReceivers = new List<LAEVENT_RECEIVER>();
		}else {
			foreach(LAEVENT_RECEIVER evnt_rx in ms_EventReceivers) {
				evnt_rx.OnEvent(typ, parameters);
			}
		}
	}
	#endregion PERSISTANT_EVENTS
	
	//=========================================================
	// ASSET LOADING
	//=========================================================
	#region PERSISTANT_ASSETLOADING
	private static ASSETLOADER m_AssetLoader = new ASSETLOADER();
	public static float GetDownloadProgress(GAMETYPE gt) {
		return m_AssetLoader.GetGameProgress(gt);
	}
	public static int GetDownloadSizeKB(GAMETYPE gt) {
		// Converts bytes to whole kilobytes, rounding to nearest: 1536 bytes gives 1.5 + 0.5,
		// floored to 2.
		return Mathf.FloorToInt( m_AssetLoader.GetGameSize(gt)/1024.0f+0.5f  );
	}
	/// <summary>
	/// Error checking. Checks to see if the loading thread can go ahead. Essentially the Game Scene
	/// must be ready to go. -1 fail, 0 try again, 1 asset versioning stage 2 done, 2 awaiting user input for downloads and final approval, 3 ready to go
	/// </summary>
	/// <returns><c>true</c> if the game is ready to go, otherwise <c>false</c>.</returns>
	/// <param name='gt'>
	/// The game to check.
	/// </param>
	public static bool RequestGameAccess(GAMETYPE gt) {
		return RequestGameStatus(gt)==3;
	}
	public static bool IsGameDataCached(GAMETYPE gt) {
		return m_AssetLoader.IsCached(gt);
	}
	public static void ConfirmDownloadGame(GAMETYPE gt)
	{
		m_AssetLoader.StartDownloading(gt);
	}
	public static void CancelDownloadConfirmations()
	{
		m_AssetLoader.CancelDownloadPermissions();
	}
	public static void ResetCorruptGameLoader(GAMETYPE gt) {
		m_AssetLoader.ResetCorruptedDownload(gt);
	}
	/// <summary>
	/// Only status 0 triggers an action, starting ASSETVERSIONING when it is uninitialised. Every
	/// status is returned unchanged.
	/// </summary>
	public static int RequestGameStatus(GAMETYPE gt) {
		int retval=m_AssetLoader.RequestGameScene(gt);
		switch(retval) {
			case -1: // horrible failure..
				break;
			case 0: // request asset versioning on a separate thread
				if(ASSETVERSIONING.GetStatus()==ASSETVERSIONING.STATUS.UNINITIALISED)
				{
					ASSETVERSIONING.Initialise();
				}
				break;
			case 1:
				break;
			case 2:
				break;
			case 3:
				break;
		}
		return retval;
	}
	#endregion PERSISTANT_ASSETLOADING
	
	//=========================================================
	// 
	//=========================================================
	#region PERSISTANT_VIDEOPLAYBACK
	
	private static bool m_bShowingVideo=false;
	private static string VideoURL=string.Empty;
	/// <summary>
	/// Cleared when playback starts and set by OnApplicationPause, which marks that the player left
	/// the app for the video.
	/// </summary>
	private static bool m_bHasHadVideoPause=false;
	/// <summary>
	/// Needs asset URL information; otherwise it only shows a message. The coroutine runs on
	/// sInstance.
	/// </summary>
	public static void ShowVideo(ASSETVERSIONING.ASSETURLS iVid) {
		AndroidDebugLog("ShowVideo");
		if(ASSETVERSIONING.HasAssetUrlInfo()) {
			VideoURL=ASSETVERSIONING.GetAssetUrl(iVid);
			sInstance.StartCoroutine(VideoPlaybackCoroutine());
		}else {
			NicelyFittedFrontendGameMessage("You need an internet connection to view videos.", 4f);
		}
	}
	private static void DoVideoLoad() {
		LOADINGSCREEN.StartLoadingVid(ExecuteVideoShow);
	}
	/// <summary>
	/// Called by LOADINGSCREEN once the video loading screen is up, and hands the stored URL to
	/// PlayMovieURL.
	/// </summary>
	private static void ExecuteVideoShow() {
		m_bShowingVideo=true;
		AndroidDebugLog("PreCall PlayMovieURL");
		iPhoneUtils.PlayMovieURL(VideoURL, Color.black);
		AndroidDebugLog("PostCall PlayMovieURL");
	}
	private static void DoneVideo() {
		AndroidDebugLog("DoneVideo");
		m_bShowingVideo=false;
		LOADINGSCREEN.StopLoading();
	}
	/// <summary>
	/// Shows the loading screen, which starts the video, then waits until a pause has happened and
	/// the app is unpaused again. After one more second it hides the loading screen.
	/// </summary>
	private static IEnumerator VideoPlaybackCoroutine() {
		m_bHasHadVideoPause=false;
		DoVideoLoad();
		while(!m_bHasHadVideoPause || m_bAppPaused) {
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);
		DoneVideo();
	}
	#endregion PERSISTANT_VIDEOPLAYBACK
	
	//=========================================================
	// SERVER URL SPECIFIER
	//=========================================================
	#region PERSISTANT_SERVER_URLS
	public static string s_UrlUserName=null;
	public static string s_UrlSubFolder=null;
	public string m_UrlUserName="sampleuser";
	public string m_UrlSubFolder="BigTopTHD2";
	/// <summary>
	/// Return the static copies, which stay null until assigned; the inspector fields m_UrlUserName
	/// and m_UrlSubFolder are separate per-instance values.
	/// </summary>
	public static string GetUrlUserName() { return s_UrlUserName; }
	public static string GetUrlSubFolder() { return s_UrlSubFolder; }
	#endregion PERSISTANT_SERVER_URLS
	
	//=========================================================
	//
	//=========================================================
	#region PERSISTANT_DEBUGHELPERS
	public Color debugCol;
	public TextAnchor debugTA;

    /*
     * DEBUG LOGGING
     */
	public static void AndroidDebugLog(string msg) {
		string classname = "Unity";
		var stackTrace = new System.Diagnostics.StackTrace();
        var methodStack = stackTrace.GetFrames();
		if(methodStack.Length > 1) {
			classname = methodStack[1].GetMethod().DeclaringType.ToString();
		}
		AndroidJavaClass debugLogger = new AndroidJavaClass(BillingCONST.PLUGIN_PKG+".DebugLogger");
		debugLogger.CallStatic("DebugLog", classname, msg);
	}
	
	public static void AndroidDebugLog2(string msg) {
		string classname = "Unity";
		var stackTrace = new System.Diagnostics.StackTrace();
        var methodStack = stackTrace.GetFrames();
		if(methodStack.Length > 1) {
			classname = methodStack[1].GetMethod().DeclaringType.ToString();
		}
		AndroidJavaClass debugLogger = new AndroidJavaClass(BillingCONST.PLUGIN_PKG+".DebugLogger");
		debugLogger.CallStatic("DebugLog", classname, msg);
	}
	#endregion PERSISTANT_DEBUGHELPERS
}
