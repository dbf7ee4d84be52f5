using UnityEngine;

public class REMOTE_KILLSWITCH : MonoBehaviour {

	/// <summary>
	/// Static, so the one flag is shared by every instance and outlasts scene loads.
	/// </summary>
	public static bool m_sKillApp = false;

	// Use this for initialization
	void Start () {
	}
}
