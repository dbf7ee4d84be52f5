/*
 * Frame-stepped loading sequence held in static state. From INIT it spends one frame each on a GC
 * pass and a wait, then calls PERSISTANTCONTROL.LoadingScreenSceneDone and idles. DoOnAppPauseWait
 * instead holds it until the app pauses, or for one load type until 10 real seconds pass; five
 * more updates then lead to the done call.
 */
using UnityEngine;

public class LOADINGSCREENSCENE : MonoBehaviour {
	
	enum STATE{
		INIT,
		GC_CLEAR,
		WAIT_ONE_FRAME,
		CALL_PERCTRL_FUNC,
		WAIT_FOR_APP_PAUSE,
		APP_PAUSED,
		IDLE
	};
	static STATE m_State = STATE.INIT;
	
	static PERSISTANTCONTROL.LOADTYPE m_LoadTypeWaitingFor;
	
	static int m_iUpdateCount;
	
	void Start()
	{
		m_State = STATE.INIT;
	}
	
	void OnApplicationPause()
	{
		switch( m_State )
		{
			case STATE.WAIT_FOR_APP_PAUSE:
				m_State = STATE.APP_PAUSED;
			break;
			case STATE.APP_PAUSED:
				// Another activity may pause the app again while loading (e.g. causing a device
				// rotation), so keep updating this scene for a few more frames after each pause.
				m_iUpdateCount = 0;
			break;
		}
	}
	public static void OnFakeUnPause()
	{
		m_State = STATE.APP_PAUSED;
		m_iUpdateCount = 0;
	}
	
	static float tWaitingForPause;
	void Update()
	{
		switch( m_State )
		{
			case STATE.INIT:
				// m_State++ moves to the next declared member, so the enum's order is the step
				// order.
				m_State++;
			break;
			
			case STATE.GC_CLEAR:
				System.GC.Collect(); 
				System.GC.WaitForPendingFinalizers();
				m_State++;
			break;
			
			case STATE.WAIT_ONE_FRAME:
				m_State++;
			break;
			
			case STATE.CALL_PERCTRL_FUNC:
				// The state is set before the call, so any state the callback sets is not
				// overwritten.
				m_State = STATE.IDLE;
			    PERSISTANTCONTROL.LoadingScreenSceneDone();
				break;
			
			case STATE.APP_PAUSED:
				m_iUpdateCount ++;
				if( m_iUpdateCount >= 5 )
				{
					m_State = STATE.CALL_PERCTRL_FUNC;
				}
				break;
			
			case STATE.WAIT_FOR_APP_PAUSE:
				// Elapsed time is real time, counted from the stamp taken in DoOnAppPauseWait.
				if( m_LoadTypeWaitingFor == PERSISTANTCONTROL.LOADTYPE.LOAD_OPENFEINT &&
					Time.realtimeSinceStartup - tWaitingForPause >= 10.0f )
				{
					PERSISTANTCONTROL.NicelyFittedFrontendGameMessage("Openfeint appears to be offline.",5.0f);
					PERSISTANTCONTROL.NicelyFittedFrontendGameMessage("Check your internet, date, and time settings.",5.0f);
					m_State = STATE.APP_PAUSED;
					m_iUpdateCount = 0;
				}
				break;
		}
	}
	
	public static void DoOnAppPauseWait()
	{
		m_State = STATE.WAIT_FOR_APP_PAUSE;
		m_LoadTypeWaitingFor = PERSISTANTCONTROL.m_LoadType;
		tWaitingForPause = Time.realtimeSinceStartup;
	}
}
