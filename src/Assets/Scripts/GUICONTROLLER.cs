/*
 * Keeps three HUD text meshes, found by name in Start, in step with knife count, score and
 * remaining time. Each setter stores its value but writes text only once the mesh reference
 * exists, so values set before Start appear when Start runs. The timer also queues countdown
 * sounds.
 */
using UnityEngine;
 
public class GUICONTROLLER : MonoBehaviour
{
	private int m_iTimeLeft;
	private int m_iKnivesLeft;
	private uint m_iScore;
	
	private TextMesh m_guitNumKnives;
	private TextMesh m_guitScore;
	private TextMesh m_guitTime;
	
	void Start ()
	{
		m_guitNumKnives = GameObject.Find("HUD_Counter").GetComponent<TextMesh>();	
		m_guitScore = GameObject.Find("HUD_Score").GetComponent<TextMesh>();
		m_guitTime = GameObject.Find("HUD_Timer").GetComponent<TextMesh>();
		
		//Update the score
		m_guitScore.text = m_iScore.ToString();
		
		//Update the knife count
		m_guitNumKnives.text = m_iKnivesLeft.ToString() + "x";
		
		//Update the clock
		int minutes = m_iTimeLeft / 60;
		// Formats as m:ss, so 125 seconds gives minutes 2 and seconds 5, shown as 2:05.
		int seconds = m_iTimeLeft - minutes * 60;
			
		m_guitTime.text = minutes + ( seconds < 10 ? ":0" : ":" ) + seconds;
	}
	
	public void SetKnives( int knives )
	{
		m_iKnivesLeft = knives;
		
		if( m_guitNumKnives )
			m_guitNumKnives.text = m_iKnivesLeft.ToString() + "x";
	}
	
	public void SetScore( uint score )
	{
		m_iScore = score;
		
		if( m_guitScore )
			m_guitScore.text = m_iScore.ToString();
	}
	
	public void SetTimer( int seconds )
	{
		
		// Sounds play only when the value changes to 6 or less. Values 2 to 6 queue a beep and 1
		// queues the end sound, each delayed 1 second; 0 or below plays nothing.
		if( m_iTimeLeft != seconds && seconds <= 6)
		{
			if( seconds > 1)
			{
				AUDIOPLAYER.PlayDelayedSound (AUDIOPLAYER.SOUNDTYPE.TIMER_BEEP, 1.0f);
			}
			else if( seconds > 0)
			{
				AUDIOPLAYER.PlayDelayedSound (AUDIOPLAYER.SOUNDTYPE.TIMER_END, 1.0f);
			}
		}
		
		m_iTimeLeft = seconds;

		//Update the clock
		int minutes = m_iTimeLeft / 60;
		int secondUnits = m_iTimeLeft - minutes * 60;
			
		if( m_guitTime)
			m_guitTime.text = minutes + ( secondUnits < 10 ? ":0" : ":" ) + secondUnits;	
	}
}
