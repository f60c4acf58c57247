// Stands in for the Unity engine's animation: Animation with its clips, AnimationClip, Motion, Animator.
// Nothing moves; a clip plays for its length in simulated time, so isPlaying tells what Unity's would (a
// placeholder clip is 0 seconds long). A clip that was never added does not play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
		BasedOnClipBounds = 2,
		BasedOnUserBounds = 3
	}

	public class Motion : Object
	{
	}

	public class AnimationClip : Motion
	{
		float m_Length;

		/// <summary>
		/// Settable in this stub; Unity's AnimationClip.length is read-only and follows from the
		/// clip's curves.
		/// </summary>
		public float length { get { return m_Length; } set { m_Length = value; } }
	}

	public sealed class AnimationState
	{
		internal bool m_Playing;
		internal float m_StartTime;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public string name { get; private set; }
		public AnimationClip clip { get; private set; }
		public float length { get { return clip == null ? 0f : clip.length; } }

		internal float End { get { return m_StartTime + length; } }
		internal bool IsRunning { get { return m_Playing && Time.s_Time + Time.Epsilon < End; } }
	}

	public class Animation : Behaviour
	{
		AnimationClip m_Clip;
		AnimationCullingType m_CullingType = AnimationCullingType.AlwaysAnimate;
		List<AnimationClip> m_Clips = new List<AnimationClip>();
		List<string> m_ClipNames = new List<string>();
		[NonSerialized] Dictionary<string, AnimationState> m_States;
		[NonSerialized] readonly List<string> m_Queue = new List<string>();

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public AnimationCullingType cullingType { get { return m_CullingType; } set { m_CullingType = value; } }

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new Dictionary<string, AnimationState>();
					for (int i = 0; i < m_Clips.Count; i++) m_States[m_ClipNames[i]] = new AnimationState(m_ClipNames[i], m_Clips[i]);
				}
				return m_States;
			}
		}

		AnimationState State(string name)
		{
			AnimationState s;
			return name != null && States.TryGetValue(name, out s) ? s : null;
		}

		// the state of an added clip, else null
		public AnimationState this[string name] { get { return State(name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null || newName == null) return;
			int i = m_ClipNames.IndexOf(newName);
			if (i >= 0) m_Clips[i] = clip;
			else { m_Clips.Add(clip); m_ClipNames.Add(newName); }
			States[newName] = new AnimationState(newName, clip);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = State(name);
			return s == null ? null : s.clip;
		}

		public bool isPlaying
		{
			get
			{
				RunQueue();
				foreach (AnimationState s in States.Values)
					if (s.IsRunning) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			RunQueue();
			AnimationState s = State(name);
			return s != null && s.IsRunning;
		}

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }

		public bool Play(string animation)
		{
			AnimationState s = State(animation);
			if (s == null) return false;
			m_Queue.Clear();
			foreach (AnimationState other in States.Values) other.m_Playing = false;
			s.m_Playing = true;
			s.m_StartTime = Time.s_Time;
			return true;
		}

		/// <summary>
		/// Switches at once, like Play, whereas Unity's CrossFade blends this clip in and the
		/// others out over a fade time.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }

		public AnimationState PlayQueued(string animation)
		{
			AnimationState s = State(animation);
			if (s == null) return null;
			if (!isPlaying) Play(animation);
			else m_Queue.Add(animation);
			return s;
		}

		public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
		/// <summary>
		/// The fade length is ignored and the queued clip starts with no blend.
		/// </summary>
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }

		// a queued clip starts when the one before it has ended
		void RunQueue()
		{
			while (m_Queue.Count > 0)
			{
				float end = Time.s_Time;
				foreach (AnimationState s in States.Values)
				{
					if (!s.m_Playing) continue;
					if (s.IsRunning) return;
					end = s.End;
				}
				string next = m_Queue[0];
				m_Queue.RemoveAt(0);
				AnimationState n = State(next);
				if (n == null) continue;
				foreach (AnimationState other in States.Values) other.m_Playing = false;
				n.m_Playing = true;
				n.m_StartTime = end;
			}
		}

		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in States.Values) s.m_Playing = false;
		}

		public void Stop(string name)
		{
			AnimationState s = State(name);
			if (s != null) s.m_Playing = false;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;

		/// <summary>
		/// Matches only the exact string last given to Play, whereas Unity also accepts the state's
		/// full path with its layer name.
		/// </summary>
		public bool IsName(string name) { return m_Name == name; }

		// no clip plays in the stand-in: a state neither loops nor moves on
		public bool loop { get { return false; } }
		public float normalizedTime { get { return 0f; } }
	}

	public class RuntimeAnimatorController : Object
	{
	}

	// keeps its parameters and the state last played
	public class Animator : Behaviour
	{
		[NonSerialized] readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		string m_State = "";

		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public void Play(string stateName) { m_State = stateName ?? ""; }

		/// <summary>
		/// Always false here, as the stub has no transitions; Unity's is true while a transition on
		/// that layer is running.
		/// </summary>
		public bool IsInTransition(int layerIndex) { return false; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_Name = m_State;
			return info;
		}
	}
}
