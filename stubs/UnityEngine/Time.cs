// Stands in for the Unity engine: Time, the simulated clock that Engine.Step advances.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time;
		internal static float s_RealTime;
		internal static float s_TimeScale = 1f;
		internal static int s_FrameCount;

		// simulated times are sums of frame times: a wait ends within this much of its time
		internal const float Epsilon = 1E-04f;
		static float s_FixedDeltaTime = 0.02f;

		internal static void Reset()
		{
			s_Time = 0f;
			s_RealTime = 0f;
			s_TimeScale = 1f;
			s_FrameCount = 0;
			s_FixedDeltaTime = 0.02f;
		}

		// scaled seconds since the start
		public static float time { get { return s_Time; } }

		// scaled seconds of a frame
		public static float deltaTime { get { return Engine.FrameTime * s_TimeScale; } }

		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value; }
		}

		// unscaled simulated seconds since the start
		public static float realtimeSinceStartup { get { return s_RealTime; } }

	}
}
