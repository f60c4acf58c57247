// Stands in for the Unity engine: Debug, the engine's console log (written to the standard error stream).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception, Object context)
		{
			Write("Exception", ((object)context != null ? "in " + context.GetType().Name + ": " : "") + exception);
		}

		static void Write(string kind, object message)
		{
			Console.Error.WriteLine("[" + kind + "] " + (message ?? "Null"));
		}
	}
}
