/*
 * Shows one lockable game, difficulty, level or achievement as locked or unlocked.
 * ApplyUnlockState reads the flag from PERSISTANTCONTROL's unlock data, then SetupStyle toggles
 * the lock overlay and buttons or dims the renderers. It runs again when the inspector ApplyNow
 * box is ticked and when an EVNT_IAPUPDATE event arrives through the nested receiver.
 */
using UnityEngine;

public class LOCKABLEITEM : MonoBehaviour
{
	public enum LOCKABLETYPE
	{
	    LOCKABLE_DIFFICULTY=0,
	    LOCKABLE_GAME,
	    LOCKABLE_LEVEL,
	    LOCKABLE_ACHIEVEMENT
	};
	
	public LOCKABLETYPE m_Type;
	// gametype/diff/level/achievement
	public bool m_UseCurrentGame=false;
	public GAMETYPE m_Game;
	public bool m_UseCurrentDiff=false;
	public DIFFICULTY m_Difficulty;
	public bool m_UseCurrentLevel=false;
	public int m_Level;
	public ACHIEVEMENTTYPE m_Achievement;
	
	public BUTTON3D m_Button3D;
	public BUTTON3D m_PurchaseButton3D;
	 
	public bool m_Unlocked;
	public bool ApplyNow=false;
	
	private Renderer[] MyRenderers;
	private Renderer OverlayRender=null;

	public class IAP_SUCCESS_EVENT_RX : LAEVENT_RECEIVER
	{
		public LOCKABLEITEM theLock;
		public override void OnEvent( LAEVENTTYPE evnt, params object[] parameters)
		{
			switch( evnt)
			{
				case LAEVENTTYPE.EVNT_IAPUPDATE:
					if( theLock!=null)
					    theLock.ApplyUnlockState();
					break;
			}
		}
	}
	IAP_SUCCESS_EVENT_RX evnt_rx;
	
	void Start()
	{
		GameObject[] overlayGO = GameObject.FindGameObjectsWithTag( "Lock_Overlay");
		foreach( GameObject go__ in overlayGO)
		{
			// Picks the first "Lock_Overlay" object within this hierarchy, and Transform.IsChildOf
			// also counts the transform itself.
			if( go__.transform.IsChildOf( transform))
			{
				OverlayRender = go__.renderer;
				break;	
			}
		}
		MyRenderers = GetComponentsInChildren<Renderer>();
	    evnt_rx = new IAP_SUCCESS_EVENT_RX();
		evnt_rx.theLock = this;
	    // OnDestroy undoes this registration so a destroyed item gets no more events.
	    evnt_rx.RegisterEvent();
	}
	
	void OnDestroy()
	{
		if( evnt_rx!=null)
			evnt_rx.UnRegisterEvent();
	}
	
	void Update()
	{
		if( ApplyNow)
		{
			ApplyNow = false;
			ApplyUnlockState();
		}
	}

	public void ApplyUnlockState()
	{
		SetupCurrents();
	    UNLOCKDATA unlockData=PERSISTANTCONTROL.GetCurrentUnlockData();
	    if( unlockData!=null)
	    {
			// When no unlock data exists, m_Unlocked keeps its last value, but the style is still
			// applied again.
			m_Unlocked=false;
		    switch( m_Type)
    		{
		    	case LOCKABLETYPE.LOCKABLE_GAME:
				    m_Unlocked=unlockData[m_Game].IsUnlocked(true);
		       		break;
		    	case LOCKABLETYPE.LOCKABLE_DIFFICULTY:
			        m_Unlocked=unlockData[m_Game,m_Difficulty].IsUnlocked(true);
					break;
		    	case LOCKABLETYPE.LOCKABLE_LEVEL:
			        m_Unlocked=unlockData[m_Game,m_Difficulty,m_Level].IsUnlocked(true);
				    break;
	    	    case LOCKABLETYPE.LOCKABLE_ACHIEVEMENT:
         	        m_Unlocked=unlockData[m_Achievement].IsUnlocked(true);
		        	break;
    		}
	    }
	    SetupStyle();
	}
	
	void SetupStyle()
	{
	    switch( m_Type)
	    {
		case LOCKABLETYPE.LOCKABLE_GAME:
			// For games the purchase button is the opposite of the play button and can be used
			// only while the game is locked.
			if( m_PurchaseButton3D!=null)
			{
				m_PurchaseButton3D.m_bEnabled = !m_Unlocked;
			}
			    if (OverlayRender != null)
			    {
			        OverlayRender.enabled = !m_Unlocked;
			    }
			    
                if( m_Button3D!=null)
                {
					m_Button3D.m_bEnabled = m_Unlocked;
                }
            break;
		case LOCKABLETYPE.LOCKABLE_DIFFICULTY:
		case LOCKABLETYPE.LOCKABLE_LEVEL:   
			    if (OverlayRender != null)
			    {
			        OverlayRender.enabled = !m_Unlocked;
			    }
	            if( m_Button3D!=null)
	            {
					m_Button3D.m_bEnabled = m_Unlocked;
	            }
	            break;
	        
	        case LOCKABLETYPE.LOCKABLE_ACHIEVEMENT:
	            foreach( Renderer rend in MyRenderers)
	            {
	                // Reading material gives this renderer its own material copy, so alpha changes
	                // touch only this item, and locked items drop to 0.3 alpha.
	                Color col = rend.material.color;
	                col.a = m_Unlocked?1.0f:0.3f;
	                rend.material.color = col;
	            }
	            break;
	    }
	}
	
	private void SetupCurrents()
	{
		if( m_UseCurrentGame)
		{
		    m_Game = PERSISTANTCONTROL.GetGame();
		}
		if( m_UseCurrentDiff)
		{
		    m_Difficulty = PERSISTANTCONTROL.GetGameDifficulty();
		}
		if( m_UseCurrentLevel)
		{
		    m_Level = PERSISTANTCONTROL.GetGameLevel();
		}
	}
}
