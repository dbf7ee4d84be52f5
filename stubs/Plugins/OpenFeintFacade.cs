// Stand-in for the OpenFeint plug-in: no server; what it is asked it writes to the log.
using UnityEngine;

public class OpenFeintFacade
{
	bool m_Initialized;

	public bool isInitialized() { return m_Initialized; }

	public void Init(string appName, string productKey, string productSecret, string appId)
	{
		m_Initialized = true;
		Debug.Log("OpenFeint: initialised " + appName);
	}

	public void Dispose() { m_Initialized = false; }

	public void OpenDashboard() { Debug.Log("OpenFeint: dashboard"); }

	public void SubmitHighScore(long score, string displayText, string leaderboardId)
	{
		Debug.Log("OpenFeint: high score " + displayText + " to " + leaderboardId);
	}

	public void UnlockAchievement(int achievementId) { Debug.Log("OpenFeint: achievement " + achievementId); }
}
