/*
 * Tracks whether one item is unlocked, using a permanent flag, a temporary flag and the time of
 * unlocking. CheckLock unlocks the item when its condition is met, optionally raising its unlock
 * message. Only the permanent state and the timestamp are saved and loaded.
 */
using UnityEngine;
using System;
using System.IO;

public class UNLOCKSTATE
{
	public UNLOCKSTATE( UNLOCKER unlocker, UNLOCKEVENT unlockEvent)
	{
		m_Unlocker = unlocker;
		m_UnlockEvent = unlockEvent;
	}
	public bool IsUnlocked()
	{
		return IsUnlocked( false);
	}
	public bool IsUnlocked( bool bAllowTemp)
	{
		return m_bUnlocked && (bAllowTemp || !m_bTemp);
	}
	public bool IsSerialisable()
	{
		return m_Unlocker.IsSerialisable();
	}
	public void CheckLock( bool bDoMessage)
	{
		if( !IsUnlocked() && m_Unlocker.IsSatisfied())
			UnlockNow( bDoMessage);
	}
	public void UnlockNow( bool bDoMessage)
	{
		m_bUnlocked = true;
		m_bTemp = false;
		TimeStamp = DateTime.Now;
		if( bDoMessage)
			m_UnlockEvent.DoUnlockMessage();
	}
	public void TempUnlock()
	{
		m_bTemp = true;
	}
	public void Lock()
	{
		m_bUnlocked = false;
		m_bTemp = false;
	}
	public void Read( BinaryReader br)
	{
		m_bUnlocked = br.ReadBoolean();
		TimeStamp = new DateTime( br.ReadInt64());
	}
	public void Write( BinaryWriter bw)
	{
		// IsUnlocked() is saved rather than the raw flag, so a state with its temp flag set is
		// written as locked.
		bw.Write( IsUnlocked());
		bw.Write( TimeStamp.Ticks);
	}
	
	public DateTime TimeStamp = DateTime.MinValue;
	private UNLOCKER m_Unlocker;
	private UNLOCKEVENT m_UnlockEvent;
	private bool m_bUnlocked;
	private bool m_bTemp;
}
