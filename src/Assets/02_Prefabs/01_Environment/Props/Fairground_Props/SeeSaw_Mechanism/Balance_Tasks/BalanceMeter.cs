using UnityEngine;

/// <summary>
/// Moves two target spots along y and checks that both rings sit within m_fAcceptDistance of them;
/// each hold for ReqHoldTime counts one balance, and CompleteTime limits the whole task.
/// </summary>
public class BALANCEMETER : MonoBehaviour
{
	public GameObject LeftSpot;
	public GameObject RightSpot;
	public float SpotSpeed = 1f;

	// Data Collection
	public GameObject LeftRing;
	public GameObject RightRing;

	/// <summary>
	/// Local y range of the spots; normalised 0 maps to yBottom and 1 to yTop.
	/// </summary>
	private float yTop = 0.2f;
	private float yBottom = -0.13f;

	/// <summary>
	/// Ring scale and accept distance run from the top value at difficulty 0 to the bottom value at
	/// difficulty 1.
	/// </summary>
	private float sTop = 0.4f;
	private float sBottom = 0.3f;

	private float accTop = 0.05f;
	private float accBottom = 0.015f;

	public ANIMATIONCONTROLLER TimerOuter = null;
	public ANIMATIONCONTROLLER TimerInner = null;

	// Teeter Timer
	public float m_fLeftSpotWant;
	public float m_fRightSpotWant;
	public float m_fLeftSpotCurrent;
	public float m_fRightSpotCurrent;

	public float m_fLeftRingCurrent;
	public float m_fRightRingCurrent;

	public float m_fCompleteTime;
	public float m_fHoldTime;

	// Balance Requirements
	public int NumBalances = 5;
	public float CompleteTime = 5f;
	public float ReqHoldTime = 1f;
	public int m_iNumBalancesRemain = 5;
	public float m_fRingScale;
	public float m_fAcceptDistance;

	public bool m_bReady;
	public bool m_bFinished;
	public bool m_bPassed;

	public TextMesh Counter = null;

	// Test Vars 
	public float TestSpotPosL = 0.5f;
	public float TestSpotPosR = 0.5f;
	public float TestDifficulty = 0.5f;
	public float TestMainTimer = 10f;
	public float TestHoldTimer = 0.5f;
	public int TestNumBalances = 1;

	// Use this for initialization
	void Start ()
	{
		TimerOuter.AddAnimationSequence(0, new string[] { "Timer_edit" });
		TimerOuter.DefaultSequence = 0;
		// Speed 0 so the timers only show the positions set from code.
		TimerOuter.DefaultSpeed = 0f;

		TimerInner.AddAnimationSequence(0, new string[] { "Timer_edit" });
		TimerInner.DefaultSequence = 0;
		TimerInner.DefaultSpeed = 0f;

		m_bFinished = false;
		m_bPassed = false;
		m_bReady = false;

		// Setup the spot positions
		GenerateSpotPositions();
	}

	// Update is called once per frame
	void Update()
	{
		// Move towards the spot position
		m_fLeftSpotCurrent = Mathf.MoveTowards(m_fLeftSpotCurrent, m_fLeftSpotWant, Time.deltaTime * SpotSpeed);
		// MoveTowards caps the step at SpotSpeed units per second, so the spot never overshoots.
		m_fRightSpotCurrent = Mathf.MoveTowards(m_fRightSpotCurrent, m_fRightSpotWant, Time.deltaTime * SpotSpeed);

		Vector3 vCurrentSpotPos = LeftSpot.transform.localPosition;
		vCurrentSpotPos.y = m_fLeftSpotCurrent;
		LeftSpot.transform.localPosition = vCurrentSpotPos;

		vCurrentSpotPos = RightSpot.transform.localPosition;
		vCurrentSpotPos.y = m_fRightSpotCurrent;
		RightSpot.transform.localPosition = vCurrentSpotPos;

		// Move the ring to match
		Vector3 vCurrentRingPos = LeftRing.transform.localPosition;
		vCurrentRingPos.y = m_fLeftRingCurrent;
		LeftRing.transform.localPosition = vCurrentRingPos;

		vCurrentRingPos = RightRing.transform.localPosition;
		vCurrentRingPos.y = m_fRightRingCurrent;
		RightRing.transform.localPosition = vCurrentRingPos;

		// Do i think we are ready?
		bool bReadyL = Mathf.Abs(m_fLeftRingCurrent - m_fLeftSpotCurrent) <= m_fAcceptDistance;
		bool bReadyR = Mathf.Abs(m_fRightRingCurrent - m_fRightSpotCurrent) <= m_fAcceptDistance;

		LeftSpot.renderer.material.color = bReadyL == true ? Color.green : Color.red;
		RightSpot.renderer.material.color = bReadyR == true ? Color.green : Color.red;
		
		// Show that we are ready
		if (bReadyL == true && bReadyR == true)
		{
			// Stays true once both rings line up, until Reset.
			m_bReady = true;
		}

		// Validation and win condition related stuff
		if (m_bFinished == false)
		{
			TimerOuter.renderer.material.color = Color.white;
			
			// Main complete time
			m_fCompleteTime += (Time.deltaTime / CompleteTime);

			// Hold timer is countable while we are both ready
			if (bReadyL == true && bReadyR == true)
			{
				m_fHoldTime += (Time.deltaTime / ReqHoldTime);
				TimerInner.renderer.material.color = Color.green;
			}
			else
			{
				// Drains twice as fast as it fills, so losing alignment costs double.
				m_fHoldTime -= (Time.deltaTime / ReqHoldTime)*2f;
				TimerInner.renderer.material.color = Color.red;
			}

			// Clamp the hold time values
			m_fHoldTime = Mathf.Clamp(m_fHoldTime, 0f, 1f);

			// Fail condition
			if (m_fCompleteTime >= 1f)
			{
				m_bFinished = true;
				m_bPassed = false;
			}

			// Check the state of the hold timer
			if (m_fHoldTime >= 1f)
			{
				// Checked after the fail test, so a last balance reached in the same frame as the
				// time limit counts as a pass.
				m_iNumBalancesRemain--;
				
				if( m_iNumBalancesRemain <= 0 )
				{
					// Finished and achieved the goal!
					m_bFinished = true;
					m_bPassed = true;
				}
				else
				{
					// Reset the check to see if we have done it more times
					m_fHoldTime = 0f;

					// Reset the spot positions
					GenerateSpotPositions();
				}
			}

			// Set the two animation controllers - NOTE: Set to 0.999f on the completion timer because 1.0f reverts to the 0 start position
			TimerOuter.SetAnimationPosition(0, Mathf.Clamp(m_fCompleteTime, 0f, 0.999f));
			TimerInner.SetAnimationPosition(0, Mathf.Clamp(m_fHoldTime, 0f, 0.999f));
		}
		else
		{
			// We are finished so lets show it!
			TimerOuter.SetAnimationPosition(0, 0.999f);
			TimerInner.SetAnimationPosition(0, 0f);

			// Show the colour success or fail?
			TimerOuter.renderer.material.color = m_bPassed == true ? Color.green : Color.red;
		}

		// Show the remaining balances count
		Counter.text = m_iNumBalancesRemain.ToString();
	}

