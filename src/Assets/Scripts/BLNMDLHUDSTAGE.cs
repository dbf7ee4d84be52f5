using UnityEngine;

/// <summary>
/// A HUD element for one stage that eases its uniform scale toward a target at 2 units per second.
/// FadeIn sets the target to 1.25 and FadeOut sets it to 0.5.
/// </summary>
public class BLNMDLHUDSTAGE  : MonoBehaviour 
{
	public int		m_iStageNum;
	public	Material		m_StageMaterial;

	// scale
	private float m_fCurrentScale = 1.0f;
	private float m_fWantedScale = 1.0f;
	
	void Update()
	{
		m_fCurrentScale = Mathf.MoveTowards( m_fCurrentScale, m_fWantedScale, Time.deltaTime * 2.0f );
		transform.localScale = Vector3.one * m_fCurrentScale;	
	}
	
	public void FadeIn( )
	{
		m_fWantedScale = 1.25f;
	}
	public void FadeOut( )
	{
		m_fWantedScale = 0.5f;
	}
	public void SetCompleted( bool bComplete )
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach( Renderer r in renderers )
		{
			// Skips this object's own renderer, so only child renderers show or hide with
			// completion.
			if( r != renderer )
			{
				r.enabled = bComplete;
			}
		}
	}
}
