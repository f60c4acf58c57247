// Stands in for the Unity engine's audio: AudioSource and AudioClip. Nothing sounds; a clip plays for its
// length in simulated time (a looping one until stopped), so isPlaying tells what Unity's would.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float m_Length;

		public float length { get { return m_Length; } set { m_Length = value; } }
	}

	public class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		bool m_Loop;
		float m_Volume = 1f;
		float m_Pitch = 1f;
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] float m_StartTime;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Clip == null) return false;
				if (m_Loop) return true;
				return Time.s_Time + Time.Epsilon < m_StartTime + m_Clip.length;
			}
		}

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.s_Time;
		}

		public void Stop() { m_Playing = false; }

		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
