// Stands in for the Unity engine: Input. No touch count (the gesture plug-in stand-in carries the host's
// touches); a finger on the screen is mouse button 0, as Unity reports a phone's touch: the host's
// TouchDown and TouchUp (pixels from the bottom left); the location service never starts (no position on this machine).
using System;

namespace UnityEngine
{
	public enum LocationServiceStatus
	{
		Stopped = 0,
		Initializing = 1,
		Running = 2,
		Failed = 3
	}

	public struct LocationInfo
	{
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
	}

	public sealed class LocationService
	{
		LocationServiceStatus m_Status = LocationServiceStatus.Stopped;

		public LocationServiceStatus status { get { return m_Status; } }
		public LocationInfo lastData { get { return new LocationInfo(); } }

		// there is no location here: starting fails
		public void Start() { m_Status = LocationServiceStatus.Failed; }
		public void Stop() { m_Status = LocationServiceStatus.Stopped; }
	}

	public static class Input
	{
		static LocationService s_Location = new LocationService();
		static Vector3 s_MousePosition;
		// the frames the finger came down and lifted (-1: not yet)
		static int s_DownFrame = -1, s_UpFrame = -1;

		internal static void Reset()
		{
			s_Location = new LocationService();
			s_MousePosition = Vector3.zero;
			s_DownFrame = s_UpFrame = -1;
		}

		public static int touchCount { get { return 0; } }

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_DownFrame >= 0 && Time.s_FrameCount >= s_DownFrame && (s_UpFrame < s_DownFrame || Time.s_FrameCount < s_UpFrame); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.s_FrameCount == s_DownFrame; }

		// Host hooks: the finger comes down at pos for the next frame, and lifts (the frame after it came down at the earliest)
		public static void TouchDown(Vector2 pos)
		{
			s_MousePosition = pos;
			s_DownFrame = Time.s_FrameCount;
		}

		public static void TouchUp(Vector2 pos)
		{
			s_MousePosition = pos;
			s_UpFrame = Math.Max(Time.s_FrameCount, s_DownFrame + 1);
		}

		public static LocationService location { get { return s_Location; } }
	}
}
