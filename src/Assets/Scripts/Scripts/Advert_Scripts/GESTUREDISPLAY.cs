/*
 * Queues gesture animations and shows them one at a time in front of the GUI camera. The public
 * DisplayGesture expands an id through GESTURES.ConvertID and enqueues each result with an
 * optional per-gesture callback, keeping one end-of-all callback. Once the previous gesture is
 * finished, Update destroys it and spawns the next. When the queue is empty, Update invokes the
 * end-of-all callback once. The spawned controller calls OnEndCurrent, which marks the gesture
 * finished and fires AI_GestureCallback when nothing is queued. The queue, displayed object and
 * flags are static, so all instances share them; Clear and Purge reset them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GESTUREDISPLAY : MonoBehaviour {
	public GameObject m_GestureGuide;
	public GameObject m_GestureObj;
	public bool m_Display = false;

	GESTUREGUIDECONTROLLER m_GestureGuideScript;
	
	//gesture specific variables
	public float m_CameraOffset = 0.5f;
	public float m_PlayBackSpeed = 1.0f;
	
	/// <summary>
	/// Per-instance map from gesture id to animation name and callback time, filled in Start.
	/// </summary>
	private Dictionary<int, ANIMATION_DETAILS> m_Animations;

	private static Queue<ID_CALLBACK_PAIR> m_GestureQueue = new Queue<ID_CALLBACK_PAIR>();
	public delegate void ON_END_ALL_ANIMATION();
	private static ON_END_ALL_ANIMATION d_OnEndAll;
	public static ON_END_ALL_ANIMATION AI_GestureCallback = null;

	private static GameObject m_DisplayingObject;
	private static bool m_AnimationFinished;

	void Start () {
		m_Animations = new Dictionary<int, ANIMATION_DETAILS>();
		// Callback time is frames divided by fps: the square's 120 frames at 30 fps fire its
		// callbacks after 4 seconds.
		float fps = 30.0f;
		float PlayBackSpeed = 1.0f;
		m_Animations.Add((int)GESTUREDETECTORID.GESTURE_TABLE, new ANIMATION_DETAILS("Gesture_Cross",PlayBackSpeed* 90.0f/fps));

		m_Animations.Add((int)GESTUREDETECTORID.GESTURE_U, new ANIMATION_DETAILS("Gesture_U",PlayBackSpeed* 90.0f/fps));

		m_Animations.Add((int)GESTUREDETECTORID.GESTURE_SQUARE, new ANIMATION_DETAILS("Gesture_Square",PlayBackSpeed* 120.0f/fps));

		m_Animations.Add((int)GESTUREDETECTORID.GESTURE_TRIANGLE, new ANIMATION_DETAILS("Gesture_Triangle",PlayBackSpeed* 99.0f/fps));

		m_Animations.Add((int)GESTUREDETECTORID.GESTURE_Z, new ANIMATION_DETAILS("Gesture_Zed",PlayBackSpeed* 90.0f/fps));

		m_Animations.Add((int)GESTUREDETECTORID.GESTURE_SPIRAL, new ANIMATION_DETAILS("Gesture_Spiral",PlayBackSpeed* 105.0f/fps));

		// Starts as finished so the first Update can spawn whatever is already queued.
		m_AnimationFinished = true;
	}

	// Update is called once per frame
	void Update () 
	{
		if (m_AnimationFinished)
		{
			if (m_DisplayingObject != null)
            {
                DestroyImmediate(m_DisplayingObject);
            }

			if (m_GestureQueue.Count > 0)
			{
				m_DisplayingObject = SpawnParticleSystem(m_GestureQueue.Dequeue());
				m_AnimationFinished = false;
			}
			else if (d_OnEndAll != null)
			{	
				d_OnEndAll();
				// Cleared after the call, so the end-of-all callback fires only once per
				// registration.
				d_OnEndAll = null;
			}
		}

		//for making sure gesture is in screenspace
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		if (m_Display && FRONTENDCONTROLLER.GUICamera)
		{
			Vector3 Pos = FRONTENDCONTROLLER.GUICamera.transform.position;
            Vector3 Forward = FRONTENDCONTROLLER.GUICamera.transform.forward;
            Quaternion rotation = FRONTENDCONTROLLER.GUICamera.transform.rotation;
            if (m_DisplayingObject != null)
            {
                // Places the gesture m_CameraOffset past the camera's near plane and matches the
                // camera's rotation, every frame. A near plane of 0.3 with an offset of 0.5 puts
                // it 0.8 units ahead.
                m_DisplayingObject.transform.position = Pos + Forward * (FRONTENDCONTROLLER.GUICamera.near + m_CameraOffset);
                m_DisplayingObject.transform.rotation = rotation;
            }
		}
	}

	private class ID_CALLBACK_PAIR
	{
		public ID_CALLBACK_PAIR(int id, ANIMATIONCONTROLLER.CB_FUNC cb)
		{
			ID = id;
			Callback = cb;
		}
		public int ID;
		public ANIMATIONCONTROLLER.CB_FUNC Callback;
	}
	private class ANIMATION_DETAILS
	{
		public ANIMATION_DETAILS(string animationName, float animationCallbacktime)
		{
			m_AnimName = animationName;
			m_AnimCallbackTime = animationCallbacktime;
		}

		public string m_AnimName;
		public float m_AnimCallbackTime;
	}

    /// <summary>
    /// Instantiates the prefab and finds the controller on the first child's first child. It
    /// registers a one-animation sequence keyed by gesture id, with OnEndCurrent and the caller's
    /// callback at the same time. It queues the guide display, then plays the sequence. It returns
    /// null when no prefab is set.
    /// </summary>
    private GameObject SpawnParticleSystem(ID_CALLBACK_PAIR request)
    {
        if (m_GestureObj == null)
        {
            Debug.LogWarning("GESTUREDISPLAY has no prefab");
            return null;
        }

        GameObject spawnedObject = (GameObject)Instantiate(m_GestureObj);

        if(spawnedObject != null)
        {
			//binding animations names
            ANIMATIONCONTROLLER AnimationScript = spawnedObject.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<ANIMATIONCONTROLLER>();
			if (AnimationScript!=null)
			{
				AnimationScript.AddAnimationSequence(request.ID, new string[]{m_Animations[request.ID].m_AnimName});
				AnimationScript.AddCallback(m_Animations[request.ID].m_AnimName, m_Animations[request.ID].m_AnimCallbackTime, OnEndCurrent);
				if (request.Callback != null)
				{
					AnimationScript.AddCallback(m_Animations[request.ID].m_AnimName, m_Animations[request.ID].m_AnimCallbackTime, request.Callback);
				}

				// The guide index counts from the entry after GESTURE_NONE, so that id maps to 0.
				// The duration is the sequence length divided by the default speed, shown in
				// translucent white.
				GESTUREGUIDECONTROLLER.QueueGesture(request.ID - (int)GESTUREDETECTORID.GESTURE_NONE - 1, AnimationScript.GetSequenceLength(request.ID)/AnimationScript.DefaultSpeed, new Color(1.0f, 1.0f, 1.0f, 0.35f));
				AnimationScript.PlayNow_EmptyQueue(0, request.ID);
			}
			else
			{
				Debug.LogError("Prefab has no animation controller, or its looking on the wrong child");
			}
        }

        return spawnedObject;
    }

	public static void DisplayGesture(int GestureID, ANIMATIONCONTROLLER.CB_FUNC OnEndCurr = null, ON_END_ALL_ANIMATION OnEndAll = null)
	{
		// Releases the guide before anything is queued; a null conversion returns without
		// queueing.
		GESTUREGUIDECONTROLLER.ReleaseClear();
		int[] actions = GESTURES.ConvertID(GestureID);
		if (actions == null)
		{
			return;
		}
		else
		{
			foreach(GESTUREDETECTORID id in actions)
			{
				DisplayGesture(id, OnEndCurr, OnEndAll);
			}
		}
	}
	private static void DisplayGesture(GESTUREDETECTORID GestureID, ANIMATIONCONTROLLER.CB_FUNC OnEndCurr = null, ON_END_ALL_ANIMATION OnEndAll = null)
	{
		// Rejects any id ordered after GESTURE_Z in the enum.
		if (GestureID > GESTUREDETECTORID.GESTURE_Z)
		{
			Debug.LogError("Gesture type not supported!");
			return;
		}

		m_GestureQueue.Enqueue(new ID_CALLBACK_PAIR((int)GestureID, OnEndCurr));
		// Overwritten by every call, even with null, so the last queued gesture's end-of-all
		// callback wins.
		d_OnEndAll = OnEndAll;
	}

	public void OnEndCurrent()
	{
		m_AnimationFinished = true;

		if (m_GestureQueue.Count == 0 && AI_GestureCallback != null)
		{
			AI_GestureCallback();
		}
	}

    void OnLevelWasLoaded(int level)
    {
        // Static state outlives scene loads, so loading a level purges it.
        Purge();
    }

    /// <summary>
    /// Unlike Purge, Clear keeps the end-of-all callback and calls ReleaseClear on the guide
    /// instead of Clear.
    /// </summary>
    public static void Clear()
    {
		GESTUREGUIDECONTROLLER.ReleaseClear();
        m_GestureQueue.Clear();
        if (m_DisplayingObject != null)
        {
            DestroyImmediate(m_DisplayingObject);
        }
        m_AnimationFinished = true;
    }
    public static void Purge()
    {
		GESTUREGUIDECONTROLLER.Clear();
        m_GestureQueue.Clear();
        d_OnEndAll = null;
        if (m_DisplayingObject != null)
        {
            DestroyImmediate(m_DisplayingObject);
        }
        m_AnimationFinished = true;
    }
}
