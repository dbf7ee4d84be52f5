// Stand-in for Unity's Mathf and Random.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = 3.14159274f;
		internal const float Deg2Rad = PI / 180f;
		internal const float Rad2Deg = 180f / PI;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static float Clamp01(float value)
		{
			return value < 0f ? 0f : (value > 1f ? 1f : value);
		}

		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * Clamp01(t);
		}

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Abs(target - current) <= maxDelta)
			{
				return target;
			}
			return current + Math.Sign(target - current) * maxDelta;
		}

		public static float Repeat(float t, float length)
		{
			return t - (float)Math.Floor(t / length) * length;
		}

		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Abs(t - length);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			float deltaTime = Time.deltaTime;
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float originalTo = target;
			target = current - change;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (originalTo - current > 0f == output > originalTo)
			{
				output = originalTo;
				currentVelocity = (output - originalTo) / deltaTime;
			}
			return output;
		}
	}

	public sealed class Random
	{
		/// <summary>
		/// The generator starts from a fixed seed, so every run repeats unless InitState reseeds
		/// it, while Unity seeds its generator differently on each launch.
		/// </summary>
		private static System.Random s_Rand = new System.Random(12345);

		internal static void InitState(int seed)
		{
			s_Rand = new System.Random(seed);
		}

		/// <summary>
		/// NextDouble stays below 1, so value never returns 1, although Unity's Random.value can
		/// return both 0 and 1.
		/// </summary>
		public static float value { get { return (float)s_Rand.NextDouble(); } }

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return min + s_Rand.Next(max - min);
			}
			return min > max ? min - s_Rand.Next(min - max) : min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do
				{
					v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float a = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}
	}
}
