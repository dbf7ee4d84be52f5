/*
 * Shows tutorial prompts under this object: a text crossfade child and one FADEOBJECT child per
 * HELPER value, found by name in Start. SetHelper fades out the current prompt and fades in the
 * chosen one, and ClearHelper fades them all out. The pointer calls move a pointer image to a
 * target while alternating between the Pointer and Pointer_Down images.
 */
using UnityEngine;

public class TUTORIAL_HELPER : MonoBehaviour
{
	public enum HELPER
	{
		Tap = 0,
		Tilt = 1,
		Swipe = 2,
		Pointer = 3,
		Gesture = 4,
		Pointer_Down = 5,
		Swipe_Down = 6,
		
		Num = 7
	};
	
	TEXT_FADE m_Text;
	FADEOBJECT[] m_TutorialRenderers;
	/// <summary>
	/// HELPER.Num marks that no prompt, or no pointer image, is shown.
	/// </summary>
	HELPER m_Current = HELPER.Num;
	HELPER m_PointerUsing = HELPER.Num;
	
	Transform m_PointerTransform;
	Transform m_DownPointerTransform;
	
	/// <summary>
	/// Child names in the same order as HELPER, so index i finds the child for helper value i.
	/// </summary>
	string[] m_PrefabNames = {
		"Prefab_tut_Tap",
		"Prefab_tut_Tilt",
		"Prefab_tut_Swipe",
		"Prefab_tut_Pointer",
		"Prefab_tut_Gesture",
		"Prefab_tut_Pointer_Down",
		"Prefab_tut_Swipe_Down"
	};

	// Use this for initialization
	void Start ()
	{
		m_Text = transform.GetComponentInChildren<TEXT_FADE>();
		
		m_TutorialRenderers = new FADEOBJECT[ (int)HELPER.Num ];
		for( int i = 0; i < (int)HELPER.Num; ++i )
		{
			Transform t = transform.FindChild( m_PrefabNames[i] );
			if( i == (int)HELPER.Pointer )
			{
				m_PointerTransform = t;
			}
			
			if( i == (int)HELPER.Pointer_Down )
			{
				m_DownPointerTransform = t;
			}
			
			// A missing child leaves a null entry, which SetHelper and ClearHelper skip for the
			// current helper.
			if( t )
			{
				m_TutorialRenderers[i] = t.GetComponent<FADEOBJECT>();
			}
		}
	}
	
	public void SetText( string text, float fadeInTime )
	{
		m_Text.SetText(text, fadeInTime);
	}
	
	public void SetHelper( HELPER helper, float fadeInTime )
	{
		if( (int)m_Current < (int)HELPER.Num && m_TutorialRenderers[ (int)m_Current ] )
		{
			m_TutorialRenderers[ (int)m_Current ].FadeTo(new Color( 1.0f, 1.0f, 1.0f, 0.0f ), fadeInTime);
		}
		
		if( m_TutorialRenderers[ (int)helper ] )
		{
			m_TutorialRenderers[ (int)helper ].FadeTo(new Color(1.0f, 1.0f, 1.0f, 1.0f), fadeInTime);
		}
		
		m_Current = helper;
	}
	
	public void SetPointer( Vector3 position, float fadeInTime )
	{
		// Projects the scene point to screen with the scene camera, then casts from the GUI camera
		// onto a plane through the Pointer image facing that camera, so the pointer appears over
		// the target at the pointer's own depth.
		position = FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint( position );
		Ray ray = FRONTENDCONTROLLER.GUICamera.ScreenPointToRay( position );
	
		Plane p = new Plane( -FRONTENDCONTROLLER.GUICamera.transform.forward, m_TutorialRenderers[(int)HELPER.Pointer].transform.position );
		float t;
		p.Raycast(ray,out t);
		Vector3 worldPos = ray.origin + ray.direction * t;
		
		DoPointerSet(worldPos, fadeInTime);
	}
	
	public void SetPointer2D(Vector2 position, float fadeInTime)
	{
		// Offset in x and y from this object's position, keeping its depth.
		Vector3 worldpos = transform.position + new Vector3(position.x,position.y,0.0f);
		DoPointerSet(worldpos,fadeInTime);
	}
	
	private void DoPointerSet( Vector3 position, float fadeInTime )
	{
		// Each call swaps which image is shown and crossfades them; starting from none, the
		// sequence is Pointer, Pointer_Down, Pointer, and so on. The Pointer and Pointer_Down
		// children must exist, as these entries are not null-checked.
		switch( m_PointerUsing )
		{
		case HELPER.Pointer:
		{
			m_TutorialRenderers[(int)HELPER.Pointer].FadeTo( new Color( 1.0f, 1.0f, 1.0f, 0.0f ), fadeInTime);
			m_TutorialRenderers[(int)HELPER.Pointer_Down].FadeTo( new Color( 1.0f, 1.0f, 1.0f, 1.0f ), fadeInTime );
			m_PointerUsing = HELPER.Pointer_Down;
			break;
		}
			
		case HELPER.Pointer_Down:
		{
			m_TutorialRenderers[(int)HELPER.Pointer_Down].FadeTo( new Color( 1.0f, 1.0f, 1.0f, 0.0f ), fadeInTime);
			m_TutorialRenderers[(int)HELPER.Pointer].FadeTo( new Color( 1.0f, 1.0f, 1.0f, 1.0f ), fadeInTime );
			m_PointerUsing = HELPER.Pointer;
			
			break;
		}
			
		default:
		{
			m_TutorialRenderers[(int)HELPER.Pointer].FadeTo( new Color( 1.0f, 1.0f, 1.0f, 1.0f ), fadeInTime);
			m_PointerUsing = HELPER.Pointer;
			
			break;
		}
		}
		
		// Only the image now shown is moved; the one fading out stays where it was.
		m_TutorialRenderers[(int)m_PointerUsing].transform.position = position;
	}
	
	public void ClearHelper( float fadeOutTime = 0.5f)
	{
		if( (int)m_Current < (int)HELPER.Num && m_TutorialRenderers[ (int)m_Current ] )
		{
			m_TutorialRenderers[ (int)m_Current ].FadeTo(new Color( 1.0f, 1.0f, 1.0f, 0.0f ), fadeOutTime);
		}
		
		m_TutorialRenderers[(int)HELPER.Pointer].FadeTo(new Color( 1.0f, 1.0f, 1.0f, 0.0f ), fadeOutTime );
		m_TutorialRenderers[(int)HELPER.Pointer_Down].FadeTo(new Color( 1.0f, 1.0f, 1.0f, 0.0f ), fadeOutTime );
		// Resetting to Num makes the next pointer call fade in the Pointer image alone.
		m_PointerUsing = HELPER.Num;
		
		m_Current = HELPER.Num;
	}
}
