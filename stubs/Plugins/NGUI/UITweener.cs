// Stand-in for the NGUI plug-in's tweens (UITweener, TweenColor, TweenAlpha): an enabled tween
// moves its widget's value from `from` to `to` over `duration` simulated seconds, once, looping
// or ping-ponging; a tween played once stops at its end value and runs its onFinished delegates.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public int tweenGroup = 0;
	// as NGUI's: a tween runs on unscaled time unless told otherwise (dialogs move while the game is stopped)
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor = 0f;
	float mDirection = 1f;

	protected abstract void OnUpdate(float factor);

	public abstract void SetStartToCurrentValue();

	public void PlayForward()
	{
		mDirection = 1f;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		mFactor = (mDirection < 0f) ? 1f : 0f;
		OnUpdate(mFactor);
	}

	void Update()
	{
		float step = (duration > 0f) ? (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) / duration : 1f;
		mFactor += step * mDirection;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -1f;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = 1f;
			}
		}
		else if ((mDirection > 0f && mFactor >= 1f) || (mDirection < 0f && mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
			return;
		}
		OnUpdate(mFactor);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return (w != null) ? w.color : Color.white;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
		}
	}

	protected override void OnUpdate(float factor) { value = Color.Lerp(from, to, factor); }

	public override void SetStartToCurrentValue() { from = value; }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIRect r = GetComponent<UIRect>();
			return (r != null) ? r.alpha : 1f;
		}
		set
		{
			UIRect r = GetComponent<UIRect>();
			if (r != null) r.alpha = value;
		}
	}

	protected override void OnUpdate(float factor) { value = Mathf.Lerp(from, to, factor); }

	public override void SetStartToCurrentValue() { from = value; }
}
