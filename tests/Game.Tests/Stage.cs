/*
 * Supplies the shared setup for the game tests. Each test instance gets its own temporary data
 * directory, published through BIGTOP_DATA, and Engine.Reset runs both when the instance is built
 * and when it is disposed. Boot clears static dictionaries and receivers left over from earlier
 * tests before booting the program. The other helpers build scene objects by path and feed
 * touches, each touch costing one Engine.Step. Test parallelization is turned off for the whole
 * assembly so these statics and environment variables are never used by two tests at once.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Stage : IDisposable
{
	/// <summary>
	/// A fresh GUID per instance, and xUnit creates one instance per test, so no two tests share a
	/// data directory.
	/// </summary>
	protected readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "bigtop-" + Guid.NewGuid().ToString("N"));

	protected Stage()
	{
		Environment.SetEnvironmentVariable("BIGTOP_DATA", m_DataPath);
		// Assigning null removes the variable from the process environment rather than leaving it
		// empty.
		Environment.SetEnvironmentVariable("BIGTOP_WWW_ROOT", null);
		Engine.Reset();
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(m_DataPath)) Directory.Delete(m_DataPath, true);
	}

	protected static void Boot()
	{
		// Static fields outlive a single test, so the non-public dictionaries on these three types
		// are emptied and the event receivers nulled before Program.Boot runs; otherwise whatever
		// an earlier test registered would still be present.
		foreach (System.Type t in new System.Type[] { typeof(OPENFEINTIDS), typeof(GESTURES), typeof(TOUCHVISUALISER) })
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (f.GetValue(null) is IDictionary) ((IDictionary)f.GetValue(null)).Clear();
		typeof(PERSISTANTCONTROL).GetField("ms_EventReceivers", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Program.Boot();
		Engine.Step();
	}

	protected static GameObject Part(GameObject parent, string path, string tag)
	{
		// Walks the path one segment at a time, reusing a child with that name and creating it
		// only when missing. The tag goes on the last segment only. Example:
		// "_PodiumPositions/2_Tiger/Left" creates three nested objects, and a later ".../Right"
		// reuses the first two and adds one.
		foreach (string name in path.Split('/'))
		{
			Transform child = parent.transform.FindChild(name);
			if (child == null)
			{
				// A live parent gets a plain new GameObject; otherwise the child comes from
				// Engine.Prefab.
				child = (parent.IsLive() ? new GameObject(name) : Engine.Prefab(name)).transform;
				child.parent = parent.transform;
			}
			parent = child.gameObject;
		}
		if (tag != null) parent.tag = tag;
		return parent;
	}

	protected static void Draw(params Vector2[] corners)
	{
		// Touch id 7 begins at the first corner. Each edge then gets ten Moved touches at tenths
		// of its length, so the tenth lands exactly on the next corner. Five corners give 4 × 10
		// Moved touches, plus Began and Ended, which is 42 steps. An empty array throws here.
		Touch(7, TouchPhase.Began, corners[0].x, corners[0].y);
		for (int c = 1; c < corners.Length; c++)
			for (int i = 1; i <= 10; i++)
			{
				Vector2 p = corners[c - 1] + (corners[c] - corners[c - 1]) * (i / 10f);
				Touch(7, TouchPhase.Moved, p.x, p.y);
			}
		Vector2 end = corners[corners.Length - 1];
		Touch(7, TouchPhase.Ended, end.x, end.y);
	}

	protected static TextMesh[] TutorialHelper(GameObject helper)
	{
		GameObject text = Part(helper, "Text", null);
		foreach (string line in new string[] { "Line1", "Line2" })
		{
			GameObject mesh = Part(text, line, null);
			mesh.AddComponent<TextMesh>();
			mesh.AddComponent<Renderer>();
		}
		text.AddComponent<TEXT_FADE>();
		foreach (string part in new string[] { "Prefab_tut_Tap", "Prefab_tut_Tilt", "Prefab_tut_Swipe", "Prefab_tut_Pointer", "Prefab_tut_Gesture", "Prefab_tut_Pointer_Down", "Prefab_tut_Swipe_Down" })
		{
			GameObject go = Part(helper, part, null);
			go.AddComponent<Renderer>();
			go.AddComponent<Animation>();
			go.AddComponent<FADEOBJECT>();
		}
		// Added only after every child it sits above has been built.
		helper.AddComponent<TUTORIAL_HELPER>();
		return text.GetComponentsInChildren<TextMesh>();
	}

	protected static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Engine.Step();
	}

	protected static void Touch(int id, TouchPhase phase, float x, float y)
	{
		// Queues the touch and then advances one step, so every call costs exactly one frame.
		Input.s_Touches.Add(new Touch(id, phase, new Vector2(x, y)));
		Engine.Step();
	}
}
