/*
 * Shows a group of numbered stage markers (BLNMDLHUDSTAGE) and switches between them. Awake hides
 * all child renderers and disables every stage. SetEnabled turns them back on. SetCurrentStage
 * fades in the stage whose m_iStageNum matches and fades out the rest. SetCompletedStage marks
 * every stage up to a number as completed.
 */
using UnityEngine;

public class BLNMDLHUDSET : MonoBehaviour
{
	public BLNMDLHUDSTAGE[] m_ModelStages;

	private int m_iCurrentStage;

	// Use this for initialization
	void Awake ()
	{
		SetEnabled(false);
	}

	public void SetEnabled(bool bEnable = true)
	{
		Renderer[] rends = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in rends)
		{
			// Skips this object's own renderer, so only child renderers are toggled.
			if(rend != renderer)
			{
				rend.enabled = bEnable;
			}
		}

		foreach(BLNMDLHUDSTAGE stage in m_ModelStages)
		{
			stage.enabled = bEnable;
		}
	}

	public void SetCurrentStage(int iStage)
	{
		// Stage numbers are 1-based; for example, 0 becomes 1 and any value above the array length
		// becomes the last stage.
		m_iCurrentStage = Mathf.Clamp(iStage, 1, m_ModelStages.Length);

		foreach(BLNMDLHUDSTAGE stage in m_ModelStages)
		{
			if(stage.m_iStageNum == m_iCurrentStage)
			{
				stage.FadeIn();
			}
			else
			{
				stage.FadeOut();
			}
		}
	}

	public void SetCompletedStage(int iStage)
	{
		foreach(BLNMDLHUDSTAGE stage in m_ModelStages)
		{
			// Stages numbered at or below iStage are completed and the rest are not, so
			// SetCompletedStage(0) clears them all.
			stage.SetCompleted(stage.m_iStageNum <= iStage);
		}
	}

	public Material GetStageMaterial(int iStage)
	{
		// Also stores the clamped stage in m_iCurrentStage. It returns null only when no stage has
		// the clamped number.
		m_iCurrentStage = Mathf.Clamp(iStage, 1, m_ModelStages.Length);
		
		foreach(BLNMDLHUDSTAGE stage in m_ModelStages)
		{
			if(stage.m_iStageNum == m_iCurrentStage)
			{
				return stage.m_StageMaterial;
			}
		}

		return null;
	}
}
