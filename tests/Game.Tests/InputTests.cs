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
		TOUCHINPUT.TOUCHDRAGSTART_CALLBACK dragStart = delegate(int id, Vector2 p) { seen.Add("drag " + p.x); return true; };
		TOUCHINPUT.TOUCHDRAGCONTINUE_CALLBACK dragOn = delegate(int id, Vector2 p) { return true; };
		TOUCHINPUT.TOUCHDRAGEND_CALLBACK dragEnd = delegate(int id, Vector2 p) { seen.Add("end " + p.x); };
		TOUCHINPUT.RegisterTapCallback(tap);
		TOUCHINPUT.RegisterOneShotHoldCallback(hold);
		TOUCHINPUT.RegisterDragCallbacks(dragStart, dragOn, dragEnd);
		try
		{
			Touch(0, TouchPhase.Began, 100, 100);
			Touch(0, TouchPhase.Ended, 100, 100);
			Assert.Equal(new[] { "tap 100" }, seen.ToArray());

			seen.Clear();
			Touch(1, TouchPhase.Began, 200, 100);
			for (int i = 0; i < 40; i++) Touch(1, TouchPhase.Stationary, 200, 100);
			Touch(1, TouchPhase.Ended, 200, 100);
			Assert.Equal(new[] { "hold 200" }, seen.ToArray());

			seen.Clear();
			Touch(2, TouchPhase.Began, 300, 100);
			Touch(2, TouchPhase.Moved, 340, 100);
			Touch(2, TouchPhase.Ended, 340, 100);
			Assert.Equal(new[] { "drag 300", "end 340" }, seen.ToArray());
		}
		finally
		{
			TOUCHINPUT.UnRegisterTapCallback(tap);
			TOUCHINPUT.UnRegisterOneShotHoldCallback(hold);
			TOUCHINPUT.UnRegisterDragCallbacks(dragStart, dragOn, dragEnd);
		}
	}
}
