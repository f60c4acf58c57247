/*
 * Runs a tutorial window: the title background fades in, holds for five seconds and fades out, and
 * then the pages are shown one at a time, each with its body text typed out and an optional image
 * loaded asynchronously. The steps are driven by iTween value tweens named "in", "wait", "out" and
 * "body", and each tween's oncomplete starts the next step. OnButton looks up which named tween is
 * running to skip or advance. Open must be called first, because OpenPage and OnButton read
 * m_OpenInfo. OpenPage calls the completion callback once the page index passes the last page.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UI_Tutorial : MonoBehaviour
{
	#region schema
	/// <summary>
	/// Data for one tutorial: a title and an ordered list of pages. With an empty page list, the
	/// completion callback fires as soon as the title fades out.
	/// </summary>
	[Serializable]
	public class OpenInfo
	{
		public string m_Title = string.Empty;
		public List<PageInfo> m_PageInfos = new List<PageInfo>();
	}
	
	[Serializable]
	public class PageInfo
	{
		public string m_Image = string.Empty;
		public string m_Body = string.Empty;
		/// <summary>
		/// Local position that OpenPage moves the body window to for this page.
		/// </summary>
		public Vector2 m_WindowPos = new Vector2(0.0f, -460.0f);
	}
	#endregion

	#region serialize
	[SerializeField] private UISprite m_SpriteTitleBG;
	[SerializeField] private UILabel m_LabelTitle;
	[SerializeField] private UISprite m_SpriteBodyBG;
	[SerializeField] private UILabel m_LabelBody;
	[SerializeField] private UISprite m_SpriteBodyNext;
	[SerializeField] private UITexture m_TextureImage;
	#endregion

	#region private

	public enum State
	{
		Title,
		Body,
	}

	/// <summary>
	/// Selects what OnButton does. It becomes Body only when the title fade-out completes.
	/// </summary>
	private State m_State = State.Title;
	private int m_Page = 0;
	private string m_Body;
	/// <summary>
	/// Last image path requested. It is used to skip reloading the same image and to drop async
	/// loads that have been overtaken by a newer request.
	/// </summary>
	private string m_LastPath = string.Empty;
	#endregion

	#region public

	public OpenInfo m_OpenInfo;
	/// <summary>
	/// Passed to iTween as the speed of the body reveal rather than a fixed time, so longer bodies
	/// take longer to type out.
	/// </summary>
	public float m_TestBodySpeed = 20.0f;
	#endregion
	#region callbacks
	private System.Action m_OnComplete;
	#endregion

	#region method
	public void Open(OpenInfo openInfo, System.Action onComplete)
	{
		this.m_OpenInfo = openInfo;
		this.m_OnComplete = onComplete;
		
		// Changes only the alpha of the title background and keeps its colour.
		System.Action<float> onTitleUpdate = delegate(float v) {
			Color c = m_SpriteTitleBG.color;
			c.a = v;
			m_SpriteTitleBG.color = c;
		};

		// Last link of the chain in → _start → wait → onTitleWaitComplete → out → here. It
		// switches to Body state and opens page 0.
		System.Action onTitleOutComplete = delegate() {
			onTitleUpdate(0.0f);
			m_State = State.Body;
			OpenPage(0);
		};

		System.Action onTitleWaitComplete = delegate() {
			iTween.ValueTo (gameObject, iTween.Hash (
			                "name", "out",
			                "from", 1,
			                "to", 0,
			                "time", 0.75f,
			                "onupdate", onTitleUpdate,
			                "oncomplete", onTitleOutComplete
			                ));
		};

		// Holds the title at full alpha. The "wait" tween is used only as a five-second timer; its
		// update value is not used.
		System.Action _start = delegate() {
			onTitleUpdate(1.0f);
			iTween.ValueTo (gameObject, iTween.Hash (
			                "name", "wait",
			                "from", 0,
			                "to", 1,
			                "time", 5.0f,
			                "onupdate", "dummy",
			                "oncomplete", onTitleWaitComplete
			                ));
		};

		m_LabelTitle.text = openInfo.m_Title;
		// Alpha is reset before the fade-in, so a reopened tutorial does not flash at full alpha.
		onTitleUpdate(0.0f);
		iTween.ValueTo (gameObject, iTween.Hash (
		                "name", "in",
		                "from", 0,
		                "to", 1,
		                "time", 0.75f,
		                "onupdate", onTitleUpdate,
		                "oncomplete", _start
		                ));

		// The body window and image stay hidden during the title. Page 0's image is requested
		// early, and because RequestImage skips a repeated path, OpenPage(0) does not load it
		// again.
		m_SpriteBodyBG.gameObject.SetActive(false);
		m_TextureImage.gameObject.SetActive(false);
		if (openInfo.m_PageInfos.Count > 0) {
			RequestImage(openInfo.m_PageInfos[0].m_Image);
		}

		m_State = State.Title;
	}

	public void OpenPage(int page)
	{
		// An index past the last page ends the tutorial instead of showing a page. OnButton
		// reaches this by advancing m_Page.
		this.m_Page = page;
		if (m_Page < m_OpenInfo.m_PageInfos.Count)
		{
			PageInfo info = m_OpenInfo.m_PageInfos[m_Page];
			m_SpriteBodyBG.gameObject.SetActive(true);
			m_SpriteBodyBG.transform.localPosition = info.m_WindowPos;
			m_Body = info.m_Body;
			
			// The tween value is truncated to a character count. For example, with body "Hello"
			// and v = 2.7, the label shows "He", and the next arrow stays hidden until all 5
			// characters are shown.
			System.Action<float> onBodyUpdate = delegate(float v) {
				int number = (int)v;
				m_LabelBody.text = m_Body.Substring(0, (int)number);
				m_SpriteBodyNext.gameObject.SetActive(number >= m_Body.Length);
			};
			
			// Forces the full text at completion, so the arrow appears even if the last update
			// fell short of the length.
			System.Action _complete = delegate() {
				onBodyUpdate(m_Body.Length);
			};
			
			onBodyUpdate(0);
			// Stops any previous page's reveal, so two tweens never write to the same label.
			iTween.StopByName(gameObject, "body");
			iTween.ValueTo (gameObject, iTween.Hash (
			                "name", "body",
			                "from", 0,
			                "to", m_Body.Length,
			                "speed", m_TestBodySpeed,
			                "onupdate", onBodyUpdate,
			                "oncomplete", _complete
			                ));

			m_TextureImage.gameObject.SetActive(!string.IsNullOrEmpty(info.m_Image));
			RequestImage(info.m_Image);
		}
		else
		{
			if (m_OnComplete != null) {
				m_OnComplete();
			}
		}
	}
	#endregion

	#region button event
	public void RequestImage(string fileName)
	{
		// For example, "step1" becomes "Tutorial/step1.png". An empty name still updates
		// m_LastPath and clears the image before returning.
		string path = string.Format("Tutorial/{0}.png", fileName);
		if (m_LastPath == path) {
			return;
		}
		m_LastPath = path;
		m_TextureImage.mainTexture = null;
		m_TextureImage.gameObject.SetActive(false);
		if (string.IsNullOrEmpty(fileName)) {
			return;
		}
		// Only applies the texture if no newer path was requested while this load was in flight.
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, delegate(AssetModel asset) {
			if (m_TextureImage != null && m_LastPath == path) {
				m_TextureImage.mainTexture = asset.asset as Texture2D;
				m_TextureImage.gameObject.SetActive(true);
			}
		}, true, false);
	}

	public void OnButton(GameObject buttonObj)
	{
		// In Title state, one press completes whichever title tween is running. Its oncomplete
		// then starts the next stage, so the title jumps ahead one step per press.
		switch (m_State) {
		case State.Title:
			{
				if (iTween.IsRunningByName(gameObject, "in")) {
					iTween.StopAndCompleteByName(gameObject, "in");
				}
				else if (iTween.IsRunningByName(gameObject, "wait")) {
					iTween.StopAndCompleteByName(gameObject, "wait");
				}
				else if (iTween.IsRunningByName(gameObject, "out")) {
					iTween.StopAndCompleteByName(gameObject, "out");
				}
				break;
			}
		case State.Body:
			{
				// In Body state, the first press finishes the typing and the next press moves to
				// the following page.
				if (iTween.IsRunningByName(gameObject, "body")) {
					iTween.StopAndCompleteByName(gameObject, "body");
				}
				else {
					OpenPage(m_Page + 1);
				}
				break;
			}
		}

	}
	#endregion

}
