/*
 * Checks three rule sets in isolation: the animation controller's sequence queue and layers, star
 * ratings from score thresholds, and the component that picks objects by processor count. Each
 * test builds only what it needs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RulesTests : Stage
{
	[Fact]
	public void AnimationControllerPlaysSequencesThroughItsClipsInOrderSkippingUnknownOnesOnEachLayer()
	{
		GameObject go = new GameObject("Performer");
		go.active = false;
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip(new AnimationClip("Bow_In", 0.5f));
		anim.AddClip(new AnimationClip("Bow_Out", 0.3f));
		ANIMATIONCONTROLLER ctrl = go.AddComponent<ANIMATIONCONTROLLER>();
		go.active = true;
		// Sequence 3 plays Bow_In for 0.5 s, then Bow_Out for 0.3 s. The frame counts that follow
		// are picked to land inside each clip and then past the end of both.
		ctrl.AddAnimationSequence(3, "Bow_In", "Bow_Out");
		List<string> ends = new List<string>();
		ctrl.AddCallback("Bow_In", 0.5f, delegate() { ends.Add("Bow_In"); });
		ctrl.AddCallback("Bow_Out", 0.3f, delegate() { ends.Add("Bow_Out"); });
		ctrl.PlayNow_EmptyQueue(0, 3);
		Frames(1);
		Assert.True(ctrl.IsPlaying(0, "Bow_In"));
		Assert.True(anim.IsPlaying("Bow_In"));
		Frames(15);
		Assert.True(ctrl.IsPlaying(0, "Bow_Out"));
		Assert.True(anim.IsPlaying("Bow_Out"));
		Assert.False(anim.IsPlaying("Bow_In"));
		Frames(10);
		Assert.Equal(new string[] { "Bow_In", "Bow_Out" }, ends.ToArray());
		Assert.Equal(-1, ctrl.GetCurrentSequence(0));
		Assert.False(anim.IsPlaying("Bow_Out"));

		ends.Clear();
		// Unknown sequence 99 is skipped and sequence 3 still plays through, so the callback order
		// is unchanged.
		ctrl.QueueAtEnd(0, new int[] { 99, 3 });
		Frames(26);
		Assert.Equal(new string[] { "Bow_In", "Bow_Out" }, ends.ToArray());

		anim.AddClip(new AnimationClip("Wave", 0.3f));
		ctrl.AddAnimationSequence(5, "Bow_In", "Bow_Out");
		// Sequence 5 is marked in-out. After Wave runs on layer 1, layer 0 is playing Bow_In again
		// and only Bow_In and Wave callbacks have fired.
		ctrl.SetSequenceAsInOut(5);
		ctrl.AddAnimationSequence(6, "Wave");
		ctrl.AddCallback("Wave", 0.3f, delegate() { ends.Add("Wave"); });
		ends.Clear();
		ctrl.PlayNow_EmptyQueue(0, 5);
		Frames(20);
		ctrl.PlayNow_EmptyQueue(1, 6);
		Frames(12);
		Assert.True(ctrl.IsPlaying(0, "Bow_In"));
		Assert.Equal(new string[] { "Bow_In", "Wave" }, ends.ToArray());
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void RatingIsNoStarsBelowOneStarAndStarredByDifficultyAbove()
	{
		Boot();
		SCORING level4 = GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<KNIFETHROW_LEVELS>().m_Scoring[3];
		// With level 4's medium thresholds 100, 200, 300 (index 3), scores of 99, 100, 299 and 300
		// give zero, one, two and three stars, so each threshold is inclusive.
		level4.scores[(int)DIFFICULTY.MEDIUM].val = new int[] { 100, 200, 300 };
		Assert.Equal(RATING.RATING_NOSTARS, PERSISTANTCONTROL.GetRatingFromScore(99, GAMETYPE.GAME_KNIFETHROW, DIFFICULTY.MEDIUM, 4));
		Assert.Equal(RATING.RATING_1SILVER, PERSISTANTCONTROL.GetRatingFromScore(100, GAMETYPE.GAME_KNIFETHROW, DIFFICULTY.MEDIUM, 4));
		Assert.Equal(RATING.RATING_2SILVER, PERSISTANTCONTROL.GetRatingFromScore(299, GAMETYPE.GAME_KNIFETHROW, DIFFICULTY.MEDIUM, 4));
		Assert.Equal(RATING.RATING_3SILVER, PERSISTANTCONTROL.GetRatingFromScore(300, GAMETYPE.GAME_KNIFETHROW, DIFFICULTY.MEDIUM, 4));
		Engine.Quit();
	}

	[Fact]
	public void DeviceClassFromTheProcessorCountSwitchesTegraObjects()
	{
		GameObject scene = new GameObject("Stage");
		scene.active = false;
		GameObject t20 = new GameObject("LowDetail");
		GameObject t30 = new GameObject("HighDetail");
		TEGRA_SWITCH sw = scene.AddComponent<TEGRA_SWITCH>();
		sw.T20_Only = new GameObject[] { t20 };
		sw.T30_Only = new GameObject[] { t30 };
		scene.active = true;
		Boot();
		// Four or more processors counts as high end, and then only the high-detail object
		// survives and is active. Below four it is the other way round. The bool casts are false
		// for destroyed objects.
		bool highEnd = Environment.ProcessorCount >= 4;
		Assert.Equal(!highEnd, (bool)t20);
		Assert.Equal(highEnd, (bool)t30);
		Assert.True(highEnd ? t30.active : t20.active);
		Application.LoadLevel("s_NewFrontend_mobile");
		Frames(1);
		Engine.Quit();
		Assert.Empty(Engine.s_Errors);
	}
}
