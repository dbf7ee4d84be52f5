using UnityEngine;

public class GUISCORE : MonoBehaviour
{
	static private int m_fScore = 0;

	private TextMesh	m_Target;

	void		Start()
	{
		m_Target = GetComponent<TextMesh>();
		m_fScore = 0;
	}

	void		Update()
	{
		m_Target.text = m_fScore.ToString();
	}

	static public void	SetScore( int score )
	{
		m_fScore = score;
	}
}
