/*
 * Checks four small scene behaviours: a timed self-destroy, a colour and scale flash that settles
 * back, an object that copies the position of another it finds by name, and an object that turns
 * to face a target.
 */
using UnityEngine;
using Xunit;

public class SceneHelperTests : Stage
{
	[Fact]
	public void TimersFadesAndFollowersDoWhatTheirRulesSay()
	{
		GameObject shortLived = new GameObject("Spark");
		shortLived.AddComponent<DESTROYWITHTIME>().m_LifeTime = 0.5f;
		// A 0.5 s lifetime is still alive after 14 frames and gone after 16.
		Frames(14);
		Assert.True(shortLived);
		Frames(2);
		Assert.False(shortLived);

		GameObject flash = new GameObject("Flash");
		flash.AddComponent<Renderer>();
		FADETO fade = flash.AddComponent<FADETO>();
		fade.Run();
		Frames(2);
		Color peak = flash.renderer.material.color;
		// Mid-flash the colour is opaque and low in green and the scale is above 1. By the end it
		// is fully transparent white at unit scale.
		Assert.True(peak.a > 0.5f && peak.g < 0.5f);
		Assert.True(flash.transform.localScale.x > 1f);
		Frames(20);
		Assert.Equal(new Color(1, 1, 1, 0), flash.renderer.material.color);
		Assert.Equal(Vector3.one, flash.transform.localScale);

		GameObject leader = new GameObject("Leader");
		GameObject follower = new GameObject("Follower");
		// The follower finds its leader only by the exact name Leader.
		follower.AddComponent<COPYOBJECTSTRANSFORM>().ObjectName = "Leader";
		leader.transform.position = new Vector3(3, 4, 5);
		Frames(2);
		Assert.Equal(new Vector3(3, 4, 5), follower.transform.position);

		GameObject watcher = new GameObject("Watcher");
		LOOKAT look = watcher.AddComponent<LOOKAT>();
		look.m_Transforms = new Transform[] { leader.transform };
		look.m_fSpeed = 1f;
		Frames(1);
		// The watcher sits at the origin, so the direction to the leader equals the leader's
		// position.
		Assert.True(Vector3.Angle(watcher.transform.forward, leader.transform.position) < 0.5f);
		Assert.Empty(Engine.s_Errors);
	}
}
