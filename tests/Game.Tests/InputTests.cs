/*
 * Holds two Stage test classes for touch handling. InputTests registers TOUCHINPUT callbacks that
 * record what fires, then feeds raw touch phases to check four cases: a quick tap, a long
 * stationary hold, a moved touch and a cancelled one. It removes the callbacks afterwards.
 * GestureTests arms GESTURES for a single shape, draws points as touches and checks IsComplete. It
 * runs a triangle, a square, a generated spiral and an open zigzag that must fail.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InputTests : Stage
{
	[Fact]
	public void TouchInputTellsTapFromHoldAndDrag()
	{
		new GameObject("Input").AddComponent<TOUCHINPUT>();
		List<string> seen = new List<string>();
		TOUCHINPUT.TOUCHTAP_CALLBACK tap = delegate(Vector2 p) { seen.Add("tap " + p.x); };
		TOUCHINPUT.TOUCHHOLD_CALLBACK hold = delegate(Vector2 p) { seen.Add("hold " + p.x); };
		// Both drag callbacks return true, and the asserts then expect a start at the first point
		// and an end at the last.
		TOUCHINPUT.TOUCHDRAGSTART_CALLBACK dragStart = delegate(int id, Vector2 p) { seen.Add("drag " + p.x); return true; };
		TOUCHINPUT.TOUCHDRAGCONTINUE_CALLBACK dragOn = delegate(int id, Vector2 p) { return true; };
		TOUCHINPUT.TOUCHDRAGEND_CALLBACK dragEnd = delegate(int id, Vector2 p) { seen.Add("end " + p.x); };
		TOUCHINPUT.RegisterTapCallback(tap);
		TOUCHINPUT.RegisterOneShotHoldCallback(hold);
		TOUCHINPUT.RegisterDragCallbacks(dragStart, dragOn, dragEnd);
		// Registration goes through TOUCHINPUT's static methods, so the finally block removes the
		// callbacks to keep them from recording touches in later tests.
		try
		{
			Touch(0, TouchPhase.Began, 100, 100);
			Touch(0, TouchPhase.Ended, 100, 100);
			Assert.Equal(new[] { "tap 100" }, seen.ToArray());

			seen.Clear();
			Touch(1, TouchPhase.Began, 200, 100);
			// Forty Stationary updates make a long press, which must fire the one-shot hold once
			// and no tap.
			for (int i = 0; i < 40; i++) Touch(1, TouchPhase.Stationary, 200, 100);
			Touch(1, TouchPhase.Ended, 200, 100);
			Assert.Equal(new[] { "hold 200" }, seen.ToArray());

			seen.Clear();
			Touch(2, TouchPhase.Began, 300, 100);
			// A 40-pixel move turns the touch into a drag. It is reported at its start point
			// (300), with the end at 340.
			Touch(2, TouchPhase.Moved, 340, 100);
			Touch(2, TouchPhase.Ended, 340, 100);
			Assert.Equal(new[] { "drag 300", "end 340" }, seen.ToArray());

			seen.Clear();
			Touch(3, TouchPhase.Began, 400, 100);
			Touch(3, TouchPhase.Moved, 440, 100);
			// Canceled must end a drag just as Ended does.
			Touch(3, TouchPhase.Canceled, 440, 100);
			Assert.Equal(new[] { "drag 400", "end 440" }, seen.ToArray());
		}
		finally
		{
			TOUCHINPUT.UnRegisterTapCallback(tap);
			TOUCHINPUT.UnRegisterOneShotHoldCallback(hold);
			TOUCHINPUT.UnRegisterDragCallbacks(dragStart, dragOn, dragEnd);
		}
	}
}

public class GestureTests : Stage
{
	/// <summary>
	/// Builds 17 points spiralling out around (400, 240), turning 30 degrees and growing 12 units
	/// per step. For example, i = 0 gives (400, 260), i = 3 gives (456, 240), and i = 16 has radius
	/// 212 after 480 degrees.
	/// </summary>
	static Vector2[] Spiral()
	{
		List<Vector2> points = new List<Vector2>();
		for (int i = 0; i <= 16; i++)
		{
			float a = i * Mathf.PI / 6f;
			float r = 20f + i * 12f;
			points.Add(new Vector2(400f + r * Mathf.Sin(a), 240f + r * Mathf.Cos(a)));
		}
		return points.ToArray();
	}

	[Fact]
	public void ShapesDrawnAsTouchesAreRecognisedAndAScribbleIsNot()
	{
		Boot();
		new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
		GESTURES.SetupDetection((int)TRICKGESTURE.TRIANGLE);
		Draw(new Vector2(400, 380), new Vector2(300, 207), new Vector2(500, 207), new Vector2(400, 380));
		Assert.True(GESTURES.IsComplete((int)TRICKGESTURE.TRIANGLE));

		GESTURES.SetupDetection((int)TRICKGESTURE.SQUARE);
		Draw(new Vector2(300, 350), new Vector2(500, 350), new Vector2(500, 150), new Vector2(300, 150), new Vector2(300, 350));
		Assert.True(GESTURES.IsComplete((int)TRICKGESTURE.SQUARE));

		GESTURES.SetupDetection((int)TRICKGESTURE.SPIRAL);
		Draw(Spiral());
		Assert.True(GESTURES.IsComplete((int)TRICKGESTURE.SPIRAL));

		GESTURES.SetupDetection((int)TRICKGESTURE.TRIANGLE);
		// Four points in an open zigzag must not count as a triangle.
		Draw(new Vector2(200, 200), new Vector2(400, 380), new Vector2(420, 150), new Vector2(600, 360));
		Assert.False(GESTURES.IsComplete((int)TRICKGESTURE.TRIANGLE));
		Assert.Empty(Engine.s_Errors);
	}
}
