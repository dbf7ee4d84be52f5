/*
 * Lets a designer play any clip of the attached Animation from the inspector. Start fills
 * m_Animations with one entry per clip and, when an ANIMATIONCONTROLLER is present, registers each
 * clip with it as a one-clip sequence. Update watches each entry's PlayButton and sends playback
 * through whichever animation component is active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ANIMATIONPREVIEWER : MonoBehaviour 
{
	[Serializable]
	public class AnimationInspectorItem
	{
		public string AnimationName;
		public bool PlayButton;
		public float Speed=1.0f;
	}

	private Dictionary<string, int> AnimCtrllerIDs = new Dictionary<string, int>();
	/// <summary>
	/// Controller sequence IDs start here and grow by one per clip: the first clip gets 1000000 and
	/// the second 1000001.
	/// </summary>
	private int AnimCtrlleIDCount=1000000;

	public AnimationInspectorItem[] m_Animations;
	// Use this for initialization
	void Start () 
	{
		if( animation)
		{
			int num = animation.GetClipCount();
			if( num > 0) m_Animations = new AnimationInspectorItem[num];
			int animationIndex = 0;

			bool bIsAnimController = (GetComponent<ANIMATIONCONTROLLER>() != null);
	    	
			foreach( AnimationState state in animation)
			{
				if( animationIndex >= num)
					break;
				AnimationInspectorItem item = new AnimationInspectorItem();
				item.AnimationName = state.name;
				item.PlayButton = false;
				m_Animations[animationIndex++] = item;
				if( bIsAnimController)
				{
					GetComponent<ANIMATIONCONTROLLER>().AddAnimationSequence( AnimCtrlleIDCount, new string[]{state.name});
					AnimCtrllerIDs.Add( state.name, AnimCtrlleIDCount++);	
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		foreach( AnimationInspectorItem item__ in m_Animations)
		{
			if( item__.PlayButton)
			{
				// PlayButton acts as a one-shot trigger, so it is cleared at once and the clip
				// starts only once per tick.
				item__.PlayButton = false;
				if( GetComponent<ANIMATIONWRAPPER>() && GetComponent<ANIMATIONWRAPPER>().enabled) 
				{
				    GetComponent<ANIMATIONWRAPPER>().PlayNow( item__.AnimationName, WrapMode.Default);
				    // With a negative speed, playback starts at the clip's end so it can run
				    // backwards to the start.
				    if( item__.Speed<0.0f)
				        GetComponent<ANIMATIONWRAPPER>().SetCurrentAnimationTime( GetComponent<ANIMATIONWRAPPER>().GetCurrentAnimationLength());
				    GetComponent<ANIMATIONWRAPPER>().SetCurrentAnimationSpeed( item__.Speed);
				}
				else if( GetComponent<ANIMATIONCONTROLLER>() && GetComponent<ANIMATIONCONTROLLER>().enabled)
				{
					GetComponent<ANIMATIONCONTROLLER>().SetAnimationSpeed( 0, item__.Speed);
					// The lookup needs the ID registered in Start, which only happened if the
					// controller was present at that time.
					GetComponent<ANIMATIONCONTROLLER>().QueueAtEnd( 0, AnimCtrllerIDs[item__.AnimationName]);
				}
				else
				{
					AnimationState state = animation.PlayQueued( item__.AnimationName, QueueMode.PlayNow);
				    if( item__.Speed<0.0f)
				        state.time = state.length;
					state.speed = item__.Speed;
				}
			}
		}
	}
}
