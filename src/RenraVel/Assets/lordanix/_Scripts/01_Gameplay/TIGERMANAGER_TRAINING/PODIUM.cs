/*
 * Controls one tiger's podium marker: Start finds the meat dummies and the tiger two levels up the
 * hierarchy, registers fade-in and fade-out clips on the highlight and spotlight controllers, and
 * hides every child renderer except the podium's own. Each Update polls the tiger and, only when
 * its performing state changes, fades both lights in or out and sets the tiger's m_bSelected flag.
 * The query methods pass the tiger's state to other code and return false when there is no tiger.
 */
using UnityEngine;

public class PODIUM : MonoBehaviour 
{
	GameObject MeatLandDummy;
	GameObject MeatCatchDummy;
	TIGER m_MyTiger;

	/// <summary>
	/// The values double as sequence ids on both controllers: FADE_IN is 0 and FADE_OUT is 1.
	/// </summary>
	enum HILIGHTSEQUENCES { FADE_IN, FADE_OUT };
	ANIMATIONCONTROLLER HilightAnimCtrl;
	ANIMATIONCONTROLLER SpotlightAnimCtrl;

	/// <summary>
	/// These flags stop repeated on or off calls from restarting a fade that is already playing.
	/// </summary>
	bool bSpotLightOn = false;
	bool bHiLightOn = false;

	bool bPerformingState = false;

	void Start () 
	{
		// The dummies and the tiger are looked up under the grandparent, so the podium must sit
		// two levels below the shared root; a missing dummy makes .gameObject throw.
		MeatLandDummy = transform.parent.parent.FindChild("MeatPodiumDummy").gameObject;
		MeatCatchDummy = transform.parent.parent.FindChild("MeatCatchDummy").gameObject;
		m_MyTiger = transform.parent.parent.GetComponentInChildren<TIGER>();

		HilightAnimCtrl = transform.FindChild("Pref_PodiumHiLight").GetComponent<ANIMATIONCONTROLLER>();
		HilightAnimCtrl.AddAnimationSequence((int)HILIGHTSEQUENCES.FADE_IN, new[] { "anim_TigerHiLight_on" });
		HilightAnimCtrl.AddAnimationSequence((int)HILIGHTSEQUENCES.FADE_OUT, new[] { "anim_TigerHiLight_off" });
		HilightAnimCtrl.DefaultSequence = -1;

		SpotlightAnimCtrl = transform.FindChild("Pref_TigerSpotLight").GetComponent<ANIMATIONCONTROLLER>();
		SpotlightAnimCtrl.AddAnimationSequence((int)HILIGHTSEQUENCES.FADE_IN, new[] { "anim_TigerSpot_on" });
		SpotlightAnimCtrl.AddAnimationSequence((int)HILIGHTSEQUENCES.FADE_OUT, new[] { "anim_TigerSpot_off" });
		SpotlightAnimCtrl.DefaultSequence = -1;

		// Both light flags are still false here, so no fade plays; the call's effect is clearing
		// the tiger's m_bSelected.
		OnUnHover();

		// Make us invisible
		Renderer[] cRenderers = GetComponentsInChildren<Renderer>();
		foreach ( Renderer rendr in cRenderers )
		{
			// The podium's own renderer stays visible; the light renderers hidden here are turned
			// back on by HiLightOn and SpotLightOn.
			if (rendr == renderer)
				continue;
			rendr.enabled = false;
		}
	}

	void Update()
	{
		// bPerformingState holds last frame's value, starting false, so the lights switch only on
		// a transition and not every frame.
		if( bPerformingState != m_MyTiger.IsPerforming() )
		{
			if( m_MyTiger.IsPerforming() )
			{
				OnHover();
			}
			else
			{
				OnUnHover();
			}
		}

		bPerformingState = m_MyTiger.IsPerforming();
	}
	
	// Hack to let the controller have module-level accessibility to these
	public GameObject GetMeatLandDummy()
	{
		return MeatLandDummy;
	}
	
	public GameObject GetMeatCatchDummy()
	{
		return MeatCatchDummy;
	}
	
	public TIGER GetTiger()
	{
		return m_MyTiger;
	}

	public bool HasTigerOn()
	{
		if( m_MyTiger )
		{
			return m_MyTiger.IsOnPodium();
		}
		return false;
	}
	
	public bool ReadyForTrick()
	{
		if( m_MyTiger )
		{
			return m_MyTiger.IsWaitingForTrick();
		}
		return false;
	}
	
	public bool PerformingTrick()
	{
		if( m_MyTiger )
		{
			return m_MyTiger.IsPerforming();
		}
		return false;
	}
	
	public bool ReadyForTreat()
	{
		if( m_MyTiger )
		{
			return m_MyTiger.IsReadyForTreat();
		}
		return false;
	}
	
	/// <summary>
	/// Unlike the queries below, this has no null check on the tiger.
	/// </summary>
	public void SetHungerHiLightOn(float alpha)
	{
		m_MyTiger.SetHungerBarHilight(alpha);
	}

	public void OnHover()
	{
		HiLightOn();
		SpotLightOn();
		// While m_bSelected is true, TIGER stops growing hunger in its ONPODIUM state.
		m_MyTiger.m_bSelected = true;
	}
	
	public void OnUnHover()
	{
		HiLightOff();
		SpotLightOff();
		m_MyTiger.m_bSelected = false;
	}

	void HiLightOn()
	{
		if( HilightAnimCtrl != null && bHiLightOn == false)
		{
			// The renderers Start disabled are enabled again; the off path leaves them enabled and
			// plays only the fade-out clip.
			HilightAnimCtrl.PlayNow_EmptyQueue( 0, 0.0f, (int)HILIGHTSEQUENCES.FADE_IN );
			Renderer [] cRenderers = HilightAnimCtrl.GetComponentsInChildren<Renderer>();
			foreach ( Renderer rendr in cRenderers )
			{
				rendr.enabled = true;
			}
			bHiLightOn = true;
		}
	}

	void HiLightOff()
	{	
		if( HilightAnimCtrl != null && bHiLightOn == true)
		{
			HilightAnimCtrl.PlayNow_EmptyQueue( 0, 0.0f, (int)HILIGHTSEQUENCES.FADE_OUT );
			bHiLightOn = false;
		}
	}

	void SpotLightOn()
	{
		// Unlike HiLightOn, this does not check that the controller exists.
		if( bSpotLightOn == false)
		{
			SpotlightAnimCtrl.PlayNow_EmptyQueue( 0, 0.0f, (int)HILIGHTSEQUENCES.FADE_IN );
			Renderer [] cRenderers = SpotlightAnimCtrl.GetComponentsInChildren<Renderer>();
			foreach ( Renderer rendr in cRenderers )
			{
				rendr.enabled = true;
			}
			bSpotLightOn = true;
		}
	}

	void SpotLightOff()
	{		
		if( bSpotLightOn == true)
		{
			SpotlightAnimCtrl.PlayNow_EmptyQueue( 0, 0.0f, (int)HILIGHTSEQUENCES.FADE_OUT );
			bSpotLightOn = false;
		}
	}

}
