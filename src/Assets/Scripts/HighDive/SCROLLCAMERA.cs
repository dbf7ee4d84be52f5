/*
 * Scrolls a dummy object vertically while this camera is selected, wrapping it from the loop
 * height back up toward the start height.
 */
using UnityEngine;

public class SCROLLCAMERA : HIGHDIVECAMERA 
{
	public float m_fSpeed = -1.0f;
	public float m_fStartHeight = 6.0f;
	public float m_fLoopHeight = -6.0f;

	public float m_fUVOffsetStart;
	public float m_fUVOffsetLoop;
	public GameObject m_Dummy;
	public GameObject m_UVScroll;

	Vector2 texoffset;
	// Use this for initialization
	void Start () {
		m_Dummy.transform.localPosition = new Vector3 (0.0f, m_fStartHeight, 0.0f);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public override void OnDeSelected() {}
	public override void OnSelected()
	{
		m_Dummy.transform.localPosition = new Vector3(0.0f, m_fStartHeight, 0.0f);
	}
	public override void OnUpdate() 
	{
		// With the default speed of -1, the dummy moves down one unit per second.
		m_Dummy.transform.Translate(0.0f, m_fSpeed * Time.deltaTime,0.0f);	

		// The shift adds the full span and keeps the overshoot, so the scroll stays seamless: with
		// the defaults, y = -6.02 becomes 5.98.
		if (m_Dummy.transform.localPosition.y <= m_fLoopHeight)
		{
			m_Dummy.transform.localPosition = new Vector3(0.0f, m_Dummy.transform.localPosition.y 
			                                              +(m_fStartHeight - m_fLoopHeight), 0.0f);
		}
	}
}
