/*
 * Gives how long a gesture sequence lasts by summing per-gesture lengths from a static table that
 * fills itself on first use, and passes animate-in requests to the gesture display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class JOHNDOECONTROLLER : MonoBehaviour {

    static Dictionary<int, float> m_SequenceLengths = new Dictionary<int, float>();
    static bool m_Initialised = false;
    public static bool IgnoreRepeatSequences = false;

    /// <summary>
    /// Each length is a frame count over 30 frames per second, so 90 frames gives 3 seconds and 120
    /// gives 4. The m_Initialised flag keeps this from running twice, since Dictionary.Add throws
    /// on a duplicate key.
    /// </summary>
    static void Init()
    {
        float framerate = 30.0f;
        m_SequenceLengths.Add((int)GESTUREDETECTORID.GESTURE_TABLE, 90.0f / framerate);
        m_SequenceLengths.Add((int)GESTUREDETECTORID.GESTURE_U, 90.0f / framerate);
        m_SequenceLengths.Add((int)GESTUREDETECTORID.GESTURE_SQUARE, 120.0f / framerate);
        m_SequenceLengths.Add((int)GESTUREDETECTORID.GESTURE_TRIANGLE, 99.0f / framerate);
        m_SequenceLengths.Add((int)GESTUREDETECTORID.GESTURE_Z, 90.0f / framerate);
        m_SequenceLengths.Add((int)GESTUREDETECTORID.GESTURE_SPIRAL, 105.0f / framerate);

        m_Initialised = true;
    }

    /// <summary>
    /// Each ID from GESTURES.ConvertID adds its table length and unknown IDs add nothing; for
    /// example TABLE plus SQUARE gives 3 + 4 = 7 seconds, and a null array gives 0.
    /// </summary>
    public static float GetSequenceLength(int ID)
    {
        if (!m_Initialised)
            Init();

        int[] IDs = GESTURES.ConvertID(ID);
        float ret = 0.0f;
        if (IDs != null)
        {
            foreach (int curID in IDs)
            {
                if (m_SequenceLengths.ContainsKey(curID))
                    ret += m_SequenceLengths[curID];
            }
        }
        return ret;
    }

    public static void AnimateIn(int seq, bool bQuick = false)
    {
        GESTUREDISPLAY.DisplayGesture(seq, null, null);
    }

    public static void AnimateOut(bool bQuick = false)
    {
    }

    public static void SetTimer(float val)
    {

    }

    public static void SetTimerColour(Color col)
    {

    }

}
