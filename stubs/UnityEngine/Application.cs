// Stands in for the Unity engine: Application. Loading a level runs the scene builder that the host registered
// with Engine.RegisterScene; LoadLevel first destroys the live objects.
namespace UnityEngine
{
	public static class Application
	{
		internal static string s_LoadedLevelName = "";

		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url) { }

		// sends OnApplicationQuit to the running scripts; the host sees Engine.QuitRequested
		public static void Quit() { Engine.Quit(); }

		public static void LoadLevel(string name) { Engine.LoadLevel(name, false); }


		// the scene is built at the start of the next frame, and the operation is done then
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Engine.LoadLevelAdditiveAsync(levelName); }
	}
}
