/*
 * Declares a global static Debug class whose logging, line drawing and break methods all have
 * empty bodies. Code in the global namespace that names Debug resolves to this class before
 * UnityEngine.Debug, which is only brought in by a using directive. Such calls therefore do
 * nothing; DamageData's LogError, for example, writes nothing. Arguments are still evaluated by
 * the caller.
 */
using UnityEngine;
 
public static class Debug
{
	public static void Log(object message) 
	{
	}
	public static void Log(object message, Object context)
	{
	}
	public static void LogWarning(object message)
	{
	}
	public static void LogWarning(object message, Object context)
	{
	}
	public static void LogError(object message)
	{
	}
	public static void LogError(object message, Object context)
	{
	}
	public static void LogException(System.Exception message)
	{
	}
	public static void LogException(System.Exception message, Object context)
	{
	}
	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) {}
	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) {}
	public static void DrawLine(Vector3 start, Vector3 end, Color color) {}
	public static void DrawLine(Vector3 start, Vector3 end) {}
	public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) {}
	public static void DrawRay(Vector3 start, Vector3 dir, Color color) {}
	public static void DrawRay(Vector3 start, Vector3 dir) {}
	public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) {}
	public static void Break() {}
	public static void DebugBreak() {}
}
