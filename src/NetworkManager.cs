using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using UnityEngine;
using App.Network;

/// <summary>
/// The game's line to its server (placed in the Common scene). A request posts its send parameter
/// as JSON (or {}) to APP_HOST + url over WWW and reads the JSON answer into the model class; the
/// model's Apply then runs and the caller's onComplete gets it. The caller never gets null: a
/// transport failure or a bad answer comes back as a blank model whose Error tells what went wrong
/// (TimeOut, DetectHttpError, EmptyRecord, DecodeFailed, InvalidURL), an error of the server as the
/// answer's own error code. The session goes as the cookie "pt": the one the server last set, or
/// else the account's saved token. Assets come from Resources (the server holds no asset bundles).
/// </summary>
public class NetworkManager : Singleton<NetworkManager>
{
	/// <summary>
	/// The server's address, ending in "/": env GAME_APP_HOST, else the server stand-in's default.
	/// </summary>
	public static string APP_HOST = GetAppHost();

	/// <summary>
	/// Seconds (wall clock) a request may take before it ends as Error.TimeOut.
	/// </summary>
	public static float TimeOutSeconds = 30f;

	private const string COOKIE_NAME = "pt";

	/// <summary>
	/// Assets come in asset bundles from the server (true) or from Resources (false). The server
	/// stand-in serves no asset bundles.
	/// </summary>
	public static bool UseAssetBundle
	{
		get { return false; }
	}

	/// <summary>
	/// false while a quest runs offline (a quest resumed from the save data).
	/// </summary>
	public bool m_IsOnlineMode = true;

	/// <summary>
	/// The session cookie the server last set, "pt=value" (null before the first answer that sets it).
	/// </summary>
	public string m_Token;

	/// <summary>
	/// The token of that cookie: after a register or account login it is the account's new token,
	/// which the caller saves (GlobalDataManager clears it when the save data is read or made).
	/// </summary>
	public string m_TokenTemp;

	/// <summary>
	/// Assets of the current asset request that are done (UI_StartupDownload shows it).
	/// </summary>
	public int requestCompleteNum;

	private int m_AssetRequestNum;
	private int m_ConnectingNum;
	private bool m_IsPreload;

	private static Dictionary<string, Type> s_ModelTypes;

	/// <summary>
	/// The HTTP method of a static Request (only POST is used).
	/// </summary>
	public static class Method
	{
		public sealed class POST
		{
		}
	}

	/// <summary>
	/// A request given as one object (NetworkManager.Request(param)): endpoint and send parameter;
	/// the answer is read into the model class whose URL is the endpoint and handed to oncomplete
	/// with success = no error. retModel: hand over the model (else null). The plain protocol keeps
	/// no cache, so useCache and useAPIDomainFromCache change nothing.
	/// </summary>
	public class Param<TMethod>
	{
		public string endpoint;
		public object sendQueryString;
		public bool retModel;
		public bool useCache;
		public bool useAPIDomainFromCache;
		public Action<bool, object> oncomplete;
	}

	private static string GetAppHost()
	{
		string host = System.Environment.GetEnvironmentVariable("GAME_APP_HOST");
		if (string.IsNullOrEmpty(host))
		{
			host = "http://127.0.0.1:8080/";
		}
		return host.EndsWith("/") ? host : host + "/";
	}

	//==========================================================================================
	// Requests
	//==========================================================================================

	/// <summary>
	/// Requests url with no send parameter. tag: an extra argument some callers pass (empty); the
	/// plain protocol has no use for it.
	/// </summary>
	public void Request<TRecv>(string url, Action<TRecv> onComplete, string tag = "") where TRecv : BaseModel, new()
	{
		StartCoroutine(RequestCoroutine<TRecv>(url, onComplete, tag));
	}

	public void Request<TSend, TRecv>(string url, TSend sendParam, Action<TRecv> onComplete, string tag = "") where TRecv : BaseModel, new()
	{
		StartCoroutine(RequestCoroutine<TSend, TRecv>(url, sendParam, onComplete, tag));
	}

	public IEnumerator RequestCoroutine<TRecv>(string url, Action<TRecv> onComplete, string tag = "") where TRecv : BaseModel, new()
	{
		return Send(url, null, typeof(TRecv), ret => {
			if (onComplete != null) { onComplete((TRecv)ret); }
		});
	}

