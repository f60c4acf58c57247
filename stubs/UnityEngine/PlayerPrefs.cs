// Stands in for the Unity engine: PlayerPrefs, kept in the file PlayerPrefs.json under Engine.DataPath
// (written on each change and on Save).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_File;

		static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); } }

		internal static void Unload() { s_Values = null; s_File = null; }

		static Dictionary<string, object> Values
		{
			get
			{
				string file = FilePath;
				if (s_Values != null && s_File == file) return s_Values;
				s_File = file;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(file))
				{
					var stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
					foreach (var kv in stored)
					{
						string type = kv.Value[0], text = kv.Value[1];
						if (type == "int") s_Values[kv.Key] = int.Parse(text, CultureInfo.InvariantCulture);
						else if (type == "float") s_Values[kv.Key] = float.Parse(text, CultureInfo.InvariantCulture);
						else s_Values[kv.Key] = text;
					}
				}
				return s_Values;
			}
		}

		public static void Save()
		{
			var stored = new Dictionary<string, string[]>();
			foreach (var kv in Values)
			{
				if (kv.Value is int) stored[kv.Key] = new[] { "int", ((int)kv.Value).ToString(CultureInfo.InvariantCulture) };
				else if (kv.Value is float) stored[kv.Key] = new[] { "float", ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) };
				else stored[kv.Key] = new[] { "string", (string)kv.Value };
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(stored));
		}

		/// <summary>
		/// Every setter writes the file at once; Unity keeps changes in memory and writes them only
		/// on Save or when the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}
}
