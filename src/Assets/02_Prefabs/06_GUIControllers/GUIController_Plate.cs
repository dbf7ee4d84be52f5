/*
 * Shows score and remaining time on two scene TextMeshes found by name at Start; SetScore and
 * SetTimer update them, and SetTimer also queues countdown sounds.
 */
using UnityEngine;

public class GUICONTROLLERPLATE : MonoBehaviour
{
	int m_iTimeLeft;
	int m_iScore;

	TextMesh m_guitScore;
	TextMesh m_guitTime;

	void Start()
	{
		m_guitScore = GameObject.Find( "HUD_Score" ).GetComponent<TextMesh>();
		m_guitTime = GameObject.Find( "HUD_Timer" ).GetComponent<TextMesh>();

		m_guitScore.text = m_iScore.ToString();

		int iMins = m_iTimeLeft / 60;
		int iSecs = m_iTimeLeft - ( iMins * 60 );

		// Minutes and zero-padded seconds, e.g. 125 gives 2:05.
		string strToDisp = iMins + (iSecs < 10 ? ":0" : ":") + iSecs;
		m_guitTime.text = strToDisp;
	}

	public void SetScore( int score )
	{
		m_iScore = score;
		m_guitScore.text = score.ToString();
	}

	public void SetTimer( int seconds )
	{
		if( m_iTimeLeft != seconds )
		{
			// Sounds fire only when the value changes: 6 down to 2 seconds queue a beep, 1 queues
			// the end sound, and 0 or below plays nothing.
			if( seconds <= 6 )
			{
				if( seconds > 1 )
					AUDIOPLAYER.PlayDelayedSound( AUDIOPLAYER.SOUNDTYPE.TIMER_BEEP, 1f );
				else if( seconds > 0 )
					AUDIOPLAYER.PlayDelayedSound( AUDIOPLAYER.SOUNDTYPE.TIMER_END, 1f );
			}
		}

		m_iTimeLeft = seconds;

		int iMins = m_iTimeLeft / 60;
		int iSecs = m_iTimeLeft - ( iMins * 60 );
		
		string strToDisp = iMins + (iSecs < 10 ? ":0" : ":") + iSecs;
		m_guitTime.text = strToDisp;
	}
}
