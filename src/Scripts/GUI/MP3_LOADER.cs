/*
 * Hands its clips to AUDIOPLAYER under m_ID in Awake, before any Start runs.
 */
using UnityEngine;
using System;

[Serializable]
public class MP3_LOADER : MonoBehaviour
{
	public AUDIOPLAYER.MUSICTYPE m_ID;
	public AudioClip[] m_SceneClips;
	
	void Awake()
	{
		AUDIOPLAYER.RegesterGameMusic( m_ID, m_SceneClips);
	}
	
	void Update()
	{

	}
}