	public IEnumerator RequestCoroutine<TSend, TRecv>(string url, TSend sendParam, Action<TRecv> onComplete, string tag = "") where TRecv : BaseModel, new()
	{
		return Send(url, sendParam, typeof(TRecv), ret => {
			if (onComplete != null) { onComplete((TRecv)ret); }
		});
	}

	public static void Request<TMethod>(Param<TMethod> param)
	{
		Type modelType = FindModelType(param.endpoint);
		Singleton<NetworkManager>.I.StartCoroutine(Singleton<NetworkManager>.I.Send(param.endpoint, param.sendQueryString, modelType, ret => {
			if (param.oncomplete != null) {
				param.oncomplete(ret.Error == Error.None, param.retModel ? ret : null);
			}
		}));
	}

	/// <summary>
	/// The model class whose static URL is url (BaseModel when there is none).
	/// </summary>
	private static Type FindModelType(string url)
	{
		if (s_ModelTypes == null)
		{
			s_ModelTypes = new Dictionary<string, Type>();
			foreach (Type type in typeof(NetworkManager).Assembly.GetTypes())
			{
				if (!type.IsSubclassOf(typeof(BaseModel)) || type.IsAbstract) { continue; }
				FieldInfo field = type.GetField("URL", BindingFlags.Public | BindingFlags.Static);
				if (field == null || field.FieldType != typeof(string)) { continue; }
				string modelUrl = field.GetValue(null) as string;
				if (!string.IsNullOrEmpty(modelUrl) && !s_ModelTypes.ContainsKey(modelUrl))
				{
					s_ModelTypes.Add(modelUrl, type);
				}
			}
		}
		Type found;
		return (url != null && s_ModelTypes.TryGetValue(url, out found)) ? found : typeof(BaseModel);
	}

