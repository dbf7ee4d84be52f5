/*
 * Shows a static score in a TextMesh. SetScore stores the value and Update redraws it every frame.
 */
using UnityEngine;

public class GUISCORE : MonoBehaviour
{
	static private int m_iScore = 0;

	private TextMesh	m_Target;

	void		Start()
	{
		m_Target = GetComponent<TextMesh>();
		m_iScore = 0;
	}

	void		Update()
	{
		m_Target.text = m_iScore.ToString();
	}

	static public void	SetScore( int score )
	{
		m_iScore = score;
	}
}
