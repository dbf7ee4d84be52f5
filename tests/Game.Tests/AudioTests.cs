/*
 * Drives the booted game's audio player through simulated frames. It checks that the profile's FX
 * and music levels reach the sources that actually play, that fades scale those levels over time,
 * and that a stale one-shot handle cannot stop a newer sound.
 */
using UnityEngine;
using Xunit;

public class AudioTests : Stage
{
	[Fact]
	public void VolumeLevelsReachWhatPlaysAndAFadeOutBringsThemDown()
	{
		Boot();
		AUDIOPLAYER player = GameObject.FindGameObjectWithTag("PersistantControl").GetComponent<AUDIOPLAYER>();
		// Replaces the clip table with one slot per sound type and fills only CA_THROW. Its
		// 5-second length keeps the throw playing when it is checked a frame later.
		player.m_SoundClips = new AudioClip[(int)AUDIOPLAYER.SOUNDTYPE.NUM_SOUNDS];
		player.m_SoundClips[(int)AUDIOPLAYER.SOUNDTYPE.CA_THROW] = new AudioClip("Throw", 5f);
		AudioClip tune = new AudioClip("ClownTune", 60f);
		GameObject scene = new GameObject("Music");
		// The loader is configured while its object is inactive and activated afterwards, so its
		// start-up sees the clip and music id already set.
		scene.active = false;
		scene.AddComponent<MP3_LOADER>().m_SceneClips = new AudioClip[] { tune };
		scene.GetComponent<MP3_LOADER>().m_ID = AUDIOPLAYER.MUSICTYPE.CLOWNAROUND_MUSIC;
		scene.active = true;
		AUDIOPLAYER.FadeInVolumes(20f / 30f);
		Frames(20);

		PERSISTANTCONTROL.SetFXVolumeLevel(0.5f);
		PERSISTANTCONTROL.SetMusicVolumeLevel(0.25f);
		AudioSource fx = AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.CA_THROW);
		AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.CLOWNAROUND_MUSIC);
		AudioSource music = null;
		foreach (AudioSource src in player.GetComponentsInChildren<AudioSource>())
			if (src.clip == tune) music = src;
		Frames(1);
		Assert.True(fx.isPlaying && music.isPlaying);
		Assert.Equal(0.5f, fx.volume, 3);
		Assert.Equal(0.25f, music.volume, 3);

		// The test expects a one-second fade to halve each level after 15 frames (FX 0.5 to 0.25,
		// music 0.25 to 0.125) and to reach zero after 30.
		AUDIOPLAYER.FadeOutVolumes(1f);
		Frames(15);
		Assert.Equal(0.25f, fx.volume, 2);
		Assert.Equal(0.125f, music.volume, 2);
		Frames(15);
		Assert.Equal(0f, fx.volume);
		Assert.Equal(0f, music.volume);
		// Fading back in must restore the music to the 0.25 set earlier, not to full volume.
		AUDIOPLAYER.FadeInVolumes(20f / 30f);
		Frames(20);
		Assert.Equal(0.25f, music.volume, 3);
		Engine.Quit();
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void BootedGamePlaysItsSoundsAndAFinishedSoundsHandleStopsNothingElse()
	{
		Boot();
		AudioSource whistle = AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.CA_WHISTLE);
		Assert.Same(GameObject.FindGameObjectWithTag("PersistantControl"), whistle.gameObject);
		// After 30 frames the whistle's handle may refer to a finished sound whose source can
		// serve the next one. Killing that handle must leave the newer select sound playing.
		Frames(30);
		AudioSource select = AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.FE_SELECT);
		AUDIOPLAYER.KillOneShot(whistle);
		Frames(1);
		Assert.True(select.isPlaying);
		Assert.Empty(Engine.s_Errors);
	}
}
