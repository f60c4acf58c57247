/*
 * Stand-in for the project's native bridge to the phone's system (device id, version name, user
 * agent, push registration, the achievement service, Google accounts, and the session handed to
 * the native store). This device has no Google account, no achievement service and no push
 * service: it answers so, and registers nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NetworkNative
{
	private const string DEVICE_ID_KEY = "NetworkNative.DeviceId";

	/// <summary>
	/// The session token and host last handed to the native store (setSidToken, setHost).
	/// </summary>
	public static string SidToken { get; private set; }
	public static string Host { get; private set; }

	public class GoogleAccount
	{
		public string name = string.Empty;
		public string key = string.Empty;
	}

	public class GoogleAccounts
	{
		public List<GoogleAccount> googleAccounts = new List<GoogleAccount>();
	}

	/// <summary>
	/// The device's id: made once and kept in the player prefs.
	/// </summary>
	public static string getUniqueDeviceId()
	{
		string id = PlayerPrefs.GetString(DEVICE_ID_KEY, string.Empty);
		if (string.IsNullOrEmpty(id))
		{
			id = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(DEVICE_ID_KEY, id);
			PlayerPrefs.Save();
		}
		return id;
	}

	public static string getNativeVersionName()
	{
		return "1.0.0";
	}

	public static string getDefaultUserAgent()
	{
		return "Mozilla/5.0 (stand-in device)";
	}

	/// <summary>
	/// Push registration: there is no push service here, so nothing is registered.
	/// </summary>
	public static void createRegistrationId()
	{
	}

	/// <summary>
	/// The Google accounts on the device: none.
	/// </summary>
	public static GoogleAccounts getGoogleAccounts()
	{
		return new GoogleAccounts();
	}

	public static bool isAchievementServicesConnected()
	{
		return false;
	}

	public static bool isAchievementServiceAvailable()
	{
		return false;
	}

	/// <summary>
	/// Unlocks the achievements in the phone's achievement service: there is none here.
	/// </summary>
	public static void unlockAchievements(List<AchievementModel.Param> achievements)
	{
	}

	/// <summary>
	/// The session token and host the native store reports purchases to.
	/// </summary>
	public static void setSidToken(string token)
	{
		SidToken = token;
	}

	public static void setHost(string host)
	{
		Host = host;
	}
}
