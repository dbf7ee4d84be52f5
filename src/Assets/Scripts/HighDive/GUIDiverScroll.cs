/*
 * Slides the dive gauge marker between two dummy points with smoothing. Other code drives it
 * through static SetPosition and Clear, without needing a reference to the component.
 */
using UnityEngine;

public class GUIDIVERSCROLL : MonoBehaviour
{
	static private float m_fWantPosition;
	static private float m_fDampPosition;

	private Vector3	m_StartPosition;
	private Vector3	m_Length;
	private Transform	m_Target;

	void		Start()
	{
		m_fWantPosition = 0;
		m_fDampPosition = 0;

		m_StartPosition = transform.FindChild( "Start_Dummy" ).position;
		m_Length = transform.FindChild( "End_Dummy" ).position - m_StartPosition;

		m_Target = transform.FindChild( "HUD_HighDiveGuage_pos" );

		// Orders drawing so the mask draws one queue before the marker and the gauge one before
		// the mask; a marker at 3000 gives mask 2999 and gauge 2998.
		transform.FindChild( "Mask" ).renderer.material.renderQueue = transform.FindChild( "HUD_HighDiveGuage_pos" ).renderer.sharedMaterial.renderQueue - 1;
		transform.FindChild( "HUD_HighDiveGuage" ).renderer.material.renderQueue = transform.FindChild( "Mask" ).renderer.sharedMaterial.renderQueue - 1;
	}

	void		Update()
	{
		// Eases 20% of the remaining gap each frame: with a target of 1 from 0, this gives 0.2,
		// then 0.36, then 0.488.
		m_fDampPosition = Mathf.Lerp( m_fDampPosition, m_fWantPosition, 0.2f );
		// A value of 0 places the marker at Start_Dummy and 1 places it at End_Dummy.
		m_Target.position = m_StartPosition + m_Length * m_fDampPosition;
	}

	static public void	SetPosition( float position )
	{
		m_fWantPosition = position;
	}

	static public void	Clear()
	{
		m_fDampPosition = 0;
		m_fWantPosition = 0;
	}
}
