// Stands in for the Unity engine: Screen, the phone's screen (a fixed landscape size), and Handheld, whose
// movies play nowhere.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }

		// -2: the system's setting, Unity's default
		public static int sleepTimeout { get; set; } = -2;
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return true; }
	}
}
