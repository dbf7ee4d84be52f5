/*
 * Moves a cursor along the jump meter and shows one of three difficulty zone bars.
 */
using UnityEngine;

public class JUMPGUAGECONTROLLER : MonoBehaviour 
{
	static int m_iDifficulty;

	/// <summary>
	/// This is static, so every gauge instance draws the value that the static SetPosition last
	/// stored.
	/// </summary>
	static float m_fPosition;
	Renderer[] m_DifficultyBar = new Renderer[3];
	
	Transform m_Curser;
	Transform m_Start;
	Transform m_End;
	Vector3 m_Length;
	// Use this for initialization
	
	void Start () {
		m_Curser = transform.FindChild("HUD_JumpMeter_Point");
		m_Start = transform.FindChild("Dummy_Start");
		m_End = transform.FindChild("Dummy_End");
		// This is the vector from the start marker to the end marker, so a position of 0.5 places
		// the cursor halfway.
		m_Length = m_End.position - m_Start.position;

		m_fPosition = 0.0f;
		m_iDifficulty = 0;

		// The zones are stored in reverse order, so a difficulty value of 0 to 2 indexes C, B and
		// A.
		m_DifficultyBar[2] = transform.FindChild("HUD_JumpMeter_ZoneA").renderer;
		m_DifficultyBar[1] = transform.FindChild("HUD_JumpMeter_ZoneB").renderer;
		m_DifficultyBar[0] = transform.FindChild("HUD_JumpMeter_ZoneC").renderer;

		foreach (Renderer r in m_DifficultyBar) 
		{
			r.enabled = false;
		}
		m_DifficultyBar[(int)PERSISTANTCONTROL.GetGameDifficulty()].enabled = true;

	}
	
	void Update () {
		// The value is not clamped, so anything outside 0 to 1 moves the cursor past the ends.
		m_Curser.position = m_Start.position + m_Length * m_fPosition;
	}

	public static void SetPosition(float pos)
	{
		m_fPosition = pos;	
	}

	public void SetDifficulty(DIFFICULTY diff)
	{
		foreach (Renderer r in m_DifficultyBar) 
		{
			r.enabled = false;
		}
		m_DifficultyBar[(int)diff].enabled = true;
	}
}
