/*
 * Serializable record pairing a game type with its result texture and good/bad animation clips.
 */
using UnityEngine;

[System.Serializable]
public class RESULTGAMEINFO
{

	public GAMETYPE m_GameType;
	public Texture m_ResultTexture;
	public AnimationClip[] m_GoodAnimation;
	public AnimationClip[] m_BadAnimation;

}
