// Stand-in for Unity's AudioClip and AudioSource (a source plays over its clip's length; nothing is heard).
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length;

		internal AudioClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}

		public float length { get { return m_Length; } }
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool m_Playing;
		[NonSerialized] float m_Time;

		public AudioSource() { volume = 1f; }

		public AudioClip clip { get; set; }
		public float volume { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get { return m_Playing; } }
		public float time { get { return m_Time; } set { m_Time = value; } }

		public void Play()
		{
			if (!clip) return;
			m_Playing = true;
			m_Time = 0f;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Time = 0f;
		}

		internal void Tick(float dt)
		{
			if (!m_Playing) return;
			if (!clip) { Stop(); return; }
			m_Time += dt;
			if (m_Time < clip.length) return;
			if (loop && clip.length > 0f) m_Time = Mathf.Repeat(m_Time, clip.length);
			else Stop();
		}
	}
}
