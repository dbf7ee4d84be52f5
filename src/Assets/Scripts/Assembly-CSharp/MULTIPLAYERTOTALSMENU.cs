/*
 * Shows the multiplayer cumulative score table. Start gathers the text rows under TextMeshRoot,
 * and the first Update hides the object. AnimateIn shows the object, plays the entry animation and
 * fills the rows from PERSISTANTCONTROL's cumulative scores. AnimateOut plays the exit animation,
 * and Update hides the object two seconds later. A tap changes the value GetNextState returns from
 * MULTIPLAYER_TOTALS to LEVELSELECT.
 */
using UnityEngine;
using System.Collections.Generic;

public class MULTIPLAYERTOTALSMENU : MonoBehaviour
{
    const FRONTENDCONTROLLER.MenuState m_StateFollowingMe = FRONTENDCONTROLLER.MenuState.LEVELSELECT;
    const FRONTENDCONTROLLER.MenuState m_CurrentState = FRONTENDCONTROLLER.MenuState.MULTIPLAYER_TOTALS;

    List<GAMERESULT> m_GameResults;
    List<ResultsField> m_ResultFields;
    ANIMATIONWRAPPER m_AnimWrapper;

    /// <summary>
    /// Set to MULTIPLAYER_TOTALS in Start; only OnTap changes it after that.
    /// </summary>
    FRONTENDCONTROLLER.MenuState m_NextState;

    bool m_bIsRendering = true;
    bool m_bIsAnimatingOut;
    bool m_bEnable;
    /// <summary>
    /// Seconds counted by Update after AnimateOut; the object is hidden once this reaches 2.
    /// </summary>
    float m_fFadeOutTime;

    void Start()
    {
        m_NextState = FRONTENDCONTROLLER.MenuState.MULTIPLAYER_TOTALS;

        m_ResultFields = new List<ResultsField>();
        m_AnimWrapper = GetComponent<ANIMATIONWRAPPER>();

        Transform t = transform.FindChild("TextMeshRoot");
        if (t != null)
        {
            ResultsField r = null;
            Transform tplayer = null;

            // Looks for rows Player_1 to Player_10 and skips any that are missing, so list index i
            // need not match row name Player_(i+1) when there are gaps.
            for (int i = 1; i <= 10; ++i)
            {
                tplayer = t.transform.FindChild("Player_" + i);
                if (tplayer)
                {
                    r = new ResultsField();
                    r.m_PositionText = tplayer.FindChild("Name_Dummy/NumberText").GetComponent<TextMesh>();
                    r.m_ProfileText = tplayer.FindChild("Name_Dummy/TitleText").GetComponent<TextMesh>();
                    r.m_ScoreText = tplayer.FindChild("Total_Dummy/TitleText").GetComponent<TextMesh>();
                    m_ResultFields.Add(r);
                }
            }
        }

        // Setting the timer to its limit with animating-out on makes the first Update call
        // SetRenderState(false) at once, so the menu starts hidden until AnimateIn.
        m_bIsRendering = true;
        m_bEnable = false;
        m_bIsAnimatingOut = true;
        m_fFadeOutTime = 2.0f;
        m_AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
        m_AnimWrapper.Pause();
    }

    void Update()
    {
        if (!m_bEnable)
        {
            if (m_bIsAnimatingOut)
            {
                // Counts with Time.deltaTime, so the two-second wait follows scaled game time.
                if (m_fFadeOutTime < 2.0f)
                {
                    m_fFadeOutTime += Time.deltaTime;
                }
                else
                {
                    SetRenderState(false);
                    m_bIsAnimatingOut = false;
                }
            }
        }
    }

    /// <summary>
    /// Throws for an index outside the rows found in Start, which can be fewer than ten.
    /// </summary>
    ResultsField GetResultsPositions(int index)
    {
        return m_ResultFields[index];
    }

    public FRONTENDCONTROLLER.MenuState GetNextState()
    {
        return m_NextState;
    }

    public void OnTap(Vector2 pos)
    {
        // The tap position is not checked; any tap selects level select.
        m_NextState = FRONTENDCONTROLLER.MenuState.LEVELSELECT;
    }

    void SetRenderState(bool state)
    {
        // Acts only when the state changes, so repeated calls with the same value do nothing.
        if (m_bIsRendering != state)
        {
            gameObject.SetActiveRecursively(state);
            if (state)
            {
				// Rows are cleared before each show; rows whose stars were never set up are left
				// as they are.
				m_ResultFields.ForEach(x => x.ClearStars());
                SetupDisplay();
            }
            m_bIsRendering = state;
        }
    }

    void SetupDisplay()
    {
        List<MULTIPLAYERGAMERESULT> cumulativeScoreResults;
        PERSISTANTCONTROL.GetMultiplayerCumulativeScore(out cumulativeScoreResults);

        // Rows are filled in list order. For example, with 3 results and 10 rows, rows 0 to 2 show
        // "1.", "2.", "3." with name and score, and rows 3 to 9 are blanked.
        for (int i = 0; i < m_ResultFields.Count; ++i)
        {
            if (i < cumulativeScoreResults.Count)
            {
                m_ResultFields[i].m_PositionText.text = (i + 1).ToString() + "."; ;
                m_ResultFields[i].m_ProfileText.text = cumulativeScoreResults[i].Player;
                m_ResultFields[i].m_ScoreText.text = cumulativeScoreResults[i].Score.ToString();
            }
            else
            {
                m_ResultFields[i].m_PositionText.text = string.Empty;
                m_ResultFields[i].m_ProfileText.text = string.Empty;
                m_ResultFields[i].m_ScoreText.text = string.Empty;
            }
        }
    }

    public void AnimateIn()
    {
        SetRenderState(true);
        m_AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
        m_bIsAnimatingOut = false;
        m_bEnable = true;
        // SetRenderState only refreshes the rows when the object was hidden, so this call also
        // refreshes the scores when the menu is already visible.
        SetupDisplay();
    }

    public void AnimateOut()
    {
        m_AnimWrapper.PlayNow("MenuItem_Transition_out", WrapMode.Once);
        // Update restarts the count from zero and hides the object about two seconds later, after
        // the exit animation.
        m_bIsAnimatingOut = true;
        m_fFadeOutTime = Time.time;
        m_bEnable = false;
        m_fFadeOutTime = 0.0f;
    }
}
