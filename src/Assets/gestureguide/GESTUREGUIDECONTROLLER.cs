/*
 * Turns queued gesture requests into on-screen guide objects and tracks which ones the player
 * still has to complete. QueueGesture stores a request, and the next Update instantiates the
 * prefab for its id, configures its GESTUREGUIDE_INTERFACE and adds it to both the display list
 * and the to-complete queue. OnGestureComplete and OnGestureFailed act on the front of that queue
 * in order, and two seconds after the last completion the guides are released. The queues, flags
 * and counts are static, so every controller instance shares them and they persist until one of
 * the clearing methods runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class GESTUREGUIDECONTROLLER : MonoBehaviour {

	public GameObject m_PrefabSpiral;
	public GameObject m_PrefabSquare;
	public GameObject m_PrefabTriangle;
	public GameObject m_PrefabU;
	public GameObject m_PrefabX;
	public GameObject m_PrefabZ;

	private Dictionary<int, GameObject> m_Guides;

	public float m_MinOffset;

	private class Request
	{
		public Request( int i, float f, Color col )
		{
			id = i;
			time = f;
			color = col;
		}

		public int id;
		public float time;
		public Color color;
	}

	public static bool m_HideOnMinimise = false;

	/// <summary>
	/// GESTUREGUIDE_INTERFACE keeps these counts up to date as guides spawn, minimise and release,
	/// and it uses the minimised count to lay out its row.
	/// </summary>
	static public int m_DisplayCount = 0;
	static public int m_DisplayMinimisedCount = 0;

	private static Queue<Request> m_QueuedGestures = new Queue<Request>();
	private static List<GESTUREGUIDE_INTERFACE> m_DisplayInterfaces = new List<GESTUREGUIDE_INTERFACE>();
	private static Queue<GESTUREGUIDE_INTERFACE> m_ToCompleteGestures = new Queue<GESTUREGUIDE_INTERFACE>();
	private static List<Request> m_Requests = new List<Request>();

	private static float m_fTimeGesturesCompleted = 0;
	private static bool m_bGesturesCompleted = false;

	// Use this for initialization
	void Start () {
		m_Guides = new Dictionary<int, GameObject>();
		if( m_PrefabSpiral != null && m_PrefabSquare != null && m_PrefabTriangle != null &&
				m_PrefabU != null && m_PrefabX != null && m_PrefabZ != null )
		{
			// Ids map to prefabs as 0 triangle, 1 square, 2 spiral, 3 X, 4 U and 5 Z; if any
			// prefab is unset the dictionary stays empty.
			m_Guides.Add( 2, m_PrefabSpiral );
			m_Guides.Add( 1, m_PrefabSquare );
			m_Guides.Add( 0, m_PrefabTriangle );
			m_Guides.Add( 4, m_PrefabU );
			m_Guides.Add( 3, m_PrefabX );
			m_Guides.Add( 5, m_PrefabZ );
		} else {
			Debug.LogError("WARNING: lost references");
			return;
		}
	}

	public static void OnFail()
	{
		m_bGesturesCompleted = false;
		m_ToCompleteGestures.Clear();
		// Each displayed guide plays its failed effect and starts fading out before the references
		// are dropped.
		m_DisplayInterfaces.ForEach( x=>{x.FailAndRelease();});
		m_DisplayInterfaces.Clear();
		m_Requests.Clear();
		m_QueuedGestures.Clear();
	}

	public static void OnGestureComplete()
	{
		if( m_ToCompleteGestures.Count > 0 )
		{
			// Completion always goes to the oldest guide that is still unfinished.
			m_ToCompleteGestures.Dequeue().bCompleted = true;
			// Emptying the queue starts the two-second timer that Update checks.
			if( m_ToCompleteGestures.Count == 0 )
			{
				m_fTimeGesturesCompleted = Time.time;
				m_bGesturesCompleted = true;
			}
		}
	}

	public static void OnGestureFailed()
	{
		if( m_ToCompleteGestures.Count > 0 )
		{
			m_ToCompleteGestures.Peek().FailedSwipe();
		}
	}

	public static void QueueGesture( int id, float time, Color col )
	{
		// A new request cancels any pending auto-release of a finished set.
		m_bGesturesCompleted = false;
		m_QueuedGestures.Enqueue( new Request( id, time, col ) );
	}

	void OnLevelWasLoaded( int level )
	{
		// Only references are cleared; the guides are not told to release.
		m_ToCompleteGestures.Clear();
		m_DisplayInterfaces.Clear();
		m_QueuedGestures.Clear();
		m_Requests.Clear();
	}
	
	// Update is called once per frame
	void Update () {
		while( m_QueuedGestures.Count > 0 )
		{
			Request req = m_QueuedGestures.Dequeue();
			// An id outside 0 to 5, or any id when Start left the dictionary empty, has no entry,
			// and the indexer throws KeyNotFoundException.
			GameObject obj = Instantiate( m_Guides[ req.id ] ) as GameObject;
			GESTUREGUIDE_INTERFACE intFace = obj.GetComponent<GESTUREGUIDE_INTERFACE>();
			// The index is the guide's position in the current batch, and the guide uses it to
			// pick its slot in the minimised row.
			intFace.iIndex = m_DisplayInterfaces.Count;
			intFace.m_fLengthOfAnimation = req.time;
			intFace.m_StandardColor = req.color;
			intFace.m_CompletedColor = new Color(0,1,0,0.8f);
			intFace.m_bHide = m_HideOnMinimise;
			m_DisplayInterfaces.Add( intFace );
			m_ToCompleteGestures.Enqueue( intFace );
			m_Requests.Add( req );
		}
		if( m_bGesturesCompleted && m_DisplayInterfaces.Count > 0 )
		{
			// Example: a last completion at t=10 releases the guides on the first frame after
			// t=12.
			if( (Time.time - m_fTimeGesturesCompleted) > 2 )
			{
				ReleaseClear();
			}
		}
	}

	public static void ReleaseClear()
	{
		m_bGesturesCompleted = false;
		m_QueuedGestures.Clear();
		m_DisplayInterfaces.ForEach( x=>{x.Release();});
		m_DisplayInterfaces.Clear();
		m_Requests.Clear();
		m_ToCompleteGestures.Clear();
	}

	/// <summary>
	/// Unlike ReleaseClear, this drops references without calling Release, so existing guide
	/// objects carry on by themselves.
	/// </summary>
	public static void Clear()
	{
		m_bGesturesCompleted = false;
		m_QueuedGestures.Clear();
		m_DisplayInterfaces.Clear();
		m_Requests.Clear();
		m_ToCompleteGestures.Clear();
	}

}
