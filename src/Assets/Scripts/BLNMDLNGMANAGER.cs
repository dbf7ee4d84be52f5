using UnityEngine;

/// <summary>
/// Routes stage requests to the HUD set for the current game level. The level is read from
/// PERSISTANTCONTROL at Start and used one-based, so level 1 maps to m_HudStages[0]. Start enables
/// that set, marks stage 1 as current and no stage as completed, and the other methods forward to
/// the same set.
/// </summary>
public class BLNMDLNGMANAGER : MonoBehaviour
{
	public BLNMDLHUDSET[]		m_HudStages;
	private int					m_iLevel;
	

	public enum 	BALLOONMODEL
	{
		SWORD	= 0,
		SWAN	,
		GIRAFFE	,
		POODLE	,
		ELEPHANT,
		LION	,
		MONKEY	,
		UMBRELLA,
		FLOWER	,
		OCTOPUSS	
	}
	
	// Use this for initialization
	void Start () 
	{
		m_iLevel = PERSISTANTCONTROL.GetGameLevel();
		m_HudStages[ m_iLevel - 1 ].SetEnabled( true );
		m_HudStages[ m_iLevel - 1].SetCurrentStage( 1 );
		m_HudStages[ m_iLevel - 1 ].SetCompletedStage( 0 );
	}

	public void SetModelStage( int iStage )
	{
		m_HudStages[ m_iLevel - 1 ].SetCurrentStage( iStage );
	}
	public void SetModelCompletionStage( int iStage )
	{
		m_HudStages[ m_iLevel - 1 ].SetCompletedStage( iStage );
	}
	
	public int GetNumStages( )
	{
		return m_HudStages[m_iLevel - 1].m_ModelStages.Length;
	}
	
	public int GetModelType( )
	{
		// This is a zero-based index, so level 3 returns 2.
		return m_iLevel - 1;
	}
	
	public Material GetStageMaterial( int iStage )
	{
		return m_HudStages[m_iLevel - 1].GetStageMaterial( iStage );
	}
}
