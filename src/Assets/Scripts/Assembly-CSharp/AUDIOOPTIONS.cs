/*
 * Audio options menu with no regular items. Its FX and music bars, found by child name, are set
 * from the stored volume levels on each AnimateIn. Taps go to both bars, and their change
 * callbacks save the new level.
 */
using UnityEngine;

public class AUDIOOPTIONS : MAINMENU
{
	private SEGMENTEDBAR m_FXBar;
	private SEGMENTEDBAR m_MusicBar;

	protected override void FillMenuItems()
	{
		m_MenuItems = new GameObject[0];
		m_FXBar = transform.FindChild("slider_fx").GetComponent<SEGMENTEDBAR>();
		m_MusicBar = transform.FindChild("slider_music").GetComponent<SEGMENTEDBAR>();
		m_FXBar.AddChangeCallback(OnChangeFX);
		m_MusicBar.AddChangeCallback(OnChangeMusic);
	}

	protected override void SetDefaultNextState()
	{
		m_NextState = FRONTENDCONTROLLER.MenuState.AUDIOOPTIONS;
	}

	public override void AnimateIn()
	{
		base.AnimateIn();
		m_FXBar.SetBarLevel(PERSISTANTCONTROL.GetFXVolumeLevel(), false);
		m_MusicBar.SetBarLevel(PERSISTANTCONTROL.GetMusicVolumeLevel(), false);
	}

	public override void OnTap(Vector2 pos)
	{
		m_FXBar.OnTap(pos);
		m_MusicBar.OnTap(pos);
	}

	private void OnChangeFX(int ID)
	{
		PERSISTANTCONTROL.SetFXVolumeLevel(m_FXBar.GetBarLevel());
		// An FX change plays a select sound; music changes play nothing.
		AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.FE_SELECT);
	}

	private void OnChangeMusic(int ID)
	{
		PERSISTANTCONTROL.SetMusicVolumeLevel(m_MusicBar.GetBarLevel());
	}
}
