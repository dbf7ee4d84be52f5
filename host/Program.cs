/*
 * Runs the game headless from standard input. Main creates a MainCamera-tagged camera, and Boot
 * builds the persistent-control, level-details and billing objects from named prefabs and hands
 * them to a PERCONTLOADER. The engine is stepped once at start and again after each input line.
 * Feed turns a line into queued touches and keys or new tilt and text values on Input, which the
 * next Step sees. The loop stops when a step requests quit or input ends, and the exit code is 0
 * only if Engine.s_Errors is empty.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
		Boot();
		// This first step runs before any input is read, so start-up happens even when standard
		// input is empty.
		Engine.Step();
		string line;
		// The quit flag is tested before reading, so no line is consumed after a step asks to
		// quit; null from ReadLine means end of input.
		while (!Engine.s_QuitRequested && (line = Console.ReadLine()) != null)
		{
			Feed(line);
			Engine.Step();
		}
		Engine.Quit();
		return Engine.s_Errors.Count == 0 ? 0 : 1;
	}

	public static void Boot()
	{
		GameObject perCont = Engine.Prefab("PerContPref");
		perCont.tag = "PersistantControl";
		perCont.AddComponent<PERSISTANTCONTROL>().m_PopupMessagePrefab = PopupPrefab();
		perCont.AddComponent<TOUCHINPUT>();
		perCont.AddComponent<GESTURES>();
		perCont.AddComponent<LOADINGSCREEN>().m_ScreenWipePref = ScreenWipePrefab();
		perCont.AddComponent<POPUPMESSAGE>();
		perCont.AddComponent<GAMEMESSAGE>();
		AUDIOPLAYER audio = perCont.AddComponent<AUDIOPLAYER>();
		foreach (AUDIOPLAYER.SOUNDTYPE sound in Enum.GetValues(typeof(AUDIOPLAYER.SOUNDTYPE)))
			if (sound != AUDIOPLAYER.SOUNDTYPE.NUM_SOUNDS) audio.m_SoundClips[(int)sound] = new AudioClip(sound.ToString(), 0.5f);
		TOUCHVISUALISER visuals = perCont.AddComponent<TOUCHVISUALISER>();
		visuals.TapPFXPrefab = Engine.Prefab("TapPFX");
		visuals.DragPFXPrefab = Engine.Prefab("DragPFX");
		visuals.HoldPFXPrefab = Engine.Prefab("HoldPFX");

		GameObject details = Engine.Prefab("MobileDetails");
		details.tag = "LevelDetails";
		details.AddComponent<KNIFETHROW_LEVELS>();
		details.AddComponent<CLOWNAROUND_LEVELS>();
		details.AddComponent<PLATESPIN_LEVELS>();
		details.AddComponent<HIGHDIVE_LEVELS>();
		details.AddComponent<JUGGLING_LEVELS>();
		details.AddComponent<TEETER_LEVELS>();
		details.AddComponent<TRAPEZE_LEVELS>();
		details.AddComponent<TIGERTRAINING_LEVELS>();
		details.AddComponent<BLNMDLNG_LEVELS>();
		details.AddComponent<ROLLINGGLOBE_LEVELS>();

		GameObject billing = Engine.Prefab("InAppBillingPref");
		billing.tag = "InAppBillingObject";
		billing.AddComponent<RRInappBillingCallback>();

		GameObject loader = new GameObject("PERCONTLOADER");
		// The loader object stays inactive while its fields are set, so its PERCONTLOADER is not
		// awakened until it is activated below, when all three references are in place.
		loader.active = false;
		PERCONTLOADER boot = loader.AddComponent<PERCONTLOADER>();
		boot.PerContPref = perCont;
		boot.MobileDetails = details;
		boot.InAppBillingPref = billing;
		loader.active = true;
	}

	static GameObject PopupPrefab()
	{
		GameObject root = Engine.Prefab("Pref_UnlockPopup");
		GameObject popup = Part(root, "Achievement_Popup_Root");
		Animation anim = popup.AddComponent<Animation>();
		foreach (string clip in new string[] { "Achievements_Popup_in", "Achievements_Popup_out", "Achievements_Popup_Slide_in", "Achievements_Popup_Slide_out" })
			anim.AddClip(new AnimationClip(clip, 0.5f));
		popup.AddComponent<ANIMATIONWRAPPER>();
		popup.AddComponent<UNLOCKPOPUP>();
		string[] parts = { "Posters/Achievement_Poster_KnifeThrow", "Posters/Achievement_Poster_PlateSpinner", "Posters/Achievement_Poster_StuntHighDive",
			"Posters/Achievement_Poster_Juggling", "Posters/Achievement_Poster_TeeterBoard", "Posters/Achievement_Poster_Trapeze",
			"Posters/Achievement_Poster_ClowningAround", "Posters/Achievement_Poster_BalloonAnimals", "Posters/Achievement_Poster_TigerTraining",
			"Posters/Achievement_Poster_RollingGlobe", "Stars/Achievement_Bronze", "Stars/Achievement_Silver", "Stars/Achievement_Gold",
			"Text/Achievement_Text1", "Text/Achievement_Text2", "Achievement_Popup" };
		foreach (string part in parts) Part(popup, part).AddComponent<Renderer>();
		// Two-digit numbering makes i from 1 to 10 give Achievement_Level01 through
		// Achievement_Level10.
		for (int i = 1; i < 11; ++i) Part(popup, "Levels/Achievement_Level" + i.ToString("00")).AddComponent<Renderer>();
		popup.transform.FindChild("Text/Achievement_Text1").gameObject.AddComponent<TextMesh>();
		popup.transform.FindChild("Text/Achievement_Text2").gameObject.AddComponent<TextMesh>();
		return root;
	}

	static GameObject ScreenWipePrefab()
	{
		GameObject root = Engine.Prefab("Pref_ScreenWipe");
		GameObject wipe = Part(root, "GUI_ScreenWipe");
		Animation anim = wipe.AddComponent<Animation>();
		anim.AddClip(new AnimationClip("Screen_to_Black", 40f / 30f));
		anim.AddClip(new AnimationClip("Reveal_Screen", 20f / 30f));
		wipe.AddComponent<ANIMATIONCONTROLLER>().m_bAnimateIgnoringTimescale = true;
		foreach (string part in new string[] { "GUI_OpenFeint_logo", "GUI_MarketPlace_logo", "GUI_VideoPlay_logo", "GUI_LoadingText" })
			Part(wipe, "GUI_wipe_Block02/" + part).AddComponent<Renderer>();
		wipe.transform.FindChild("GUI_wipe_Block02/GUI_LoadingText").gameObject.AddComponent<TextMesh>();
		return root;
	}

	/// <summary>
	/// Walks a slash-separated path, reusing an existing child of each name and otherwise
	/// instantiating the prefab of that name under the current object; returns the last one. For
	/// example Text/Achievement_Text1 creates Text and then its child, and a later
	/// Text/Achievement_Text2 reuses Text.
	/// </summary>
	static GameObject Part(GameObject parent, string path)
	{
		foreach (string name in path.Split('/'))
		{
			Transform child = parent.transform.FindChild(name);
			if (child == null)
			{
				child = Engine.Prefab(name).transform;
				child.parent = parent.transform;
			}
			parent = child.gameObject;
		}
		return parent;
	}

	/// <summary>
	/// Commands are separated by semicolons and words by spaces, with empty words dropped. Unknown
	/// first words are ignored, while missing words or unparsable values throw out of Main.
	/// Example: touch 0 began 10 20; key space adds a Began touch with id 0 at (10, 20) and one
	/// key.
	/// </summary>
	static void Feed(string line)
	{
		foreach (string part in line.Split(';'))
		{
			string[] w = part.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			switch (w[0])
			{
			case "touch":
				Input.s_Touches.Add(new Touch(int.Parse(w[1]), (TouchPhase)Enum.Parse(typeof(TouchPhase), w[2], true), new Vector2(F(w[3]), F(w[4]))));
				break;
			case "key":
				Input.s_Keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
				break;
			case "tilt":
				Input.acceleration = new Vector3(F(w[1]), F(w[2]), F(w[3]));
				break;
			case "text":
				// Substring(5) drops the leading text and its space and keeps the rest verbatim; a
				// bare text command throws.
				Input.s_InputString = part.Trim().Substring(5);
				break;
			}
		}
	}

	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
