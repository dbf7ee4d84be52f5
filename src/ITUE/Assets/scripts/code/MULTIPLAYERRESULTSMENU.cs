/*
 * Shows ranked multiplayer results. Start collects up to ten "Player_N" rows of text meshes and
 * stars, and SetupDisplay fills them from the sorted profile scores. Any tap requests
 * MULTIPLAYER_TOTALS through GetNextState. AnimateOut starts a two-second timer, after which
 * Update deactivates the hierarchy. AnimateIn reactivates it through SetRenderState, which clears
 * the stars, and then refills the rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class MULTIPLAYERRESULTSMENU : MonoBehaviour {

    private const FRONTENDCONTROLLER.MenuState m_StateFollowingMe = FRONTENDCONTROLLER.MenuState.MULTIPLAYER_TOTALS;
    private const FRONTENDCONTROLLER.MenuState m_CurrentState = FRONTENDCONTROLLER.MenuState.MULTIPLAYER_RESULTS;

    private List<ResultsField> m_ResultFields;
    private ANIMATIONWRAPPER m_AnimWrapper;

    private FRONTENDCONTROLLER.MenuState m_NextState;
    private bool m_bIsAnimatingOut;
    private bool m_bEnable;
    private bool m_bIsRendering = true;
    private float m_fFadeOutTime;

    private List<GAMERESULT> m_GameResults;

    private void Start() {
        m_NextState = m_CurrentState;

        m_ResultFields = new List<ResultsField>();

        m_AnimWrapper = GetComponent<ANIMATIONWRAPPER>();

        Transform textMeshRoot = transform.FindChild("TextMeshRoot");
        if(textMeshRoot != null) {
            ResultsField results = null;
            Transform currentTransform = null;
            TextMesh currentMesh = null;
            // Looks up Player_1 to Player_10. Missing rows are skipped, so the list can be shorter
            // and slot i is the i-th row found.
            for(int i = 1; i <= 10; i++) {
                currentTransform = textMeshRoot.transform.FindChild("Player_" + i);
                if(currentTransform) {
                    results = new ResultsField();
                    currentMesh = currentTransform.FindChild("Name_Dummy/NumberText").GetComponent<TextMesh>();
                    results.m_PositionText = currentMesh;
                    currentMesh = currentTransform.FindChild("Name_Dummy/TitleText").GetComponent<TextMesh>();
                    results.m_ProfileText = currentMesh;
                    currentMesh = currentTransform.FindChild("Total_Dummy/TitleText").GetComponent<TextMesh>();
                    results.m_ScoreText = currentMesh;

                    results.SetupStars(currentTransform.FindChild("Stars"));

                    m_ResultFields.Add(results);
                }
            }
        }

        m_bIsRendering = true;
        m_bEnable = false;
        // The timer starts at 2.0 with animating-out set, so the first Update deactivates the menu
        // straight away.
        m_bIsAnimatingOut = true;
        m_fFadeOutTime = 2.0f;
        m_AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
        m_AnimWrapper.Pause();
    }

    private void Update() {
        if(!m_bEnable) { //if disabled
            if(m_bIsAnimatingOut) {
                // Deactivation waits two seconds so the out transition can play, and it happens
                // only once per AnimateOut.
                if(m_fFadeOutTime < 2.0f) {
                    m_fFadeOutTime += Time.deltaTime;
                }
                else {
                    SetRenderState(false);
                    m_bIsAnimatingOut = false;
                }
            }
            return;
        }
    }

    private ResultsField GetResultsPositions(int index) {
        return m_ResultFields[index];
    }

    public FRONTENDCONTROLLER.MenuState GetNextState() {
        return m_NextState;
    }

    /// <summary>
    /// Any tap position advances to the totals screen.
    /// </summary>
    public void OnTap(Vector2 pos) {
        m_NextState = FRONTENDCONTROLLER.MenuState.MULTIPLAYER_TOTALS;
    }

    private void SetRenderState(bool state) {
        // Only a real change does work. Turning on clears every row's stars and repopulates them.
        if(m_bIsRendering != state) {
            gameObject.SetActiveRecursively(state);
            if(state) {
                m_ResultFields.ForEach(x => x.ClearStars());
                SetupDisplay();
            }
            m_bIsRendering = state;
        }
    }

    /// <summary>
    /// Sets up the display data based on the profile.
    /// </summary>
    private void SetupDisplay() {
        // Rank i+1 goes into row i. Rows past the result count get empty text; for example, three
        // results with ten rows leave rows 4 to 10 blank.
        PERSISTANTCONTROL.GetSortedProfileScores(out m_GameResults);
        for(int i = 0; i < m_ResultFields.Count; ++i) {
            if(i < m_GameResults.Count) {
                m_ResultFields[i].m_PositionText.text = (i + 1).ToString() + ".";
                m_ResultFields[i].m_ProfileText.text = m_GameResults[i].Player;
                m_ResultFields[i].m_ScoreText.text = m_GameResults[i].TotalScore.ToString();
                m_ResultFields[i].SetStars(m_GameResults[i].Rating);
            }
            else {
                m_ResultFields[i].m_PositionText.text = string.Empty;
                m_ResultFields[i].m_ProfileText.text = string.Empty;
                m_ResultFields[i].m_ScoreText.text = string.Empty;
            }
        }
    }

    public void AnimateIn() {
        // This call refreshes the rows only when the menu was hidden, while the SetupDisplay call
        // below always refreshes.
        SetRenderState(true);
        m_AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
        m_bIsAnimatingOut = false;

        m_bEnable = true;

        SetupDisplay();
    }

    public void AnimateOut() {
        m_AnimWrapper.PlayNow("MenuItem_Transition_out", WrapMode.Once);
        m_bIsAnimatingOut = true;
        // Resetting the timer starts the two-second countdown that Update uses before hiding the
        // menu.
        m_fFadeOutTime = 0.0f;

        m_bEnable = false;
        m_fFadeOutTime = 0.0f;
    }
}
