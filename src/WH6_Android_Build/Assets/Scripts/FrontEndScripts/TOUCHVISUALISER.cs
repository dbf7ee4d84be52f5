/*
 * Draws particle effects where the screen is touched. Static callbacks registered with TOUCHINPUT
 * record drag and hold touches as trackers keyed by finger and touch type, and queue tap
 * positions. Each frame, Update projects those screen positions onto a plane just in front of the
 * highest-layer camera, creating an effect for each new tracker and moving existing ones. Ending a
 * drag stops its emitters at once, while ending a hold queues the tracker so its effect is
 * destroyed on the next Update. Tracker and effect state is static, so every instance shares it
 * and it outlives level loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//probably unlikely to have more than five or so concurrent touches and this is simpler than a tree
public class TOUCHVISUALISER : MonoBehaviour
{
	public GameObject DragPFXPrefab;
	public GameObject TapPFXPrefab;
	public GameObject HoldPFXPrefab;
	
	/// <summary>
	/// One live touch being visualised; ID holds the combined key from GetKey rather than the raw
	/// finger id, which the removal queue relies on.
	/// </summary>
	class VISUAL_TRACKER
	{
		//0 - tap
		//1 - drag
		//2 - hold
		public int touchType = -1;
		public Vector2 position = Vector2.zero;
		public int ID = -1;
		public VISUAL_TRACKER( int type , Vector2 pos, int id )
		{
			touchType = type;
			position = pos;
			ID = id;
		}
	};
	
	private Camera m_Cam;
	
	public float DistInFrontOfNearClip = 0.01f;
	
	private Vector3 m_CamZ;
	private Plane m_CamPlane;
	
	/// <summary>
	/// These mirror which TOUCHINPUT callback groups are registered, so SetTrackersState registers
	/// or unregisters a group only when its state changes.
	/// </summary>
	private static bool m_TapTrackerActive = false;
	private static bool m_DragTrackerActive = false;
	private static bool m_HoldTrackerActive = false;
	
	/// <summary>
	/// Active drag and hold trackers by combined key; an entry lives from a start callback to the
	/// matching end callback.
	/// </summary>
	private static Dictionary<int, VISUAL_TRACKER> m_PersistantVisualTrackers = new Dictionary<int, VISUAL_TRACKER>();
	private static Queue<Vector2> m_TapVisualTrackers = new Queue<Vector2>();
	/// <summary>
	/// Hold trackers whose effects still need destroying on the next UpdateParticleEffects.
	/// </summary>
	private static Queue<VISUAL_TRACKER> m_RemoveList = new Queue<VISUAL_TRACKER>();
	
	private static Dictionary<int, GameObject> m_PfxPrefabLookup = new Dictionary<int, GameObject>();
	/// <summary>
	/// Effect instance for each combined key; an entry may hold null if instantiation returned
	/// nothing.
	/// </summary>
	private static Dictionary<int, GameObject> m_VisualTrackerPFX = new Dictionary<int, GameObject>();

	// Use this for initialization
	void Start ()
	{
		ActivateTracker();
		SetupParticleEffectLookup();
		SetupCamPlane();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Rebuilt every frame so the projection plane follows the camera if it moves.
		SetupCamPlane();
		UpdateParticleEffects();
	}
	
	void OnLevelWasLoaded(int level)
	{
		// Registration is skipped for groups already active, so calling this after each level load
		// adds no duplicate callbacks.
		ActivateTracker();
	}
	
	void OnDestroy()
	{
		DeactivateTracker();		
	}
	
	public static void ActivateTracker()
	{
		// Turns drag on as well, unlike the defaults of SetTrackersState.
		SetTrackersState(true, true, true);
	}
	
	public static void DeactivateTracker()
	{
		SetTrackersState(false,false,false);
	}
	
	public static void SetTrackersState( bool tapActive = true, bool holdActive = true, bool dragActive = false)
	{
		if( m_DragTrackerActive != dragActive )
		{
			if( dragActive )
			{
				TOUCHINPUT.RegisterDragCallbacks( DragStartDeligate, DragUpdateDeligate, DragEndDeligate );
			}
			else
			{
				TOUCHINPUT.UnRegisterDragCallbacks( DragStartDeligate, DragUpdateDeligate, DragEndDeligate );
			}
			m_DragTrackerActive = dragActive;
		}
		
		if( m_HoldTrackerActive != holdActive )
		{
			if( holdActive )
			{
				TOUCHINPUT.RegisterHoldCallbacks( HoldStartDeligate, HoldEndDeligate );
			}
			else
			{
				TOUCHINPUT.UnRegisterHoldCallbacks( HoldStartDeligate, HoldEndDeligate );
			}
			m_HoldTrackerActive = holdActive;
		}
		
		if( m_TapTrackerActive != tapActive )
		{
			if( tapActive )
			{
				TOUCHINPUT.RegisterTapCallback( TapStartDeligate );
			}
			else
			{
				TOUCHINPUT.UnRegisterTapCallback( TapStartDeligate );
			}
			m_TapTrackerActive = tapActive;
		}
	}
	
	public static bool DragStartDeligate( int fingerId, Vector2 position )
	{
		return AddTracker( fingerId, position, (int)TOUCHINPUT.TouchType.TYPE_DRAG );
	}
	
	public static bool DragUpdateDeligate( int fingerId, Vector2 position )
	{
		return UpdateTracker( fingerId, position, (int)TOUCHINPUT.TouchType.TYPE_DRAG );
	}
	
	public static void DragEndDeligate( int fingerId, Vector2 position )
	{
		RemoveTracker( fingerId, position, (int)TOUCHINPUT.TouchType.TYPE_DRAG );
	}
	
	public static bool HoldStartDeligate( int fingerId, Vector2 position )
	{
		return AddTracker( fingerId, position, (int)TOUCHINPUT.TouchType.TYPE_HOLD );
	}
	
	public static void HoldEndDeligate( int fingerId, Vector2 position )
	{
		RemoveTracker( fingerId, position, (int)TOUCHINPUT.TouchType.TYPE_HOLD );
	}
	
	public static void TapStartDeligate( Vector2 position )
	{
		// Taps get no tracker; the position is queued and turned into a one-off effect on the next
		// Update.
		m_TapVisualTrackers.Enqueue( new Vector2(position.x, position.y) );
	}
	
	//this adds a value to the lookup based on the touch type so that we don't actually have to search for the correct touch type any time we compare the values in the dictionary
	private static int GetKey( VISUAL_TRACKER tracker )
	{
		return GetKey(tracker.ID, tracker.touchType);
	}
	private static int GetKey( int id, int type )
	{
		// Shifts the finger id plus one left by four bits per step of the type plus one; finger 0
		// with a type value of 1 gives 1 << 8 = 256, and finger 2 with type 2 gives 3 << 12 =
		// 12288.
		return (id + 1) << ((type + 1) << 2);
	}
	
	private static bool AddTracker( int id, Vector2 pos, int type )
	{
		id = GetKey(id, type);
	
		VISUAL_TRACKER tracker = new VISUAL_TRACKER(type, pos, id);
		if( tracker != null )
		{
			// Dictionary.Add throws if the key exists, so each start must be followed by its end
			// before the same finger and type start again.
			m_PersistantVisualTrackers.Add( id, new VISUAL_TRACKER(type, pos, id) );
			return true;
		}
		
		return false;
	}
	
	private static bool UpdateTracker( int id, Vector2 pos, int type )
	{
		id = GetKey(id, type);
	
		if( m_PersistantVisualTrackers.ContainsKey(id) )
		{
			m_PersistantVisualTrackers[id].position = pos;
			return true;
		}
		
		return false;
	}
	
	private static void RemoveTracker( int id, Vector2 pos, int type )
	{
		id = GetKey(id, type);
	
		if( m_PersistantVisualTrackers.ContainsKey(id) )
		{
			if( type == (int)TOUCHINPUT.TouchType.TYPE_HOLD )
			{
				// Hold effects are not destroyed here; the tracker is queued, and
				// UpdateParticleEffects destroys the effect using the key stored in its ID.
				m_RemoveList.Enqueue( m_PersistantVisualTrackers[id] );
			}
			else //lasers are immediate
			{
				if( m_VisualTrackerPFX.ContainsKey(id) )
				{
					if( m_VisualTrackerPFX[id] )
					{
						ANIMATIONCONTROLLER anim = m_VisualTrackerPFX[id].GetComponentInChildren<ANIMATIONCONTROLLER>();
						
						// Stopping emission lets particles already spawned finish instead of
						// vanishing.
						foreach( ParticleEmitter emitter in m_VisualTrackerPFX[id].GetComponentsInChildren<ParticleEmitter>() )
						{
							emitter.emit = false;
						}
						
						if( anim != null )
						{
							//so pretty much everything in anims is on eventsystem receivers, this just plays an animation right now with no queue
							anim.PlayNow_EmptyQueue(0, 0);
						}
						
					}
					
					// Only the lookup entry is dropped; the drag effect object stays in the scene
					// with its emitters off.
					m_VisualTrackerPFX.Remove(id);
				}
				
			}
			
			
			// Removed right away for both types, so the next UpdateParticleEffects neither moves
			// nor recreates this effect.
			m_PersistantVisualTrackers.Remove(id);
		}
	}
	
	private void SetupParticleEffectLookup()
	{
		// If any prefab is missing, the lookup stays empty and no effects are set up.
		if( TapPFXPrefab == null || DragPFXPrefab == null || HoldPFXPrefab == null )
		{
			Debug.LogWarning( "Touch Prefabs not set! there will be no touch particle effects" );
			return;
		}
		
		m_PfxPrefabLookup.Add( (int)TOUCHINPUT.TouchType.TYPE_TAP, TapPFXPrefab );
		m_PfxPrefabLookup.Add( (int)TOUCHINPUT.TouchType.TYPE_DRAG, DragPFXPrefab );
		m_PfxPrefabLookup.Add( (int)TOUCHINPUT.TouchType.TYPE_HOLD, HoldPFXPrefab );
	}
	
	private void SetupCamPlane()
	{
		// Reuses the cached camera, or fetches FRONTENDCONTROLLER.HighestLayerCamera and caches it
		// when non-null; with no camera the plane keeps its last value.
		if( m_Cam || (m_Cam = FRONTENDCONTROLLER.HighestLayerCamera) )
		{
			m_CamZ = m_Cam.transform.forward.normalized;
			// The plane faces the camera and sits nearClipPlane plus DistInFrontOfNearClip along
			// its forward axis; a near clip of 0.3 with the default 0.01 puts it 0.31 units ahead.
			m_CamPlane = new Plane(-m_CamZ, m_Cam.transform.position + m_CamZ*(m_Cam.nearClipPlane + DistInFrontOfNearClip) );
		}
	}
	
	private void GetWorldPosRot( Vector2 screenPos, out Vector3 pos, out Quaternion rot )
	{
		if( !m_Cam )SetupCamPlane();
		
		float depth = 0.0f;
		Ray ray = m_Cam.ScreenPointToRay(screenPos);
		// Raycast gives the distance along the ray to the plane, so pos is where the screen point
		// hits that plane.
		m_CamPlane.Raycast(ray, out depth);
		pos = ray.origin + ray.direction * depth;
		// Effects copy the camera rotation so they face the viewer.
		rot = m_Cam.transform.rotation;
	}
	
	private GameObject InstantiateParticleEffect( Vector2 pos, int type )
	{
		Vector3 worldPos;
		Quaternion worldRot;
		GetWorldPosRot(pos,out worldPos,out worldRot);

		GameObject newPFX = (GameObject)GameObject.Instantiate( m_PfxPrefabLookup[type], worldPos, worldRot );
		
		if( newPFX != null )
		{
			// Kept across scene loads, matching the static lookups that still reference it.
			GameObject.DontDestroyOnLoad( newPFX );
			return newPFX;
		}
		
		return null;
	}
	
	private void UpdateParticleEffects()
	{
		GameObject pfxObj = null;
		Quaternion worldRot;
		Vector3 worldPos;
		
		//update or create pfx
		foreach( KeyValuePair<int, VISUAL_TRACKER> visTrack in m_PersistantVisualTrackers )
		{
			// A tracker added since the last frame gets its effect here, placed at its current
			// position.
			if( !m_VisualTrackerPFX.ContainsKey( visTrack.Key ) )
			{
				m_VisualTrackerPFX.Add( visTrack.Key, InstantiateParticleEffect( visTrack.Value.position, visTrack.Value.touchType ) );
			}
			else
			{
				pfxObj = m_VisualTrackerPFX[visTrack.Key];
				if( pfxObj != null )
				{
					GetWorldPosRot( visTrack.Value.position, out worldPos, out worldRot );
					pfxObj.transform.position = worldPos;
					pfxObj.transform.rotation = worldRot;
				}
			}
		}
		
		VISUAL_TRACKER dequeuedTracker = null;
		//Dequeue removals
		while( m_RemoveList.Count > 0 )
		{
			dequeuedTracker = m_RemoveList.Dequeue();
			if( m_VisualTrackerPFX.ContainsKey(dequeuedTracker.ID) )
			{
				GameObject.DestroyImmediate(m_VisualTrackerPFX[dequeuedTracker.ID]);
				m_VisualTrackerPFX.Remove(dequeuedTracker.ID);
			}
		}
		
		// Tap effects are spawned but not tracked, so nothing here moves or destroys them later.
		while( m_TapVisualTrackers.Count > 0 )
		{
			Vector2 tapPos = m_TapVisualTrackers.Dequeue();
			InstantiateParticleEffect(tapPos, (int)TOUCHINPUT.TouchType.TYPE_TAP);
		}
	}
	
}
