/*
 * Switches the high-dive scene between its boarding, falling and splashing layouts by turning
 * scene objects on and off. SetGUIMode first calls Setup, which finds each object by name once and
 * caches it. SetupMainArea then shows either the tent area or the scroll area. Each mode then
 * picks which HUD gauges are visible and, for the tent modes, where the shadow renderer is
 * attached. m_MainEnabled holds the last main-area state, so asking for the same state again skips
 * the toggle.
 */
using UnityEngine;

public class GUICONTROLLERHIGHDIVE : MonoBehaviour
{
	public enum HDGUIMODE
	{
		ONBOARD,
		FALLING,
		SPLASHING
	}

	private GameObject	TentAreaRoot;
	private GameObject	TentAreaDive;
	private GameObject	TentAreaSplash;
	private GameObject	TentAreaShadowRenderer;
	private GameObject	TentAreaSplashLMPos;		// light mapping position
	private GameObject	TentAreaDiveLMPos;

	private GameObject	FallAreaRoot;

	private GameObject	PowerBar;
	private GameObject	DiveGauge;
	private GameObject	JumpGauge;

	private bool	bSetup;

	private bool	m_MainEnabled;


	/// <summary>
	/// Must run before any of the scene objects it touches are deactivated elsewhere, since Setup
	/// looks them up by name.
	/// </summary>
	public void		SetGUIMode( HDGUIMODE mode )
	{
		Setup();

		switch ( mode )
		{
		case HDGUIMODE.ONBOARD:
		{
			SetupMainArea( true );

			TentAreaSplash.SetActiveRecursively( false );
			TentAreaDive.SetActiveRecursively( true );
			// The shadow renderer is optional; when present it is moved under the dive
			// light-mapping anchor.
			if ( TentAreaShadowRenderer != null )
			{
				TentAreaShadowRenderer.transform.parent			= TentAreaDiveLMPos.transform;
				// Local transform is reset so the renderer sits exactly on the anchor, whatever
				// its previous parent.
				TentAreaShadowRenderer.transform.localPosition	= Vector3.zero;
				TentAreaShadowRenderer.transform.localRotation	= Quaternion.identity;
				TentAreaShadowRenderer.transform.localScale		= Vector3.one;
			}

			PowerBar.SetActiveRecursively( true );
			DiveGauge.SetActiveRecursively( false );
			JumpGauge.SetActiveRecursively( true );
		}
			break;

		case HDGUIMODE.FALLING:
		{
			SetupMainArea( false );

			PowerBar.SetActiveRecursively( false );
			DiveGauge.SetActiveRecursively( true );
			JumpGauge.SetActiveRecursively( false );
		}
			break;

		case HDGUIMODE.SPLASHING:
		{
			SetupMainArea( true );

			TentAreaDive.SetActiveRecursively( false );
			TentAreaSplash.SetActiveRecursively( true );
			if ( TentAreaShadowRenderer != null )
			{
				TentAreaShadowRenderer.transform.parent			= TentAreaSplashLMPos.transform;
				TentAreaShadowRenderer.transform.localPosition	= Vector3.zero;
				TentAreaShadowRenderer.transform.localRotation	= Quaternion.identity;
				TentAreaShadowRenderer.transform.localScale		= Vector3.one;
			}

			PowerBar.SetActiveRecursively( false );
			DiveGauge.SetActiveRecursively( false );
			JumpGauge.SetActiveRecursively( false );
		}
			break;
		}
	}

	private void		SetupMainArea( bool enable )
	{
		if ( m_MainEnabled != enable )
		{
			// The tent root and the scroll root are always set to opposite states.
			TentAreaRoot.SetActiveRecursively( enable );
	
			FallAreaRoot.SetActiveRecursively( !enable );

			m_MainEnabled = enable;
		}
	}

	private void		Setup()
	{
		// GameObject.Find returns only active objects, so caching here on the first call, before
		// this class deactivates anything, keeps references to objects it later hides.
		if ( bSetup == false )
		{
			TentAreaRoot		= GameObject.Find( "Main Area" );
			TentAreaDive		= GameObject.Find( "DiveOnly" );
			TentAreaSplash		= GameObject.Find( "SplashOnly" );
			TentAreaShadowRenderer	= GameObject.Find( "_ShadowRenderDive" );
			TentAreaSplashLMPos	= GameObject.Find( "_LightMappingSplash" );
			TentAreaDiveLMPos	= GameObject.Find( "_LightMappingDive" );
	
			FallAreaRoot		= GameObject.Find( "Scroll Area" );

			PowerBar			= GameObject.Find( "HUD_PowerBar" );
			DiveGauge			= GameObject.Find( "HUD_HighDiveGuage" );
			JumpGauge			= GameObject.Find( "HUD_JumpMeter" );

			bSetup = true;
		}
	}
}
