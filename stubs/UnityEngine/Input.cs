// Stands in for the Unity engine: Input. No touch (the gesture plug-in stand-in carries the host's touches),
// no mouse button; the location service never starts (no position on this machine).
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

		internal static void Reset()
		{
			s_Location = new LocationService();
		}

		public static int touchCount { get { return 0; } }

		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }

		public static LocationService location { get { return s_Location; } }
	}
}