	// Move the two spots into two fardistance poisitions - across the y axis
	void GenerateSpotPositions()
	{
		int iSafety = 0;

		// Make sure we are not starting on the same positions and at the desired distance apart
		float fLeft = (m_fLeftSpotWant-yBottom)/(yTop-yBottom);// Normalise into 0 - 1;
		float fRight = (m_fRightSpotWant - yBottom) / (yTop - yBottom); // Normalise into 0 - 1;
		// Random value 0 to 0.999 in steps of 0.001; up to ten retries to land at least 0.2 from
		// the old left spot, after which the last value is kept.
		float fValue = (float)(Random.Range(0, 1000)) / 1000f;
		while (iSafety < 10 && Mathf.Abs(fLeft - fValue) < 0.2f)
		{
			fValue = (float)(Random.Range(0, 1000)) / 1000f;
			iSafety++;
		}

		iSafety = 0;
		float fValue2 = (float)(Random.Range(0, 1000)) / 1000f;
		// Retries only while the value is near both the old right spot and the new left value,
		// again at most ten times.
		while ( iSafety < 10 && ( Mathf.Abs(fRight - fValue2) < 0.2f && Mathf.Abs(fValue - fValue2) < 0.2f ) )
		{
			fValue2 = (float)(Random.Range(0, 1000)) / 1000f;
			iSafety++;
		}

		// Control via function calls
		SetLeftRequirement(fValue);
		SetRightRequirement(fValue2);
	}

	// Set the left requirement
	void SetLeftRequirement(float percent)
	{
		// E.g. percent 0.5 gives -0.13 + 0.5 * 0.33 = 0.035.
		m_fLeftSpotWant = yBottom + Mathf.Clamp01(percent)*(yTop-yBottom);
	}

	// Set the right requirement
	void SetRightRequirement(float percent)
	{
		m_fRightSpotWant = yBottom + Mathf.Clamp01(percent) * (yTop - yBottom);
	}

	public void SetDifficulty(float percent)
	{
		// E.g. difficulty 0.5 gives ring scale 0.35 and accept distance 0.0325.
		m_fRingScale = sBottom + Mathf.Clamp01(1f - percent)*(sTop-sBottom);
		m_fAcceptDistance = accBottom + Mathf.Clamp01(1f - percent) * (accTop - accBottom);
		LeftRing.transform.localScale = Vector3.one * m_fRingScale;
		RightRing.transform.localScale = Vector3.one * m_fRingScale;
	}

	public void SetupBalanceRequirements(float TimeToComplete, float TimeToHoldTime, int NumberOfBalances)
	{
		// Floors keep the per-frame divisions by these times finite and require at least one
		// balance.
		CompleteTime = Mathf.Max(TimeToComplete, 0.001f);
		ReqHoldTime = Mathf.Max(TimeToHoldTime, 0.001f);
		NumBalances = Mathf.Max(NumberOfBalances, 1);

		// Timers and flags are left alone here; Reset clears them.
		m_iNumBalancesRemain = NumBalances;
	}

	// Reset the current instance
	public void Reset()
	{
		m_bReady = false;
		m_bFinished = false;
		m_bPassed = false;
		// Uses the NumBalances from the last setup call.
		m_iNumBalancesRemain = NumBalances;
		m_fCompleteTime = 0f;
		m_fHoldTime = 0f;
	}

	public bool IsFinished()
	{
		return m_bFinished;
	}

	public bool WasSuccessful()
	{
		return m_bPassed;
	}
}