	private IEnumerator Send(string url, object sendParam, Type recvType, Action<BaseModel> onComplete)
	{
		m_ConnectingNum++;
		BaseModel ret = null;
		Error error = Error.None;

		if (string.IsNullOrEmpty(url))
		{
			error = Error.InvalidURL;
		}
		else
		{
			string body = (sendParam == null) ? "{}" : JSONSerializer.Serialize(sendParam, sendParam.GetType());
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers["Content-Type"] = "application/json";
			string cookie = GetRequestCookie();
			if (!string.IsNullOrEmpty(cookie))
			{
				headers["Cookie"] = cookie;
			}

			WWW www = new WWW(APP_HOST + url, Encoding.UTF8.GetBytes(body), headers);
			Stopwatch watch = Stopwatch.StartNew();
			while (!www.isDone)
			{
				if (watch.Elapsed.TotalSeconds > TimeOutSeconds)
				{
					error = Error.TimeOut;
					break;
				}
				yield return null;
			}

			if (error == Error.None)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					error = IsTimeOut(www.error) ? Error.TimeOut : Error.DetectHttpError;
				}
				else if (string.IsNullOrEmpty(www.text))
				{
					error = Error.EmptyRecord;
				}
				else
				{
					try
					{
						ret = JSONSerializer.Deserialize(www.text, recvType) as BaseModel;
						if (ret == null) { error = Error.EmptyRecord; }
					}
					catch (Exception)
					{
						ret = null;
						error = Error.DecodeFailed;
					}
					if (ret != null)
					{
						ReadCookie(www.responseHeaders);
					}
				}
			}
			www.Dispose();
		}

		if (ret == null)
		{
			ret = (BaseModel)Activator.CreateInstance(recvType);
			ret.Error = error;
		}
		else
		{
			ret.Apply();
		}
		m_ConnectingNum--;

		if (onComplete != null)
		{
			onComplete(ret);
		}
	}

	private static bool IsTimeOut(string transportError)
	{
		string text = transportError.ToLowerInvariant();
		return text.Contains("timeout") || text.Contains("timed out");
	}

	private string GetRequestCookie()
	{
		if (!string.IsNullOrEmpty(m_Token))
		{
			return m_Token;
		}
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		if (data != null && data.m_Account != null && !string.IsNullOrEmpty(data.m_Account.token))
		{
			return COOKIE_NAME + "=" + data.m_Account.token;
		}
		return null;
	}

	private void ReadCookie(Dictionary<string, string> responseHeaders)
	{
		if (responseHeaders == null) { return; }
		foreach (KeyValuePair<string, string> header in responseHeaders)
		{
			if (!string.Equals(header.Key, "Set-Cookie", StringComparison.OrdinalIgnoreCase) || header.Value == null) { continue; }
			string cookie = header.Value.Split(';')[0].Trim();
			if (cookie.StartsWith(COOKIE_NAME + "="))
			{
				m_Token = cookie;
				m_TokenTemp = cookie.Substring(COOKIE_NAME.Length + 1);
			}
		}
	}

	/// <summary>
	/// "pt=value" of the session cookie, or "" when there is none.
	/// </summary>
	public string GetPtCookieValue()
	{
		return string.IsNullOrEmpty(m_Token) ? string.Empty : m_Token;
	}

	/// <summary>
	/// Drops the session cookie: the next request signs in again with the account's token.
	/// </summary>
	public void LeaveSession()
	{
		m_Token = null;
	}

	public bool IsConnecting()
	{
		return m_ConnectingNum > 0;
	}

	//==========================================================================================
	// Assets
	//==========================================================================================

	/// <summary>
	/// Preload flag: set while a preload asset request runs (ResourceManager clears it when it
	/// stops preloading). The connecting display stays hidden while it is set.
	/// </summary>
	public void SetPreload(bool isPreload)
	{
		m_IsPreload = isPreload;
	}

	public bool IsNotPreload()
	{
		return !m_IsPreload;
	}

	/// <summary>
	/// Where the asset of path would be downloaded from.
	/// </summary>
	public static string GetRequestURL(string path)
	{
		return APP_HOST + "assets/" + path;
	}

	/// <summary>
	/// The asset's version from the version lists (0 when it is in none).
	/// </summary>
	public static int GetAssetVersion(string path)
	{
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		int version;
		if (data != null && data.m_AssetVersions != null && data.m_AssetVersions.TryGetValue(path, out version))
		{
			return version;
		}
		return 0;
	}

	/// <summary>
	/// Part done of the current asset request (0 to 1), or -1 when none runs.
	/// </summary>
	public float GetDownloadProgress()
	{
		if (m_AssetRequestNum <= 0) { return -1f; }
		return (float)requestCompleteNum / m_AssetRequestNum;
	}

	/// <summary>
	/// Loads the assets of paths (assetNames: their names inside a bundle, null to only fetch the
	/// bundle) and hands them over keyed by path, each with AssetNotFound when it is missing.
	/// </summary>
	public void RequestAssets(List<string> paths, List<string> assetNames, Action<AssetsModel> onComplete, bool isPreload = false)
	{
		StartCoroutine(RequestAssetsCoroutine(paths, onComplete, isPreload));
	}

	private IEnumerator RequestAssetsCoroutine(List<string> paths, Action<AssetsModel> onComplete, bool isPreload)
	{
		if (isPreload)
		{
			m_IsPreload = true;
		}
		m_ConnectingNum++;
		m_AssetRequestNum = paths.Count;
		requestCompleteNum = 0;
		yield return null;

		AssetsModel assets = new AssetsModel();
		foreach (string path in paths)
		{
			AssetModel model = new AssetModel();
			model.asset = LoadLocalAsset(path);
			if (model.asset == null)
			{
				model.Error = Error.AssetNotFound;
			}
			model.isDone = true;
			assets.results[path] = model;
			requestCompleteNum++;
		}

		m_AssetRequestNum = 0;
		m_ConnectingNum--;
		if (isPreload)
		{
			m_IsPreload = false;
		}
		if (onComplete != null)
		{
			onComplete(assets);
		}
	}

	/// <summary>
	/// Resources.Load of the path without its extension, as Resources names its assets; a sound or a
	/// picture loads as the clip or texture that its file holds.
	/// </summary>
	private static UnityEngine.Object LoadLocalAsset(string path)
	{
		string extension = System.IO.Path.GetExtension(path);
		string name = string.IsNullOrEmpty(extension) ? path : path.Substring(0, path.Length - extension.Length);
		switch (extension.ToLowerInvariant())
		{
			case ".wav": case ".mp3": case ".ogg": return Resources.Load(name, typeof(AudioClip));
			case ".png": case ".jpg": case ".tga": case ".exr": return Resources.Load(name, typeof(Texture2D));
		}
		return Resources.Load(name);
	}
}
