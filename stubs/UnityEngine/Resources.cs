// Stands in for the Unity engine: Resources and TextAsset. A text or bytes asset is read from
// <Engine.ResourcesPath>/<path> + .txt/.json/.bytes/.csv where that file exists (a JSON file naming an
// "m_Script" is a ScriptableObject asset, see JsonAsset); any other asset (prefabs, art, sounds) is a blank
// placeholder (see Placeholders), made once per path and never live.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			m_Name = name;
			m_Bytes = bytes;
		}

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}

		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		internal static void ClearCache()
		{
			lock (s_Cache) s_Cache.Clear();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }


		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string key = path + "|" + type.FullName;
			lock (s_Cache)
			{
				Object cached;
				if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;
			}
			Object asset = LoadAsset(path, type);
			if (asset != null)
			{
				asset.m_IsAsset = true;
				lock (s_Cache) s_Cache[key] = asset;
			}
			return asset;
		}

		static Object LoadAsset(string path, Type type)
		{
			string name = LastPart(path);
			byte[] bytes = ReadTextFile(path);
			if (bytes != null)
			{
				if (type == typeof(TextAsset)) return new TextAsset(name, bytes);
				Object scriptable = JsonAsset.TryRead(bytes, name);
				if (scriptable != null && type.IsInstanceOfType(scriptable)) return scriptable;
				if (type == typeof(Object)) return new TextAsset(name, bytes);
			}
			if (type == typeof(TextAsset)) return null;
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				// a ScriptableObject class of that name gives a blank asset of it, other names a prefab
				Type own = Placeholders.ClassByName(name);
				if (type == typeof(Object) && own != null && typeof(ScriptableObject).IsAssignableFrom(own))
				{
					ScriptableObject blankAsset = ScriptableObject.CreateInstance(own);
					blankAsset.m_Name = name;
					return blankAsset;
				}
				return Engine.FillPrefab(path, Placeholders.Prefab(name, null));
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = Engine.FillPrefab(path, Placeholders.Prefab(name, type));
				return go.GetComponent(type);
			}
			if (type.IsAbstract) return null;
			// art, sounds, materials ...: a blank object of that type
			Object blank;
			try
			{
				blank = (Object)Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return null;
			}
			blank.m_Name = name;
			return blank;
		}

		internal static string LastPart(string path)
		{
			int slash = path.LastIndexOf('/');
			return slash < 0 ? path : path.Substring(slash + 1);
		}

		static byte[] ReadTextFile(string path)
		{
			string root = Engine.ResourcesPath;
			foreach (string ext in s_TextExtensions)
			{
				string file = Path.Combine(root, path + ext);
				if (File.Exists(file)) return File.ReadAllBytes(file);
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_IsDone = true;
			return op;
		}

		public static void UnloadAsset(Object assetToUnload) { }
	}
}
