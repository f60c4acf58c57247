// Stand-in for the encrypted-prefs plug-in CryptoPrefs: the same calls straight over PlayerPrefs,
// with no cipher.
using UnityEngine;

public static class CryptoPrefs
{
	public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
	public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
	public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
	public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
	public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
	public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
	public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
	public static void Save() { PlayerPrefs.Save(); }
}
