// Stand-in for the unity-webview plug-in's WebViewObject: no page is shown; LoadURL loads the page
// with a plain HTTP GET (page: its HTML once answered, the next frame). It keeps what it was asked
// for (the URL, the cookies, the visibility). No page's script runs, so the page callback
// given to Init is called only when the host passes a page message to CallFromJS (the way the
// native view reports one); m_OnDestroy runs when the object is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public Action m_OnDestroy;

	Action<string> mCallback;

	public string url { get; private set; }
	public bool visibility { get; private set; }
	// Cookies set, by host, then by name.
	public Dictionary<string, Dictionary<string, string>> cookies { get; } = new Dictionary<string, Dictionary<string, string>>();

	public void Init(Action<string> cb, string err, string ld, string ua)
	{
		mCallback = cb;
	}

	WWW m_Page;

	// the page's HTML (or its error), once loaded
	public string page { get { return m_Page == null || !m_Page.isDone ? null : m_Page.error ?? m_Page.text; } }

	public void LoadURL(string url)
	{
		this.url = url;
		m_Page = new WWW(url, null, null);
	}

	public void EvaluateJS(string js) { }

	// Host hook: a message from the page, as the native view would send it.
	public void CallFromJS(string message)
	{
		if (mCallback != null) mCallback(message);
	}

	public void SetCookie(string host, string name, string value)
	{
		Dictionary<string, string> jar;
		if (!cookies.TryGetValue(host, out jar)) cookies[host] = jar = new Dictionary<string, string>();
		jar[name] = value;
	}

	public void SetVisibility(bool v) { visibility = v; }

	public void SetMargins(int left, int top, int right, int bottom) { }

	void OnDestroy()
	{
		if (m_OnDestroy != null) m_OnDestroy();
	}
}
