using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Screen transitions over the common UI's fade texture (UI_Common.FadeTexture). "Out" covers the
/// screen (the texture's alpha goes to 1), "In" uncovers it (alpha to 0), each from the alpha
/// it finds, over its time after its delay; then onComplete is called. Color* cover in the given
/// colour, Fade* in black. The newest transition decides the screen; an older one still waits its
/// time and calls its onComplete. While covered the fade collider blocks touches; an Out with
/// isShowHint shows a hint once covered, and every In hides it. The cross-fade shows a capture
/// of the screen on the cross-fade plane (UI_Common.CrossFadeTexture), which CrossFadeIn fades
/// away. Times run on UI time, so a stopped time scale does not hold a transition.
/// </summary>
public class TransitionManager : Singleton<TransitionManager>
{
	public const float DefaultTime = 0.5f;

	public class TransitionInfo
	{
		public Color color = Color.black;

		public float time = DefaultTime;

		public bool isShowHint = false;

		public Action onComplete = null;
	}

	Color m_Color = Color.black;

	float m_Alpha = 0f;

	// The newest screen transition and cross-fade; older ones leave the screen alone.
	int m_Serial = 0;

	int m_CrossFadeSerial = 0;

	Texture2D m_CaptureTexture = null;

	/// <summary>
	/// The camera kept behind the screen (set by InGameManager).
	/// </summary>
	public Camera ScreenBackCamera { get; set; }

	/// <summary>
	/// The plane showing the captured screen during a cross-fade.
	/// </summary>
	public UITexture crossFadePlane
	{
		get
		{
			UI_Common commonUI = CommonUI;
			return commonUI != null ? commonUI.CrossFadeTexture : null;
		}
	}

	UI_Common CommonUI
	{
		get
		{
			UIManager uiManager = Singleton<UIManager>.I;
			return uiManager != null ? uiManager.CommonUI : null;
		}
	}

	void Start()
	{
		Apply();
		if (crossFadePlane != null && m_CrossFadeSerial == 0)
		{
			crossFadePlane.gameObject.SetActive(false);
		}
	}

	#region Fade / Color
	public void FadeIn(float delay, float time, Action onStart = null, Action onComplete = null)
	{
		ColorIn(Color.black, delay, time, onStart, onComplete);
	}

	public void FadeOut(float delay, float time, Action onStart = null, Action onComplete = null)
	{
		ColorOut(Color.black, delay, time, onStart, onComplete);
	}

	public void ColorIn(Color color, float delay, float time, Action onStart = null, Action onComplete = null)
	{
		StartCoroutine(Transition(++m_Serial, color, 0f, delay, time, onStart, onComplete, false));
	}

	public void ColorOut(Color color, float delay, float time, Action onStart = null, Action onComplete = null)
	{
		StartCoroutine(Transition(++m_Serial, color, 1f, delay, time, onStart, onComplete, false));
	}

	public void ColorIn(TransitionInfo info)
	{
		StartCoroutine(Transition(++m_Serial, info.color, 0f, 0f, info.time, null, info.onComplete, info.isShowHint));
	}

	public void ColorOut(TransitionInfo info)
	{
		StartCoroutine(Transition(++m_Serial, info.color, 1f, 0f, info.time, null, info.onComplete, info.isShowHint));
	}

	IEnumerator Transition(int serial, Color color, float alpha, float delay, float time,
		Action onStart, Action onComplete, bool isShowHint)
	{
		for (float t = 0f; t < delay; t += Singleton<TimeManager>.I.DeltaTimeUI)
		{
			yield return null;
		}
		if (onStart != null)
		{
			onStart();
		}

		float fromAlpha = m_Alpha;
		if (serial == m_Serial)
		{
			m_Color = color;
			if (alpha <= 0f)
			{
				SetHint(false);
			}
		}

		for (float t = 0f; t < time; t += Singleton<TimeManager>.I.DeltaTimeUI)
		{
			if (serial == m_Serial)
			{
				m_Alpha = Mathf.Lerp(fromAlpha, alpha, t / time);
				Apply();
			}
			yield return null;
		}

		if (serial == m_Serial)
		{
			m_Alpha = alpha;
			Apply();
			if (alpha >= 1f && isShowHint)
			{
				SetHint(true);
			}
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	void Apply()
	{
		UI_Common commonUI = CommonUI;
		if (commonUI == null)
		{
			return;
		}
		if (commonUI.FadeTexture != null)
		{
			Color color = m_Color;
			color.a = m_Alpha;
			commonUI.FadeTexture.color = color;
			commonUI.FadeTexture.gameObject.SetActive(m_Alpha > 0f);
		}
		if (commonUI.FadeCollider != null)
		{
			commonUI.FadeCollider.enabled = m_Alpha > 0f;
		}
	}

	void SetHint(bool isShow)
	{
		UI_Common commonUI = CommonUI;
		if (commonUI != null)
		{
			commonUI.Hint = isShow;
		}
	}
	#endregion

	#region CrossFade
	/// <summary>
	/// Captures the screen as it stands onto the cross-fade plane.
	/// </summary>
	public void CaptureCrossFade()
	{
		UITexture plane = crossFadePlane;
		if (plane == null)
		{
			return;
		}
		Texture2D texture = new Texture2D(Screen.width, Screen.height);
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();

		ReleaseCapture();
		m_CaptureTexture = texture;
		plane.mainTexture = texture;
	}

	/// <summary>
	/// Shows the captured screen in front (direction: the way the stage is left; the picture
	/// fades in place).
	/// </summary>
	public void EnableCrossFadePlane(Vector3 direction)
	{
		UITexture plane = crossFadePlane;
		if (plane == null)
		{
			return;
		}
		++m_CrossFadeSerial;
		plane.alpha = 1f;
		plane.gameObject.SetActive(true);
	}

	/// <summary>
	/// Fades the captured screen away, uncovering the new one.
	/// </summary>
	public void CrossFadeIn(float delay, float time, Action onStart = null, Action onComplete = null)
	{
		StartCoroutine(CrossFade(++m_CrossFadeSerial, delay, time, onStart, onComplete));
	}

	IEnumerator CrossFade(int serial, float delay, float time, Action onStart, Action onComplete)
	{
		for (float t = 0f; t < delay; t += Singleton<TimeManager>.I.DeltaTimeUI)
		{
			yield return null;
		}
		if (onStart != null)
		{
			onStart();
		}

		for (float t = 0f; t < time; t += Singleton<TimeManager>.I.DeltaTimeUI)
		{
			if (serial == m_CrossFadeSerial && crossFadePlane != null)
			{
				crossFadePlane.alpha = 1f - t / time;
			}
			yield return null;
		}

		if (serial == m_CrossFadeSerial && crossFadePlane != null)
		{
			crossFadePlane.gameObject.SetActive(false);
			crossFadePlane.alpha = 1f;
			crossFadePlane.mainTexture = null;
			ReleaseCapture();
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	void ReleaseCapture()
	{
		if (m_CaptureTexture != null)
		{
			Destroy(m_CaptureTexture);
			m_CaptureTexture = null;
		}
	}
	#endregion
}
