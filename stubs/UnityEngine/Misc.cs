// Stands in for the Unity engine: ParticleSystem (emits nothing), ScriptableObject, Caching (nothing is
// downloaded to it) and HostData (a legacy master-server entry).
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool IsAlive() { return false; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		internal override Object CloneObject()
		{
			ScriptableObject copy = CreateInstance(GetType());
			Serialization.CopyFields(this, copy, null, 0);
			return copy;
		}
	}

	public static class Caching
	{
		public static bool enabled { get; set; } = true;

		public static bool IsVersionCached(string url, int version) { return false; }

		public static bool CleanCache() { return true; }
	}

	public sealed class HostData
	{
		public string gameName = "";
		public int connectedPlayers;
		public int playerLimit;
		public string comment = "";
	}
}
