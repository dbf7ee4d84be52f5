/*
 * Writes the juggling score, combo multiplier and countdown to HUD text meshes found by name in
 * Start, and plays timer sounds as time runs out.
 */
using UnityEngine;

public class GUICONTROLLERJUGGLING : MonoBehaviour
{
	int m_iTimeLeft;
	int m_iScore;
	
	TextMesh m_guitScore;
	TextMesh m_guitTime;
	TextMesh m_guitModifier;

	public void SetModifier(int modifier)
	{
		m_guitModifier.text = modifier.ToString() + "x";
	}

	public void SetScore(int score)
	{
		m_iScore = score;
		m_guitScore.text = m_iScore.ToString();
	}
	
	public void SetTimer(int seconds)
	{
		// The check against the stored value stops a repeated second from beeping twice: 6 to 2
		// queue a beep, 1 queues the end sound, and 0 queues nothing.
		if ( m_iTimeLeft != seconds && seconds <= 6)
		{
			if (seconds > 1)
				AUDIOPLAYER.PlayDelayedSound(AUDIOPLAYER.SOUNDTYPE.TIMER_BEEP, 1.0f);
			else if (seconds > 0)
				AUDIOPLAYER.PlayDelayedSound(AUDIOPLAYER.SOUNDTYPE.TIMER_END, 1.0f);
		}

		m_iTimeLeft = seconds;
		// For example, 65 seconds gives 1 minute and 5 seconds, shown as "1:05".
		int minutes = m_iTimeLeft/60;
		int secs    = m_iTimeLeft-minutes*60;
		if (secs < 10)
			m_guitTime.text  = minutes.ToString() + ":0" + secs.ToString();
		else
			m_guitTime.text  = minutes.ToString() + ":" + secs.ToString();
	}

	void Start () 
	{
		// Set calls made before this lookup runs would find the text meshes still null.
		m_guitScore 	= GameObject.Find("HUD_Score").GetComponent<TextMesh>();
		m_guitTime 		= GameObject.Find("HUD_Timer").GetComponent<TextMesh>();
		m_guitModifier 	= GameObject.Find("HUD_Counter").GetComponent<TextMesh>();

		m_guitModifier.text = "1x";
		m_guitScore.text 	= m_iScore.ToString();
		int minutes = m_iTimeLeft/60;
		int secs    = m_iTimeLeft-minutes*60;
		if (secs < 10)
			m_guitTime.text  = minutes.ToString() + ":0" + secs.ToString();
		else
			m_guitTime.text  = minutes.ToString() + ":" + secs.ToString();
	}
}
