/*
 * Turns single-finger drags into shape-gesture recognition and tracks multi-shape sequences. Awake
 * builds two static tables keyed by gesture type: the ordered detector prototypes for each type,
 * and the matching list of detector IDs. SetupDetection queues a type's detectors, and each new
 * drag claimed gets a fresh instance of the queue head, fed positions until the drag ends. A
 * detector that succeeds reports its ID to the shared SIMPLEIDLISTENER. Update then advances the
 * queue, and IsComplete reports the whole type once its IDs are recorded in order, purging them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
public abstract class GESTURELISTENER
{
    public abstract void OnGestureComplete(int ID, bool TriggersDown=false);
}


/// <summary>
/// Base for one shape detector. GESTURES calls Init when a drag starts, Update on each move and
/// OnEnd on release, and a subclass calls GestureComplete on recognising its shape. m_ID stays -1
/// unless a subclass sets it.
/// </summary>
public abstract class GESTUREDETECTION
{
    public GESTURELISTENER m_Listener;
    public int m_ID = -1;
    public bool bIsComplete;

    public bool bDrawDebug;

    public virtual void Init()
    {

    }

    public virtual void OnEnd()
    {
    }

    public abstract void Update();

    public virtual void OnGUI()
    {

    }

    /// <summary>
    /// Subclasses return a per-drag copy. This default logs an error and returns null, which
    /// StartDrag tolerates by tracking the finger with no detector.
    /// </summary>
    public virtual GESTUREDETECTION Instantiate()
    {
        Debug.LogError(this.GetType().ToString() + " does not override Instantiate?");
        return null;
    }

    /// <summary>
    /// m_Listener must already be set; GESTURES assigns it before Init. The listener is notified
    /// before bIsComplete is set.
    /// </summary>
    public void GestureComplete(bool TrigsDown = false)
    {
        m_Listener.OnGestureComplete(m_ID, TrigsDown);
        bIsComplete = true;
    }
}

public class GESTURES : MonoBehaviour
{
    // not to be confused with motion gestures - these are when the user draws onscreen
    //--------------------------------------------------------------------

    private static List<int> m_CurrentlySetup = new List<int>();
    private static List<GESTUREDETECTION> m_ActiveDetectors = new List<GESTUREDETECTION>();
    private static SIMPLEIDLISTENER m_Listener = new SIMPLEIDLISTENER();

    /// <summary>
    /// Maps a gesture type to its ordered detector prototypes. The same instances are shared across
    /// entries, so drags work on Instantiate copies rather than these objects.
    /// </summary>
    private static Dictionary<int, List<GESTUREDETECTION>> m_DetectorLookup = new Dictionary<int, List<GESTUREDETECTION>>();
    /// <summary>
    /// Maps a gesture type to the m_IDs of its detectors in the same order; SetupGestureLookup
    /// builds it from m_DetectorLookup.
    /// </summary>
    private static Dictionary<int, List<int>> m_TypeIDConvertor = new Dictionary<int, List<int>>();

    private static TRIANGLEGESTURE m_TriDtctr = new TRIANGLEGESTURE();
    private static SQUAREGESTURE m_SqrDtctr = new SQUAREGESTURE();
    private static SPIRALGESTURE m_SpiDtctr = new SPIRALGESTURE();
    private static TABLEGESTURE m_TabDtctr = new TABLEGESTURE();
    private static UGESTURE m_UDtctr = new UGESTURE();
    private static ZGESTURE m_ZDtctr = new ZGESTURE();
    private static STARGESTURE m_StarDtctr = new STARGESTURE();

    /// <summary>
    /// Per finger, the detector instances driven by its current drag; an entry exists only between
    /// StartDrag and EndDrag.
    /// </summary>
    private static Dictionary<int, List<GESTUREDETECTION>> m_ActiveDragSequences = new Dictionary<int, List<GESTUREDETECTION>>();
    /// <summary>
    /// Detectors still to be performed for the current setup, head first; each newly claimed drag
    /// uses the head.
    /// </summary>
    private static Queue<GESTUREDETECTION> m_QueuedDetectors = new Queue<GESTUREDETECTION>();
    /// <summary>
    /// Last position per finger; entries are not removed when a drag ends.
    /// </summary>
    private static Dictionary<int, Vector2> m_CurrentPositions = new Dictionary<int, Vector2>();

    /// <summary>
    /// Finger whose position the Position properties return; SetPosition updates it before
    /// detectors run.
    /// </summary>
    private static int m_CurrentFingerID = 0;

    //--------------------------------------------------------------------

    public static Vector2 Position { get { return m_CurrentPositions[m_CurrentFingerID]; } }
    /// <summary>
    /// These read the current finger's position and throw KeyNotFoundException if none has been
    /// stored. nPosition divides by screen width and height; hnPosition divides both axes by
    /// height, keeping proportions: on 1920x1080, (1920,540) gives (1, 0.5) and about (1.78, 0.5).
    /// </summary>
    public static Vector2 nPosition { get { Vector2 pos = m_CurrentPositions[m_CurrentFingerID]; pos.x /= Screen.width; pos.y /= Screen.height; return pos; } }
    public static Vector2 hnPosition { get { Vector2 pos = m_CurrentPositions[m_CurrentFingerID]; pos.x /= Screen.height; pos.y /= Screen.height; return pos; } }


    /// <summary>
    /// Also makes this the current finger, so a detector reading Position during its Update sees
    /// the finger being processed.
    /// </summary>
    private void SetPosition(int id, Vector2 position)
    {
        m_CurrentFingerID = id;
        m_CurrentPositions[id] = position;
    }
    //--------------------------------------------------------------------

    private void Init()
    {
        SetupDetectorLookup();
    }

    //--------------------------------------------------------------------

    private void SetupDetectorLookup()
    {
        // TRIANGLE
        m_DetectorLookup.Add((int)TRICKGESTURE.TRIANGLE, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_TriDtctr));
        // SQUARE
        m_DetectorLookup.Add((int)TRICKGESTURE.SQUARE, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_SqrDtctr));
        // SPIRAL
        m_DetectorLookup.Add((int)TRICKGESTURE.SPIRAL, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_SpiDtctr));
        // TABLE
        m_DetectorLookup.Add((int)TRICKGESTURE.TABLE, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_TabDtctr));
        // U OF TABLE
        m_DetectorLookup.Add((int)TRICKGESTURE.U, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_UDtctr));
        // Z Gesture
        m_DetectorLookup.Add((int)TRICKGESTURE.Z, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_ZDtctr));

        // Triangle to square
        m_DetectorLookup.Add((int)TRICKGESTURE.TRIANGLE_SQUARE, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_TriDtctr, m_SqrDtctr));
        // Square to spiral
        m_DetectorLookup.Add((int)TRICKGESTURE.SQUARE_SPIRAL, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_SqrDtctr, m_SpiDtctr));
        // Spiral to Table
        m_DetectorLookup.Add((int)TRICKGESTURE.SPIRAL_TABLE, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_SpiDtctr, m_TabDtctr));
        // Table to u
        m_DetectorLookup.Add((int)TRICKGESTURE.TABLE_U, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_TabDtctr, m_UDtctr));
        // u to z
        m_DetectorLookup.Add((int)TRICKGESTURE.U_Z, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_UDtctr, m_ZDtctr));
        // z to triangle
        m_DetectorLookup.Add((int)TRICKGESTURE.Z_TRIANGLE, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_ZDtctr, m_TriDtctr));

        // Triangle to square to spiral
        m_DetectorLookup.Add((int)TRICKGESTURE.TRIANGLE_SQUARE_SPIRAL, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_TriDtctr, m_SqrDtctr, m_SpiDtctr));
        // Square to spiral to Table
        m_DetectorLookup.Add((int)TRICKGESTURE.SQUARE_SPIRAL_TABLE, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_SqrDtctr, m_SpiDtctr, m_TabDtctr));
        // Spiral to Table to u
        m_DetectorLookup.Add((int)TRICKGESTURE.SPIRAL_TABLE_U, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_SpiDtctr, m_TabDtctr, m_UDtctr));
        // Table to u to z
        m_DetectorLookup.Add((int)TRICKGESTURE.TABLE_U_Z, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_TabDtctr, m_UDtctr, m_ZDtctr));
        // u to z to triangle
        m_DetectorLookup.Add((int)TRICKGESTURE.U_Z_TRIANGLE, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_UDtctr, m_ZDtctr, m_TriDtctr));
        // z to triangle to square
        m_DetectorLookup.Add((int)TRICKGESTURE.Z_TRIANGLE_SQUARE, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_ZDtctr, m_TriDtctr, m_SqrDtctr));


        // TRICKS
        // TRIANGLE
        m_DetectorLookup.Add(1000, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_TriDtctr));
        // SQUARE
        m_DetectorLookup.Add(1001, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_SqrDtctr));
        // SPIRAL
        m_DetectorLookup.Add(1002, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_SpiDtctr));
        // TABLE
        m_DetectorLookup.Add(1003, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_TabDtctr));
        // U OF TABLE
        m_DetectorLookup.Add(1004, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_UDtctr));

        m_DetectorLookup.Add(1006, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_TriDtctr));
        // SQUARE
        m_DetectorLookup.Add(1007, (List<GESTUREDETECTION>)CollateList<GESTUREDETECTION>(m_SqrDtctr));

        // Must run after every entry above is added, because it copies each key's detector IDs
        // once.
        SetupGestureLookup();
    }

    //--------------------------------------------------------------------
    void Start()
    {
        TOUCHINPUT.RegisterDragCallbacks(StartDrag, UpdateDrag, EndDrag);
    }

    /// <summary>
    /// Replaces the queue with the detectors of each known type in argument order, skipping unknown
    /// IDs. Each type's gesture IDs are purged from the listener so that completions recorded
    /// earlier don't count. Drags already in progress keep their detectors.
    /// </summary>
    public static void SetupDetection(params int[] gestureIDs)
    {
        m_QueuedDetectors.Clear();

        foreach (int id in gestureIDs)
        {
            if (m_DetectorLookup.ContainsKey(id))
            {
                foreach (GESTUREDETECTION detector in  m_DetectorLookup[id])
                {
                    m_QueuedDetectors.Enqueue(detector);
                }
                bSetupDetectors = true;
                m_Listener.PurgeType(m_TypeIDConvertor[id].ToArray());
            }
        }
    }

    /// <summary>
    /// Succeeds only when the type's IDs appear in order in the listener. It then removes them, so
    /// a second call returns false until the gestures are done again, and clears the queue so no
    /// further drags are claimed.
    /// </summary>
    public static bool IsComplete(int type)
    {
        if (m_TypeIDConvertor.ContainsKey(type) && m_Listener.OrderedFind(m_TypeIDConvertor[type].ToArray()))
        {
            m_Listener.PurgeType(m_TypeIDConvertor[type].ToArray());
            bHasFrameGestureComplete = true;
            GESTUREGUIDECONTROLLER.OnGestureComplete();
            m_QueuedDetectors.Clear();
            return true;
        }
        return false;
    }

    private bool StartDrag(int fingerID, Vector2 pos)
    {
        // Drags are ignored unless timeScale is exactly 1, e.g. while paused or slowed down.
        if(Time.timeScale == 1)
        {
            Dbg_Print("Starting touch " + fingerID.ToString());
            // An empty queue, or a finger already tracked, leaves the drag unclaimed. The head is
            // peeked, not dequeued: Update removes it only once its ID is recorded, so a failed
            // attempt retries the same shape.
            if (m_QueuedDetectors.Count > 0 && !m_ActiveDragSequences.ContainsKey(fingerID))
            {
                SetPosition(fingerID, pos);
                m_ActiveDragSequences.Add(fingerID, new List<GESTUREDETECTION>());
                GESTUREDETECTION newGesture = m_QueuedDetectors.Peek().Instantiate();
                if (newGesture != null)
                {
                    newGesture.m_Listener = m_Listener;
                    newGesture.Init();
                    m_ActiveDragSequences[fingerID].Add(newGesture);
                }
                // Returns true even when Instantiate gave null; the finger is then tracked with no
                // detector, and EndDrag reports a failure.
                return true;
            }
        }
        return false;
    }

    private bool UpdateDrag(int fingerID, Vector2 pos)
    {
        Dbg_Print("Updating touch " + fingerID.ToString());
        if (m_ActiveDragSequences.ContainsKey(fingerID))
        {
            // The position is stored before the detectors update, so they read this finger's new
            // point.
            SetPosition(fingerID, pos);
            foreach (GESTUREDETECTION detector in m_ActiveDragSequences[fingerID])
            {
                detector.Update();
            }
            return true;
        }
        else
        {
            Debug.LogWarning("GESTURES: UpdateDrag called with: Unexpected finger id");
            return false;
        }
    }

    private void EndDrag(int fingerID, Vector2 pos)
    {
        Dbg_Print("ending touch " + fingerID.ToString());
        if (m_ActiveDragSequences.ContainsKey(fingerID))
        {
            SetPosition(fingerID, pos);
            // Any one detector finishing counts as success. With none, including an empty list,
            // the guide is told the gesture failed. The finger's entry is removed either way, so
            // its next touch starts over.
            bool bAnyGestureSucceeded = false;
            foreach (GESTUREDETECTION detector in m_ActiveDragSequences[fingerID])
            {
                detector.OnEnd();
                bAnyGestureSucceeded |= detector.bIsComplete;
            }

            if (!bAnyGestureSucceeded)
            {
                GESTUREGUIDECONTROLLER.OnGestureFailed();
            }

            m_ActiveDragSequences.Remove(fingerID);
        }
    }

    //--------------------------------------------------------------------

    public static void DebugShow(params int[] gestureIDs)
    {
        Debug.LogWarning("GESTURES::DebugShow(...): Mobile Gestures Not Implemented");
    }

    //--------------------------------------------------------------------

    void Awake()
    {
        Init();
    }
    void Update()
    {
        // Cleared at the start of this component's Update, so the flag reports completions found
        // after that point, here or in IsComplete.
        bHasFrameGestureComplete = false;
        // Looks for the head's m_ID anywhere in the listener. Dequeuing lets the next drag use the
        // next shape of a sequence, e.g. TRIANGLE_SQUARE moves from triangle to square. The
        // recorded ID stays until IsComplete or a purge removes it.
        if (m_QueuedDetectors.Count > 0 && m_Listener.Find(m_QueuedDetectors.Peek().m_ID))
        {
            m_QueuedDetectors.Dequeue();
            bHasFrameGestureComplete = true;
            GESTUREGUIDECONTROLLER.OnGestureComplete();
        }
    }




    private static bool bHasFrameGestureComplete = false;
    public static bool HasFrameGestureComplete()
    {
        return bHasFrameGestureComplete;
    }

    private void SetupGestureLookup()
    {
        // Each key's list holds its detectors' m_IDs in order, e.g. TRIANGLE_SQUARE maps to the
        // triangle's ID, then the square's. IsComplete and SetupDetection match against these.
        if (m_DetectorLookup.Count > 0)
        {
            foreach (int key in m_DetectorLookup.Keys)
            {
                m_TypeIDConvertor.Add(key, new List<int>());
                foreach (GESTUREDETECTION gesture in m_DetectorLookup[key])
                {
                    m_TypeIDConvertor[key].Add(gesture.m_ID);
                }

            }
        }
        else
        {
            Debug.LogWarning("m_DetectorLookup is empty, expect Gesture detection issues");
        }
    }

    /// <summary>
    /// Copies the arguments into a new List; callers cast the result back to List, which holds
    /// because that is the object returned.
    /// </summary>
    private IEnumerable<T> CollateList<T>(params T[] items)
    {
        List<T> output = new List<T>();
        foreach (T item in items)
        {
            output.Add(item);
        }
        return output;
    }

    /// <summary>
    /// Removes every recorded instance of each of the action's gesture IDs; an unknown actionID
    /// does nothing.
    /// </summary>
    public static void PurgeAction(int actionID)
    {
        if (m_TypeIDConvertor.ContainsKey(actionID))
        {
            foreach (int gestureType in m_TypeIDConvertor[actionID])
            {
                m_Listener.PurgeType(gestureType);
            }
        }
    }

    /// <summary>
    /// Returns a copy of the type's gesture IDs, or null for an unknown type.
    /// </summary>
    public static int[] ConvertID(int id)
    {
        if (m_TypeIDConvertor.ContainsKey(id))
            return m_TypeIDConvertor[id].ToArray();

        return null;
    }

    /// <summary>
    /// List.Contains compares references here, so a given detector instance is wired to the
    /// listener and initialised at most once.
    /// </summary>
    private static void AddDetector(GESTUREDETECTION gd)
    {
        if (!m_ActiveDetectors.Contains(gd))
        {
            gd.m_Listener = m_Listener;
            gd.Init();
            m_ActiveDetectors.Add(gd);
        }
    }

    /// <summary>
    /// Returns the first detector in the finger's current drag whose m_ID equals type. Returns null
    /// if the finger has no drag or there is no match.
    /// </summary>
    public static GESTUREDETECTION GetGestureDetectorForType(int fingerID, GESTUREDETECTORID type)
    {
        if(m_ActiveDragSequences.ContainsKey(fingerID))
        {
            GESTUREDETECTION[] queue = m_ActiveDragSequences[fingerID].ToArray();
            foreach(GESTUREDETECTION gesture in queue)
            {
                if(gesture.m_ID == (int)type)
                    return gesture;
            }
        }
        return null;
    }

    /// <summary>
    /// Logs only while bDoDebugPrint is true; callers still build the message string.
    /// </summary>
    private static void Dbg_Print(object message)
    {
        if (bDoDebugPrint) PERSISTANTCONTROL.AndroidDebugLog(message.ToString());

    }

    static bool bSetupDetectors = false;
    static bool bDoDebugPrint = false;
}
