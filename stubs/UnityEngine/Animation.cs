// Stand-in for Unity's Animation component with its clips, states, events and curves (plays state, moves nothing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	public class TrackedReference
	{
		internal bool m_Alive = true;

		internal TrackedReference() { }

		public static implicit operator bool(TrackedReference o) { return !ReferenceEquals(o, null) && o.m_Alive; }

		public static bool operator ==(TrackedReference a, TrackedReference b)
		{
			bool aNull = !a;
			bool bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(TrackedReference a, TrackedReference b) { return !(a == b); }

		public override bool Equals(object o) { return this == o as TrackedReference; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public sealed class AnimationEvent
	{
		internal AnimationState m_State;

		public AnimationEvent() { }

		public AnimationState animationState { get { return m_State; } }
		public float time { get; set; }
		public SendMessageOptions messageOptions { get; set; }
		public string functionName { get; set; }
	}

	public sealed class AnimationClip : Object
	{
		float m_Length;
		internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

		internal AnimationClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}

		public float length { get { return m_Length; } }

		public void AddEvent(AnimationEvent evt)
		{
			int i = m_Events.Count;
			while (i > 0 && m_Events[i - 1].time > evt.time) i--;
			m_Events.Insert(i, evt);
		}
	}

	public sealed class AnimationState : TrackedReference
	{
		AnimationClip m_Clip;
		internal float m_Time;
		internal bool m_Enabled;
		internal bool m_Fresh;
		internal int m_Stamp;
		internal string m_Source;

		internal AnimationState(AnimationClip clip, string name)
		{
			m_Clip = clip;
			this.name = name;
			speed = 1f;
		}

		public AnimationClip clip { get { return m_Clip; } }
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; m_Stamp++; } }
		public float length { get { return m_Clip.length; } }
		public float speed { get; set; }
		public float time { get { return m_Time; } set { m_Time = value; m_Stamp++; } }
		public int layer { get; set; }
		public string name { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationClip> m_Clips = new List<AnimationClip>();
		[NonSerialized] List<AnimationState> m_States;
		[NonSerialized] List<AnimationState> m_Queue;

		public bool animatePhysics { get; set; }

		internal void AddClip(AnimationClip clip)
		{
			m_Clips.Add(clip);
			if (m_States != null) m_States.Add(new AnimationState(clip, clip.name));
		}

		List<AnimationState> States()
		{
			if (m_States == null)
			{
				m_States = new List<AnimationState>();
				m_Queue = new List<AnimationState>();
				foreach (AnimationClip c in m_Clips) m_States.Add(new AnimationState(c, c.name));
			}
			return m_States;
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in States()) if (s.name == name) return s;
				return null;
			}
		}

		public AnimationClip GetClip(string name)
		{
			foreach (AnimationState s in States()) if (s.m_Source == null && s.name == name) return s.clip;
			return null;
		}

		public int GetClipCount() { return m_Clips.Count; }

		public IEnumerator GetEnumerator() { return States().ToArray().GetEnumerator(); }

		public bool IsPlaying(string name)
		{
			foreach (AnimationState s in States()) if (s.m_Enabled && (s.name == name || s.m_Source == name)) return true;
			return false;
		}

		/// <summary>
		/// Unity's parameterless Play plays the component's default clip. This stub has no default
		/// clip and plays the first state in clip order instead.
		/// </summary>
		public bool Play() { return States().Count > 0 && Play(m_States[0], PlayMode.StopSameLayer); }
		public bool Play(string animation) { return Play(this[animation], PlayMode.StopSameLayer); }
		/// <summary>
		/// Unity's CrossFade blends the clip in over fadeLength seconds (0.3 by default) while
		/// fading the other clips out. Every CrossFade and CrossFadeQueued here ignores the fade
		/// length and switches at once through Play.
		/// </summary>
		public void CrossFade(string animation) { Play(this[animation], PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { Play(this[animation], PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(this[animation], mode); }
		public AnimationState PlayQueued(string animation) { return Queue(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return Queue(animation, queue, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return Queue(animation, queue, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return Queue(animation, queue, mode); }

		public void Rewind()
		{
			foreach (AnimationState s in States()) s.time = 0f;
		}

		public void Stop()
		{
			foreach (AnimationState s in States().ToArray()) Halt(s);
			foreach (AnimationState s in m_Queue) s.m_Alive = false;
			m_Queue.Clear();
		}

		bool Play(AnimationState state, PlayMode mode)
		{
			if (ReferenceEquals(state, null)) return false;
			foreach (AnimationState s in States().ToArray())
				if (s != state && s.m_Enabled && (mode == PlayMode.StopAll || s.layer == state.layer)) Halt(s);
			if (!m_States.Contains(state)) m_States.Add(state);
			state.m_Time = 0f;
			state.m_Enabled = true;
			state.m_Fresh = true;
			state.m_Stamp++;
			return true;
		}

		void Halt(AnimationState s)
		{
			s.m_Enabled = false;
			s.m_Time = 0f;
			s.m_Stamp++;
			if (s.m_Source == null) return;
			m_States.Remove(s);
			s.m_Alive = false;
		}

		AnimationState Queue(string animation, QueueMode queue, PlayMode mode)
		{
			AnimationState src = this[animation];
			if (ReferenceEquals(src, null)) return null;
			AnimationState s = new AnimationState(src.clip, src.name + " - Queued Clone");
			s.m_Source = src.m_Source != null ? src.m_Source : src.name;
			s.speed = src.speed;
			s.layer = src.layer;
			s.wrapMode = src.wrapMode;
			if (queue == QueueMode.PlayNow) Play(s, mode);
			else
			{
				m_Queue.Add(s);
				NextQueued();
			}
			return s;
		}

		void NextQueued()
		{
			if (m_Queue.Count == 0) return;
			foreach (AnimationState s in m_States) if (s.m_Enabled) return;
			AnimationState next = m_Queue[0];
			m_Queue.RemoveAt(0);
			Play(next, PlayMode.StopSameLayer);
		}

		internal void Tick(float dt)
		{
			foreach (AnimationState s in States().ToArray()) if (s.m_Enabled) Advance(s, dt * s.speed);
			NextQueued();
		}

		void Advance(AnimationState s, float step)
		{
			int stamp = s.m_Stamp;
			bool fresh = s.m_Fresh;
			s.m_Fresh = false;
			float len = s.length;
			float from = s.m_Time;
			float to = from + step;
			while (true)
			{
				if (step >= 0f ? to < len : to > 0f)
				{
					if (step > 0f && !Fire(s, from, to, true, false, stamp)) return;
					if (step < 0f && !Fire(s, to, from, false, true, stamp)) return;
					s.m_Time = to;
					return;
				}
				if ((step >= 0f ? from < len : from > 0f) || fresh)
				{
					if (!Fire(s, step >= 0f ? from : 0f, step >= 0f ? len : from, true, true, stamp)) return;
				}
				fresh = false;
				if (s.wrapMode == WrapMode.Loop && len > 0f)
				{
					from = step >= 0f ? 0f : len;
					to += step >= 0f ? -len : len;
					continue;
				}
				if (s.wrapMode == WrapMode.ClampForever || s.wrapMode == WrapMode.Loop) s.m_Time = step >= 0f ? len : 0f;
				else Halt(s);
				return;
			}
		}

		bool Fire(AnimationState s, float lo, float hi, bool withLo, bool withHi, int stamp)
		{
			AnimationEvent[] events = s.clip.m_Events.ToArray();
			if (s.speed < 0f) Array.Reverse(events);
			foreach (AnimationEvent e in events)
			{
				if ((e.time > lo || (withLo && e.time == lo)) && (e.time < hi || (withHi && e.time == hi)))
				{
					e.m_State = s;
					Engine.SendMessage(gameObject, e.functionName, e);
					if (s.m_Stamp != stamp || !s.m_Enabled) return false;
				}
			}
			return true;
		}
	}

	public sealed class AnimationCurve
	{
		float[] m_Times;
		float[] m_Values;

		internal AnimationCurve(float[] times, float[] values)
		{
			m_Times = times;
			m_Values = values;
		}

		public int length { get { return m_Times.Length; } }

		public Keyframe this[int index] { get { return new Keyframe(m_Times[index]); } }

		/// <summary>
		/// Values between neighbouring keys are interpolated linearly, and values outside the keys
		/// are held at the end values. Unity's curves use each key's tangents, so in-between values
		/// can differ from Unity wherever the keys are not on a straight line.
		/// </summary>
		public float Evaluate(float time)
		{
			int n = m_Times.Length;
			if (n == 0) return 0f;
			if (time <= m_Times[0]) return m_Values[0];
			for (int i = 1; i < n; i++)
				if (time < m_Times[i]) return Mathf.Lerp(m_Values[i - 1], m_Values[i], (time - m_Times[i - 1]) / (m_Times[i] - m_Times[i - 1]));
			return m_Values[n - 1];
		}
	}

	public struct Keyframe
	{
		float m_Time;

		internal Keyframe(float time)
		{
			m_Time = time;
		}

		public float time { get { return m_Time; } }
	}
}
