/*
 * Tracks idle time. Every tap, hold or drag callback from TOUCHINPUT stamps m_TimeLastTouched, and
 * SetMenuStateChange stamps menu changes. The static getters return either those stamps or the
 * seconds elapsed since them. Start resets both stamps to the current time.
 */
using UnityEngine;

public class ACTIVITYCHECKER : MonoBehaviour {
	
	/// <summary>
	/// Static, so it is shared by all instances and readable without one.
	/// </summary>
	private static float m_TimeLastTouched = 0.0f;
	private static float m_TimeLastMenuStateChange = 0.0f;
	
	// Use this for initialization
	void Start () 
	{
		m_TimeLastTouched = Time.time;
		m_TimeLastMenuStateChange = Time.time;
		TOUCHINPUT.RegisterTapCallback(Touch);
		TOUCHINPUT.RegisterHoldCallbacks(Drag,End);
		TOUCHINPUT.RegisterDragCallbacks(Drag,Drag,End);
	}
	
	static public float TimeSinceLastUsed(){return Time.time - m_TimeLastTouched;}
	
	static public float TimeSinceMenuStateChange(){return Time.time - m_TimeLastMenuStateChange;}
	static public float TimeLastUsed(){return m_TimeLastTouched;}
	static public void SetMenuStateChange(){m_TimeLastMenuStateChange = Time.time;}
	
	// Update current time
	bool Drag( int ID , Vector2 pos ){
		 m_TimeLastTouched = Time.time;
		return true;
	}
	void Touch( Vector2 pos ){
		 m_TimeLastTouched = Time.time;
	}
	void End( int ID ,Vector2 pos ){
		 m_TimeLastTouched = Time.time;
	}
	
}
