/*
 * Plays sound effects and music through one live instance. Its static play methods do nothing
 * until Awake has stored that instance, while volume and music settings are kept statically. Each
 * effect gets its own AudioSource, which is destroyed once it stops, and delayed effects wait in
 * two parallel lists that are counted down every frame. Every frame the shared fade level moves
 * toward its target, and both volumes are reapplied scaled by it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AUDIOPLAYER : MonoBehaviour
{
	public enum SOUNDTYPE
	{
		FE_SELECT=0,
		FE_BACKBUTTON,
		FX_PREVIEW1,
		TIMER_BEEP,
		TIMER_END,
		KB_KEY,
		KB_OK,
		KB_DEL,
		KB_FLIP,
		HD_SPLASHLARGE,
		TEETER_CROWD,
		/// <summary>
		/// CA_THROW is pinned at 15, so values 11 to 14 are unused and their clip slots stay empty.
		/// </summary>
		CA_THROW=15,
		CA_WHISTLE,
		CA_PIESPLAT1,
		CA_PIESPLAT2,
		CA_PIESPLAT3,
		NUM_SOUNDS
	};
	
	public enum MUSICTYPE
	{
		MENU_MUSIC=0,
		KNIFETHROW_MUSIC,
		CLOWNAROUND_MUSIC,
		PLATESPIN_MUSIC,
		HIGHDIVE_MUSIC,
		JUGGLING_MUSIC,
		TIGERTRAINING_MUSIC,
		NUM_MUSIC
	};
	
	public AudioClip[] m_SoundClips = new AudioClip[(int)SOUNDTYPE.NUM_SOUNDS];
	
	void Awake()
	{
		sInstance = this;
		m_MusicSource = gameObject.AddComponent<AudioSource>();
		m_MusicSource.loop = true;
		ApplyVolumes();
	}
	
	void Update()
	{
		// The fade moves m_FadeSpeed per second: FadeOutVolumes(0.5f) sets speed 2, so a full fade
		// from 1 to 0 takes half a second.
		m_Fade = Mathf.MoveTowards(m_Fade, m_FadeTarget, m_FadeSpeed*Time.deltaTime);
		for(int i=0; i<m_FXSources.Count; ++i)
		{
			if(!m_FXSources[i].isPlaying)
			{
				Destroy(m_FXSources[i]);
				// Decrementing i after RemoveAt keeps the loop on the element that slid into this
				// slot.
				m_FXSources.RemoveAt(i--);
			}
		}
		for(int i=0; i<m_Delayed.Count; ++i)
		{
			m_DelayTimes[i] -= Time.deltaTime;
			if(m_DelayTimes[i] <= 0f)
			{
				PlayOneShotSound(m_Delayed[i]);
				m_Delayed.RemoveAt(i);
				m_DelayTimes.RemoveAt(i--);
			}
		}
		ApplyVolumes();
	}
	
	void ApplyVolumes()
	{
		m_MusicSource.volume = m_MusicVolume*m_Fade;
		foreach(AudioSource src in m_FXSources)
			src.volume = m_FXVolume*m_Fade;
	}
	
	AudioSource PlayFX(SOUNDTYPE t)
	{
		// A missing or out-of-range clip plays nothing and returns null.
		if((int)t >= m_SoundClips.Length || m_SoundClips[(int)t] == null)
			return null;
		AudioSource src = gameObject.AddComponent<AudioSource>();
		m_FXSources.Add(src);
		src.clip = m_SoundClips[(int)t];
		src.volume = m_FXVolume*m_Fade;
		src.Play();
		return src;
	}
	
	public static AudioSource PlayOneShotSound(SOUNDTYPE t)
	{
		return sInstance ? sInstance.PlayFX(t) : null;
	}
	
	public static void PlayDelayedSound(SOUNDTYPE t, float delay)
	{
		if(sInstance)
		{
			sInstance.m_Delayed.Add(t);
			sInstance.m_DelayTimes.Add(delay);
		}
	}
	
	public static void KillOneShot(AudioSource src)
	{
		if(src)
			src.Stop();
	}
	
	public static void RegesterGameMusic(MUSICTYPE m, AudioClip[] clips)
	{
		m_Music[(int)m] = clips;
	}
	
	public static void PlayMusic(MUSICTYPE m)
	{
		AudioClip[] clips = m_Music[(int)m];
		if(!sInstance || clips == null || clips.Length == 0)
			return;
		// One registered clip is picked at random each time; the int Random.Range excludes its
		// upper bound, so every index is valid.
		sInstance.m_MusicSource.clip = clips[Random.Range(0, clips.Length)];
		sInstance.m_MusicSource.Play();
		sInstance.ApplyVolumes();
	}
	
	public static void FadeOutVolumes(float t)
	{
		m_FadeTarget = 0f;
		m_FadeSpeed = 1f/t;
	}
	
	public static void FadeInVolumes(float t)
	{
		m_FadeTarget = 1f;
		m_FadeSpeed = 1f/t;
	}
	
	public static void SetFXVolume(float v)
	{
		m_FXVolume = v;
		if(sInstance)
			sInstance.ApplyVolumes();
	}
	
	public static void SetMusicVolume(float v)
	{
		m_MusicVolume = v;
		if(sInstance)
			sInstance.ApplyVolumes();
	}
	
	AudioSource m_MusicSource;
	List<AudioSource> m_FXSources = new List<AudioSource>();
	List<SOUNDTYPE> m_Delayed = new List<SOUNDTYPE>();
	List<float> m_DelayTimes = new List<float>();
	
	static AUDIOPLAYER sInstance = null;
	static AudioClip[][] m_Music = new AudioClip[(int)MUSICTYPE.NUM_MUSIC][];
	static float m_FXVolume = 1f;
	static float m_MusicVolume = 1f;
	static float m_Fade = 1f;
	static float m_FadeTarget = 1f;
	static float m_FadeSpeed = 1f;
}
