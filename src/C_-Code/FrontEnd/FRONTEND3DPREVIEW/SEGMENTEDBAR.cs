/*
 * Shows a value as a row of lit segments, stepped by left and right 3D buttons. Start tags the two
 * buttons with the LEFT and RIGHT ids, routes their hit, enter and exit events back here and
 * registers them with the BUTTONCONTROLLER on the same object. A hit moves the integer level by
 * one segment, and SetBarLevel rounds, stores and displays the level, then calls the change
 * listeners. Enter and exit events reach listeners with this bar's m_ID, not the button's id.
 */
using UnityEngine;
using System.Collections.Generic;

public class SEGMENTEDBAR : MonoBehaviour
{
    public int m_ID = -1;
    private float m_fCurrentVal;
    private int m_iCurrentVal;
    enum BUTTONS { LEFT, RIGHT }

    private List<BUTTON3D.BTNID_CALLBACK> m_OnChangeCBs = new List<BUTTON3D.BTNID_CALLBACK>(); 
    private List<BUTTON3D.BTNID_CALLBACK> m_OnEnterCBs = new List<BUTTON3D.BTNID_CALLBACK>(); 
    private List<BUTTON3D.BTNID_CALLBACK> m_OnExitCBs = new List<BUTTON3D.BTNID_CALLBACK>();

    public GameObject[] m_BarSegments;
    public BUTTON3D m_LeftButton;
    public BUTTON3D m_RightButton;
    private BUTTONCONTROLLER m_BtnCtrlr;

    // Use this for initialization
    void Start()
    {
        m_LeftButton.m_ID = (int)BUTTONS.LEFT;
        m_RightButton.m_ID = (int)BUTTONS.RIGHT;
        m_LeftButton.AddHitCallback(OnButtonDown);
        m_RightButton.AddHitCallback(OnButtonDown);
        m_LeftButton.AddExitCallback(OnButtonExit);
        m_RightButton.AddExitCallback(OnButtonExit);
        m_LeftButton.AddEnterCallback(OnButtonEnter);
        m_RightButton.AddEnterCallback(OnButtonEnter);
        m_BtnCtrlr = GetComponent<BUTTONCONTROLLER>();
        m_BtnCtrlr.AddButton(m_LeftButton);
        m_BtnCtrlr.AddButton(m_RightButton);

        SetSegmentEnables();
    }

    private void OnButtonDown(int ID)
    {
        switch ((BUTTONS)ID)
        {
            case BUTTONS.LEFT : 
                // The level runs from 0 to the segment count inclusive, so 5 segments give 6
                // states.
                m_iCurrentVal = Mathf.Clamp(m_iCurrentVal - 1, 0, m_BarSegments.Length);
                break;

            case BUTTONS.RIGHT :
                m_iCurrentVal = Mathf.Clamp(m_iCurrentVal + 1, 0, m_BarSegments.Length);
                break;
        }

        // Goes through the float path so display and change callbacks are handled in one place;
        // e.g. 3 of 5 becomes 0.6, which rounds back to 3.
        SetBarLevel(((float)m_iCurrentVal) / ((float)m_BarSegments.Length));
    }

    private void OnButtonExit(int ID)
    {
        foreach (BUTTON3D.BTNID_CALLBACK bc in m_OnExitCBs)
        {
            bc(m_ID);
        }        
    }

    private void OnButtonEnter(int ID)
    {
        foreach (BUTTON3D.BTNID_CALLBACK bc in m_OnEnterCBs)
        {
            bc(m_ID);
        }
    }

    public void AddChangeCallback(BUTTON3D.BTNID_CALLBACK cb)
    {
        // A listener that is already registered is not added again, so each listener in this list
        // is called at most once per change.
        if (m_OnChangeCBs.Contains(cb))
            return;

        m_OnChangeCBs.Add(cb);
    }

    public void AddExitCallback(BUTTON3D.BTNID_CALLBACK cb)
    {
        if (m_OnExitCBs.Contains(cb))
            return;

        m_OnExitCBs.Add(cb);        
    }

    public void AddEnterCallback(BUTTON3D.BTNID_CALLBACK cb)
    {
        if (m_OnEnterCBs.Contains(cb))
            return;

        m_OnEnterCBs.Add(cb);
    }

    private void SetSegmentEnables()
    {
        for (int i = 0; i < m_BarSegments.Length; ++i)
        {
            // Segment i is lit when i is below the level, so level 0 lights none and a level equal
            // to the count lights all.
            m_BarSegments[i].renderer.enabled = (i <= m_iCurrentVal-1);
        }
    }

    public void SetBarLevel(float lvl, bool bDoCallbacks = true)
    {
        // Rounds to the nearest segment; e.g. 0.55 with 5 segments gives 2.75 + 0.5 = 3.25,
        // truncated to 3 and stored back as 0.6.
        m_iCurrentVal = (int)(Mathf.Clamp01(lvl) * ((float)m_BarSegments.Length) + 0.5f);
        m_fCurrentVal = ((float)m_iCurrentVal) / ((float)m_BarSegments.Length);
        SetSegmentEnables();

        // Passing false sets the bar without notifying the change listeners.
        if(bDoCallbacks)
        {
            foreach (BUTTON3D.BTNID_CALLBACK bc in m_OnChangeCBs)
            {
                bc(m_ID);
            }
        }
    }

    public void OnTap(Vector2 pos)
    {
        m_BtnCtrlr.OnTouchTap(pos);
    }

    public float GetBarLevel()
    {
        return m_fCurrentVal;
    }
}
