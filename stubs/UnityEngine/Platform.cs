// Stand-in for Unity's platform services: Time, Input, Screen, Application, Debug, WWW, Caching, Android and iPhone helpers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;
		static float s_Time;
		static float s_Real;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;
		static float s_FixedTime;

		/// <summary>
		/// Each frame lasts a fixed 1/30 second times timeScale (1/60 at a timeScale of 0.5). Unity
		/// measures real frame time instead.
		/// </summary>
		public static float deltaTime { get { return Step * s_TimeScale; } }
		public static float time { get { return s_Time; } }
		public static float realtimeSinceStartup { get { return s_Real; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }

		internal static void Advance()
		{
			s_Time += deltaTime;
			s_Real += Step;
		}

		internal static int FixedSteps()
		{
			int n = 0;
			while (s_FixedTime + s_FixedDeltaTime <= s_Time + 0.0001f)
			{
				s_FixedTime += s_FixedDeltaTime;
				n++;
			}
			return n;
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_Real = 0f;
			s_FixedTime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		int m_FingerId;
		TouchPhase m_Phase;
		Vector2 m_Position;

		internal Touch(int fingerId, TouchPhase phase, Vector2 position)
		{
			m_FingerId = fingerId;
			m_Phase = phase;
			m_Position = position;
		}

		public int fingerId { get { return m_FingerId; } }
		public TouchPhase phase { get { return m_Phase; } }
		public Vector2 position { get { return m_Position; } }
	}

	public enum KeyCode { Escape = 27, Alpha1 = 49, D = 100, P = 112, Menu = 319 }

	public static class Input
	{
		internal static List<Touch> s_Touches = new List<Touch>();
		internal static List<KeyCode> s_Keys = new List<KeyCode>();
		internal static string s_InputString = "";

		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static Vector3 acceleration { get; internal set; }
		public static string inputString { get { return s_InputString; } }
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }

		internal static void Clear()
		{
			s_Touches.Clear();
			s_Keys.Clear();
			s_InputString = "";
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 800 by 480, unlike Unity, which reports the real screen size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
	}

	public static class Application
	{
		internal static string s_LoadedLevelName = "";

		/// <summary>
		/// Always true, whereas Unity returns false outside play mode in the editor.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("BIGTOP_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name) { Engine.s_PendingLevel = name; }
		public static void Quit() { Engine.s_QuitRequested = true; }
	}

	public static class Debug
	{
		internal static void Log(object message) { Engine.s_Log(message + ""); }
		public static void LogWarning(object message) { Engine.s_Log("Warning: " + message); }
		public static void LogError(object message) { Engine.s_Log("Error: " + message); }
		/// <summary>
		/// Does nothing, whereas Unity pauses the editor.
		/// </summary>
		public static void Break() { }
		/// <summary>
		/// Draws nothing, whereas Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public sealed class AssetBundle : Object
	{
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Caching
	{
		internal static List<string> s_Cached = new List<string>();

		public static bool IsVersionCached(string url, int version) { return s_Cached.Contains(version + " " + url); }
	}

	public sealed class WWW : IDisposable
	{
		string m_Url;
		byte[] m_Bytes;
		string m_Error;

		/// <summary>
		/// The file is read at once, so isDone is always true, unlike Unity, where the download
		/// runs asynchronously.
		/// </summary>
		public WWW(string url)
		{
			m_Url = url;
			string path = null;
			if (url.StartsWith("file://")) path = url.Substring(7);
			else if (url.StartsWith("http://") || url.StartsWith("https://"))
			{
				string root = Environment.GetEnvironmentVariable("BIGTOP_WWW_ROOT");
				if (!string.IsNullOrEmpty(root)) path = Path.Combine(root, new Uri(url).AbsolutePath.TrimStart('/'));
			}
			if (path != null && File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
			else m_Error = path == null ? "Could not resolve host: " + url : "404 Not Found";
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW(url);
			if (www.m_Error == null && !Caching.s_Cached.Contains(version + " " + url)) Caching.s_Cached.Add(version + " " + url);
			return www;
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return m_Error; } }
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return m_Bytes == null ? "" : System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public AssetBundle assetBundle { get { return m_Bytes == null ? null : new AssetBundle(); } }
		public void Dispose() { }
	}

	public class AndroidJavaObject
	{
		internal string m_ClassName;

		public void CallStatic(string methodName, params object[] args)
		{
			// Only a two-argument DebugLog call is handled, and only by logging it. Unity would
			// call the named Java method.
			if (methodName == "DebugLog" && args.Length == 2) Engine.s_Log(args[0] + ": " + args[1]);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { m_ClassName = className; }
	}

	public sealed class iPhoneKeyboard
	{
		public string text { get; set; }
		public bool done { get; internal set; }

		public static iPhoneKeyboard Open(string text)
		{
			iPhoneKeyboard keyboard = new iPhoneKeyboard();
			keyboard.text = text;
			return keyboard;
		}
	}

	public static class iPhoneUtils
	{
		public static void PlayMovieURL(string url, Color bgColor)
		{
			Engine.Broadcast("OnApplicationPause", true);
			Engine.s_Log("PlayMovieURL: " + url);
			Engine.Broadcast("OnApplicationPause", false);
		}
	}
}
