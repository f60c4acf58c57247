/*
 * Drives one speech-bubble entry in a talk list: it shows its name bar and tail, pops its window
 * open, types the message out one line at a time and reports size changes so the list can lay
 * items out. Setup must run first: it records the window's base height and builds the
 * colour-tagged text. StartTalk then scales the window in, and its completion runs PrepareTalk and
 * UpdateTalk. UpdateTalk and UpdateLineFeed call each other through tween callbacks until the last
 * line is done and the next arrow shows. FinishTalk and Destruct cut the sequence short, and
 * mState stops stale tween callbacks from acting afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class UI_TalkListItem : MonoBehaviour
{
	public UISprite SpriteWindowBG;
	public UISprite SpriteNameBG;
	public UISprite SpriteWindowBGMask;
	public UILabel LabelName;
	public UILabel LabelMessage;
	public UISprite SpriteNext;
	public UISprite TalkEarR;
	public UISprite TalkEarC;
	public UISprite TalkEarL;
	public Vector3 AlignedLocalPosition;
	const string m_TweenNameFadeIn = "FadeIn";
	const string m_TweenNameUpdateText = "TextUpdate";
	const string m_TweenNameUpdateSize = "TextSizeUpdate";

	[SerializeField] float m_MessageSpeed = 30.0f;
	[SerializeField] string m_ColorCdeDefault = "[FFFFFF]";
	[SerializeField] public UI_Talk.TalkType mTalkType;
	[SerializeField] public float mEaseDownTime;
	[SerializeField] public iTween.EaseType mEaseDownType;
	[SerializeField] UI_TalkShake ShakeWindow;
	[SerializeField] SoundManager.SE OpenSE = SoundManager.SE.None;

	public UI_TalkShake.Mode ShakeMode;

	string mTalkName = string.Empty;
	UI_Talk.Target mTarget;
	string mTextSrc;
	List<string> mTextEachLines = new List<string>();
	int mCurrentLine = 1;
	[SerializeField] GameObject m_IconVoice;
	public bool m_DoesSupressTalkSE = false;
	Color mLabelNameInitColor;
	Color mLabelMessageInitColor;

	[SerializeField] public float WhisperScalingSize = 1.1f;
	[SerializeField] public float WhisperScalingTime = 0.8f;
	[SerializeField] public iTween.EaseType WhisperScalingEaseType = iTween.EaseType.linear;

	[SerializeField] public float ShoutScalingMagnitude = 5.0f;

	string m_TweenScaleAnimationName = "ScaleAnimation";

	public UI_Talk owner
	{
		set { m_owner = value; }
	}

	public int Height
	{
		// Full item height is the window plus the left tail, even when that tail is hidden.
		get { return SpriteWindowBG.height + TalkEarL.height; }
	}

	public int LineHeight
	{
		// Pixels one extra text line adds to the window, e.g. fontSize 24 and spacingY 4 give 28.
		get { return LabelMessage.fontSize + LabelMessage.spacingY; }
	}

	void Awake()
	{
		// Stores the label colours so ApplyMaskColor can darken from them and ClearMaskColor can
		// restore them.
		if (LabelMessage != null)
		{
			mLabelMessageInitColor = LabelMessage.color;
		}
		if (LabelName != null)
		{
			mLabelNameInitColor = LabelName.color;
		}
	}
	
	public void Activate()
	{
		SpriteWindowBG.gameObject.SetActive(true);
	}
	
	public void Destruct()
	{
		// Stops the running tweens on the item and on the window before destroying, so no
		// callbacks come back into a destroyed object.
		iTween.Stop(gameObject);
		iTween.Stop(SpriteWindowBG.gameObject);
		SuppressPartsAction();
		Destroy(gameObject);
	}
	
	// ボタン処理
	void OnButton(GameObject buttonObj)
	{
		// Only forwards the press when an owner was assigned through the owner property.
		if (null != m_owner)
		{
			m_owner.NotifyOnButton(buttonObj);
		}
	}

	public void ApplyMaskColor(int listIndex)
	{
		// Monologues tint only the mask sprite with half-transparent black. Other types grey every
		// bubble part and multiply both label colours by 0.5 grey, which halves RGB and keeps
		// alpha.
		Color maskColor = new Color(0.5f,0.5f,0.5f,1.0f);
		switch(mTalkType)
		{
			case UI_Talk.TalkType.MONOLOGUE:
				maskColor = new Color(0.0f,0.0f,0.0f,0.5f);
				break;
			default:
				break;
		}
		switch(mTalkType)
		{
			case UI_Talk.TalkType.MONOLOGUE:
				if (SpriteWindowBGMask!=null)
					SpriteWindowBGMask.color = maskColor;
				break;
			default:
				if (SpriteWindowBG!=null)
					SpriteWindowBG.color = maskColor;
				if (SpriteNameBG!=null)
					SpriteNameBG.color = maskColor;
				if (TalkEarL!=null)
					TalkEarL.color = maskColor;
				if (TalkEarC!=null)
					TalkEarC.color = maskColor;
				if (TalkEarR!=null)
					TalkEarR.color = maskColor;
				
				if (LabelName!=null)
				{	LabelName.color   = mLabelNameInitColor * new Color(0.5f,0.5f,0.5f,1.0f);}
				
				if (LabelMessage!=null)
				{	LabelMessage.color= mLabelMessageInitColor * new Color(0.5f,0.5f,0.5f,1.0f);}
				
				break;
		}
	}
	
	/// <summary>
	/// Undoes ApplyMaskColor: sprites go back to white, labels to their Awake colours, and the mask
	/// becomes fully transparent.
	/// </summary>
	public void ClearMaskColor()
	{
		if (SpriteWindowBG!=null)
			SpriteWindowBG.color = Color.white;
		if (SpriteNameBG!=null)
			SpriteNameBG.color = Color.white;
		if (TalkEarL!=null)
			TalkEarL.color = Color.white;
		if (TalkEarC!=null)
			TalkEarC.color = Color.white;
		if (TalkEarR!=null)
			TalkEarR.color = Color.white;
		
		if (LabelName!=null)
		{	LabelName.color   = mLabelNameInitColor;}
		
		if (LabelMessage!=null)
		{	LabelMessage.color= mLabelMessageInitColor;}
		
		if (SpriteWindowBGMask!=null)
			SpriteWindowBGMask.color = new Color(0.0f,0.0f,0.0f,0.0f);
	}
	
	
	public int GetWindowSize(int lineCount)
	{
		// Extra lines are clamped between zero and maxLineCount-1. With a base of 100, LineHeight
		// 28 and 3 lines: 100 + 28*2 = 156. The base is only set in Setup, so that must come
		// first.
		int lineD = Mathf.Clamp(lineCount - 1, 0, LabelMessage.maxLineCount - 1);
		return m_WindowHeightDefault + LineHeight * lineD;
	}

	public int GetItemSize()
	{
		// Uses the number of lines revealed so far, which UpdateLineFeed and FinishTalk advance.
		var line = mCurrentLine;
		return GetItemSize(line);
	}
	
	public int GetItemSize(int lineCount)
	{
		var window = GetWindowSize(lineCount);
		// NORMAL and STRONG reserve the centre tail's height and other types a fixed 30. Five
		// pixels of padding are then added, e.g. 156 + 20 + 5 = 181.
		var ear = ((mTalkType == UI_Talk.TalkType.NORMAL) || (mTalkType == UI_Talk.TalkType.STRONG)) ? TalkEarC.height : 30;
		var padding = 5;

		return window + ear + padding;
	}

	int m_WindowHeightDefault;

	public void Setup(string talkName, UI_Talk.Target talkTarget, string message)
	{
		// message must be non-null. Existing "[FFFFFF]" tags become m_ColorCdeDefault, and one
		// default tag is put in front, so the text starts in the configured colour.
		mState = State.INIT;
		LabelMessage.text = string.Empty;
		m_WindowHeightDefault = SpriteWindowBG.height;

		mTextSrc = m_ColorCdeDefault + message.Replace("[FFFFFF]", m_ColorCdeDefault);
		mTalkName = talkName ?? string.Empty;
		mTarget = talkTarget;

		LabelName.text = mTalkName ?? string.Empty;
		m_IconVoice.gameObject.SetActive(m_DoesSupressTalkSE);

		//	吹き出しの見かけ作成
		switch(mTalkType)
		{
			case UI_Talk.TalkType.NORMAL:
			case UI_Talk.TalkType.STRONG:
			case UI_Talk.TalkType.WHISPER:
				// 吹き出しの吹き出し部分（尻尾）の位置変更
				TalkEarL.gameObject.SetActive(((mTarget == UI_Talk.Target.L) || (mTarget == UI_Talk.Target.LR)));
				TalkEarC.gameObject.SetActive((mTarget == UI_Talk.Target.C));
				TalkEarR.gameObject.SetActive(((mTarget == UI_Talk.Target.R) || (mTarget == UI_Talk.Target.LR)));
				break;
		}

		
		switch(mTalkType)
		{
			case UI_Talk.TalkType.NORMAL:
			case UI_Talk.TalkType.STRONG:
			case UI_Talk.TalkType.WHISPER:
				// 名前バーの表示位置変更
				SpriteNameBG.spriteName = (mTarget == UI_Talk.Target.L || mTarget == UI_Talk.Target.C) ? "pl_ribbon_1" : "pl_ribbon_2";
				SpriteNameBG.gameObject.SetActive(true);//名前バーの長さを調整
				int NEEDED_NAMELENGTH = 6;
				if (mTalkName.Length > NEEDED_NAMELENGTH)
				{
					SpriteNameBG.width += (mTalkName.Length - NEEDED_NAMELENGTH) * LabelName.fontSize;
				}
				if (mTalkName.Length <= NEEDED_NAMELENGTH)
				{
					LabelName.pivot = UIWidget.Pivot.Center;
				}
				break;
		}

		//最初は表示させない
		SpriteWindowBG.gameObject.SetActive(false);
	}
	
	public void StartTalk(Action onUpdateSize)
	{
		// onUpdateSize is called right away so the owner can lay out before the window appears.
		mState = State.EASEIN;
		
		onUpdateSize();

		Action onStart = () =>
		{
			SpriteWindowBG.gameObject.transform.localScale = Vector3.one;

			//	吹き出しの見かけ作成
			switch(mTalkType)
			{
				case UI_Talk.TalkType.NORMAL:
				case UI_Talk.TalkType.STRONG:
				case UI_Talk.TalkType.WHISPER:
					// 吹き出しの吹き出し部分（尻尾）の位置変更
					TalkEarL.gameObject.SetActive(((mTarget == UI_Talk.Target.L) || (mTarget == UI_Talk.Target.LR)));
					TalkEarC.gameObject.SetActive((mTarget == UI_Talk.Target.C));
					TalkEarR.gameObject.SetActive(((mTarget == UI_Talk.Target.R) || (mTarget == UI_Talk.Target.LR)));
					// 名前バーの表示位置変更
					SpriteNameBG.gameObject.SetActive(true);
					break;
			}

			ShakeWindow.SetShakeMode(ShakeMode);

			// Typing only starts if nothing moved the state on while the pop-in ran, so a skip
			// during the pop-in does not restart the text.
			if (mState == State.EASEIN)
			{
				StartScaleAnimation();
				PrepareTalk();
				UpdateTalk(onUpdateSize);
			}
		};

		if (OpenSE != SoundManager.SE.None)
		{
			Singleton<SoundManager>.I.Play(OpenSE);
		}
		SpriteWindowBG.gameObject.SetActive(true);
		SpriteNext.gameObject.SetActive(false);
		
		// The window grows from almost nothing to full size over mEaseDownTime. onStart runs when
		// it completes.
		SpriteWindowBG.transform.localScale = new Vector3(0.01f, 0.01f, 0);

		//	ポップアップ
		iTween.ScaleTo(SpriteWindowBG.gameObject, iTween.Hash(
			"name",			m_TweenNameFadeIn ,
			"scale",		Vector3.one,
			"islocal",		true,
			"time",			mEaseDownTime,
			"easetype",		mEaseDownType,
			"oncomplete",	onStart));
	}
	
	public bool FinishTalk(Action onSkipMoveDown)
	{
		// スキップ時は演出パーツを消す
		if (mState == State.WAITNEXT || mState == State.FINAL)
		{
			// A second skip once the text is fully shown stops the effects and returns true, so
			// the caller can move past this item.
			SuppressPartsAction();
			mState = State.FINAL;
			return true;
		}
		
		iTween.Pause(gameObject);
		iTween.Stop(gameObject);

		if (mState == State.INIT || mState == State.EASEIN)
		{
			// Completes the pop-in by name. The state is then set to TALK so the next branch shows
			// the whole text.
			iTween.StopAndCompleteByName(SpriteWindowBG.gameObject, m_TweenNameFadeIn);
			mState = State.TALK;
		}
		if (mState == State.LINEFEED || mState == State.TALK)
		{
			mState = State.WAITNEXT;
			
			iTween.StopByName(gameObject, m_TweenNameUpdateSize);
			iTween.StopByName(gameObject, m_TweenNameUpdateText);

			// Shows the full text at once, then resizes the window to the label's real line count
			// and tells the caller to move items down.
			LabelMessage.text = mTextSrc;
			mCurrentLine = LabelMessage.currentLineCount;
			SpriteWindowBG.height = GetWindowSize(mCurrentLine);

			OnCompleteTalk();
			onSkipMoveDown();
		}

		return false;
	}
	
	enum State
	{
		/// <summary>
		/// States normally run INIT, EASEIN, PREPARED, TALK, then LINEFEED and TALK once per extra
		/// line, WAITNEXT, FINAL. Tween callbacks check the state before acting.
		/// </summary>
		INIT,
		EASEIN,
		PREPARED,
		TALK,
		LINEFEED,
		WAITNEXT,
		FINAL,
	}
	
	State mState;
	UI_Talk	m_owner = null;

	void PrepareTalk()
	{
		mState = State.PREPARED;
		
		mTextEachLines = mTextSrc.Split('\n').ToList<string>();
		mCurrentLine = 1;
	}
	
	void UpdateTalk(Action onUpdateSize)
	{
		if (mState != State.PREPARED && mState != State.LINEFEED)
		{
			return;
		}
		
		if (mCurrentLine <= mTextEachLines.Count)
		{
			mState = State.TALK;
			
			var lineIndex = Mathf.Clamp(mCurrentLine - 1, 0, mTextEachLines.Count - 1);
 			var line = mTextEachLines[lineIndex];
			var postText = string.Empty;
			var remainedLines = mTextEachLines.Take(mCurrentLine - 1).ToList<string>();
			foreach(var remainedLine in remainedLines)
			{
				postText += remainedLine + '\n';
			}
			var colorCharRegex = new Regex(@"\[[a-fA-F0-9]{6}\]");
 			var matchCollection = colorCharRegex.Matches(line);

			Action<float> onUpdate = (float val) =>
			{
				// Once a skip moves the state away from TALK, stray tween updates stop overwriting
				// the full text.
				if (mState == State.TALK)
				{
					var charIndex = (int)val;
 					// Turns a count of visible characters into a string index by stepping over
 					// each colour tag that the index has reached. For "[FF0000]Hi" a count of 1
 					// becomes 9, giving "[FF0000]H", so no tag is cut in half.
 					foreach (Match match in matchCollection)
					{
						if (charIndex >= match.Index)
						{
							charIndex += match.Length;
						}
					}
					charIndex = Mathf.Clamp(charIndex, 0, line.Length);

					var showingText = postText + line.Substring(0, charIndex);

 					// Plays the typing sound when the shown text has grown and its length is a
 					// multiple of 3, unless the voice icon mode suppresses it.
 					if ( (!m_DoesSupressTalkSE) && (showingText.Length > LabelMessage.text.Length) && ((showingText.Length % Mathf.Max(1, 3)) == 0))
					{
						Singleton<SoundManager>.I.Play(SoundManager.SE.text);
					}
					LabelMessage.text = showingText;
				}
			};

			Action onComplete = () =>
			{
				// ページ内のすべてのテキストをあらわさないのであれば、改行を表現する
				if (mCurrentLine < mTextEachLines.Count)
				{
					UpdateLineFeed(onUpdateSize);
				}
				else
				{
					OnCompleteTalk();
				}
			};

			// Removes any earlier typing tween so only one is writing into the label.
			iTween.StopByName(gameObject, m_TweenNameUpdateText);

			// The tween runs from 0 to the line's full length, tags included, at m_MessageSpeed.
			// The clamp above keeps the final indices inside the line.
			iTween.ValueTo(gameObject, iTween.Hash(
				"name",			m_TweenNameUpdateText,
				"from",			0,
				"to",			line.Length,
				"speed",		m_MessageSpeed,
				"onupdate",		onUpdate,
				"oncomplete",	onComplete));
		}
	}
	
	void UpdateLineFeed(Action onUpdateSize)
	{
		if (mState != State.TALK)
		{
			return;
		}

		mState = State.LINEFEED;
		
		// The line count goes up before onUpdateSize, so the owner measures GetItemSize with the
		// new line included.
		mCurrentLine++;
		onUpdateSize();

		Action onComplete = () =>
		{
			UpdateTalk(onUpdateSize);
		};

		Action<float> onUpdate = (float val) =>
		{
			if (mState == State.LINEFEED)
			{
				var size = (int)val;
				SpriteWindowBG.height = size;
			}
		};

		// The window height is eased to the size for the new line count. Only then does UpdateTalk
		// type the next line.
		int fromHeight = SpriteWindowBG.height;
		int toHeight = GetWindowSize(mCurrentLine);

		iTween.ValueTo(gameObject,
			iTween.Hash(
				"name",		m_TweenNameUpdateSize,
				"from",		fromHeight,
				"to",		toHeight,
				"time",		mEaseDownTime,
				"easetype",	mEaseDownType,
				"onupdate",	onUpdate,
				"oncomplete",	onComplete));
	}

	void OnCompleteTalk()
	{
		mState = State.WAITNEXT;

		SpriteNext.gameObject.SetActive(true);
	}

	void StartScaleAnimation()
	{
		// SHOUT jitters the window in a loop by ShoutScalingMagnitude on every axis. WHISPER
		// pulses its scale up to WhisperScalingSize and back. Both tweens share one name so
		// SuppressPartsAction can stop either.
		if (mTalkType == global::UI_Talk.TalkType.SHOUT)
		{
			iTween.StopByName(SpriteWindowBG.gameObject, m_TweenScaleAnimationName);
			iTween.ShakePosition(SpriteWindowBG.gameObject, iTween.Hash(
				"name",			m_TweenScaleAnimationName ,
				"amount",		Vector3.one * ShoutScalingMagnitude ,
				"islocal",		true ,
				"looptype",		iTween.LoopType.loop));
		}
		else if(mTalkType == global::UI_Talk.TalkType.WHISPER)
		{
			Debug.LogWarning("whisper "  );
			iTween.StopByName(SpriteWindowBG.gameObject, m_TweenScaleAnimationName);
			iTween.ScaleTo(SpriteWindowBG.gameObject, iTween.Hash(
				"name",			m_TweenScaleAnimationName ,
				"scale",		Vector3.one * WhisperScalingSize ,
				"time",			WhisperScalingTime,
				"islocal",		true,
				"easetype",		WhisperScalingEaseType,
				"looptype",		iTween.LoopType.pingPong));
		}
	}

	void SuppressPartsAction()
	{
		// Hides the next arrow and voice icon, stops the shout or whisper animation, resets the
		// scale, and stops the window shake.
		SpriteNext.gameObject.SetActive(false);

		m_IconVoice.gameObject.SetActive(false);

		iTween.StopByName(SpriteWindowBG.gameObject, m_TweenScaleAnimationName);
		SpriteWindowBG.gameObject.transform.localScale = Vector3.one;
		ShakeWindow.SetShakeMode(UI_TalkShake.Mode.NONE);
	}
}
