using UnityEngine;

public class ACTIVITYCHECKER : MonoBehaviour {
	
	private static float m_TimeSinceLastTouched = 0.0f;
	private static float m_TimeSinceLastMenuStateChange = 0.0f;
	
	// Use this for initialization
	void Start () 
	{
		m_TimeSinceLastTouched = Time.time;
		m_TimeSinceLastMenuStateChange = Time.time;
		TOUCHINPUT.RegisterTapCallback(Touch);
		TOUCHINPUT.RegisterHoldCallbacks(Drag,End);
		TOUCHINPUT.RegisterDragCallbacks(Drag,Drag,End);
	}
	
	static public float TimeSinceLastUsed(){return Time.time - m_TimeSinceLastTouched;}
	
	static public float TimeSinceMenuStateChange(){return Time.time - m_TimeSinceLastMenuStateChange;}
	static public float TimeLastUsed(){return m_TimeSinceLastTouched;}
	static public void SetMenuStateChange(){m_TimeSinceLastMenuStateChange = Time.time;}
	
	// Update current time
	bool Drag( int ID , Vector2 pos ){
		 m_TimeSinceLastTouched = Time.time;
		return true;
	}
	void Touch( Vector2 pos ){
		 m_TimeSinceLastTouched = Time.time;
	}
	void End( int ID ,Vector2 pos ){
		 m_TimeSinceLastTouched = Time.time;
	}
	
}
