/*
 * Runs a modal message dialog with either an OK button or Yes and No buttons, using an open tween
 * and a close tween found on the anchor object. Open fills and shows the dialog. A button press
 * calls Close with a result, which disables every button and plays the close tween.
 * OnCloseComplete hides the dialog and hands the stored result to the completion handler once. If
 * Open is called while the dialog is showing, the current dialog closes with No, and the new one
 * opens only after that close finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_Dialog : MonoBehaviour
{
	[SerializeField]
	private GameObject m_AnchorObject = null;
	[SerializeField]
	private UISprite m_SpriteBG = null;
	[SerializeField]
	private UISprite m_SpriteTitleBG = null;
	[SerializeField]
	private UILabel m_LabelBody = null;
	[SerializeField]
	private UILabel m_LabelTitle = null;
	[SerializeField]
	private UIButton m_ButtonOK = null;
	[SerializeField]
	private UIButton m_ButtonYes = null;
	[SerializeField]
	private UIButton m_ButtonNo = null;

	private UITweener m_TweenOpen = null;
	private UITweener m_TweenClose = null;

	public Action<Dialog.Result> m_CompleteHandle;
	private Dialog.Result m_Result;
	private EventDelegate onCompleteOpen = null;

	private void Awake()
	{
		UITweener[] tweens = m_AnchorObject.gameObject.GetComponents<UITweener>();

		// The open and close tweens are taken by component order on the anchor, so the open tween
		// must come first.
		this.m_TweenOpen = tweens[0];
		this.m_TweenClose = tweens[1];

        this.onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
	}

	public void Init()
	{
		this.gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return this.gameObject.activeInHierarchy;
	}

	public void Open(Dialog.Type type, string body, Action<Dialog.Result> onComplete = null)
	{
		Action<Dialog.Result> OnComplete = (ret) =>
		{
			this.m_CompleteHandle = onComplete;
			this.m_LabelBody.text = body;
			this.m_SpriteTitleBG.gameObject.SetActive(false);

			this.gameObject.SetActive(true);
			{
				this.m_ButtonOK.isEnabled = true;		this.m_ButtonOK.collider.enabled = true;
				this.m_ButtonYes.isEnabled = true;		this.m_ButtonYes.collider.enabled = true;
				this.m_ButtonNo.isEnabled = true;		this.m_ButtonNo.collider.enabled = true;
			}

			switch (type)
			{
				case Dialog.Type.YesNo:
					this.m_ButtonOK.gameObject.SetActive(false);
					this.m_ButtonYes.gameObject.SetActive(true);
					this.m_ButtonNo.gameObject.SetActive(true);
					break;

				default:
					this.m_ButtonOK.gameObject.SetActive(true);
					this.m_ButtonYes.gameObject.SetActive(false);
					this.m_ButtonNo.gameObject.SetActive(false);
					break;
			}

			this.m_TweenOpen.enabled = true;
			this.m_TweenOpen.ResetToBeginning();
			this.m_TweenOpen.PlayForward();
			// The open tween's finish callback refreshes draw calls, and this check keeps it from
			// being added again on every Open.
			if(!this.m_TweenOpen.onFinished.Contains(this.onCompleteOpen)) {
				this.m_TweenOpen.onFinished.Add(this.onCompleteOpen);
			}
		};

		if (this.IsEnable())
		{
			this.Close(Dialog.Result.No);

			iTween.StopAndCompleteByName(this.m_AnchorObject.gameObject, "dialog");
			// The reopen step is chained after the old handler, so the previous caller receives No
			// before the new dialog fills in and replaces the handler.
			this.m_CompleteHandle += OnComplete;
		}
		else
		{
			OnComplete(Dialog.Result.None);
		}


	}

    private void RefleshDrawCalls()
    {
        var panels = new List<UIPanel>();
        // 子にあるすべてのUIWidgetを取得
        var buttons = this.GetComponentsInChildren<UIWidget>();

        foreach (var widget in buttons)
        {
            // A widget without a draw call gives no panel to reach, so it is skipped.
            if (null == widget.drawCall) { continue; }

            // UIPanelの情報はdrawCall参照で取得可能
            if (!panels.Contains(widget.drawCall.panel))
            {
                panels.Add(widget.drawCall.panel);
            }

        }

        // panelリストを総当たりしてUpdate->SetDirty->Refreshを呼ぶ
        foreach (var panel in panels)
        {
            panel.Update();
            panel.SetDirty();
            panel.Refresh();
        }
    }

	public void OnOpenComplete()
	{
	}

	public void Close(Dialog.Result result)
	{
		this.m_Result = result;
		// Buttons are disabled at once, so no second press can change the result while the close
		// tween plays.
		this.m_ButtonOK.isEnabled = false; this.m_ButtonOK.collider.enabled = false;
		this.m_ButtonYes.isEnabled = false; this.m_ButtonYes.collider.enabled = false;
		this.m_ButtonNo.isEnabled = false; this.m_ButtonNo.collider.enabled = false;

		this.m_TweenClose.enabled = true;
		this.m_TweenClose.ResetToBeginning();
		this.m_TweenClose.PlayForward();
	}

	public void OnCloseComplete()
	{
		this.gameObject.SetActive(false);
		if (m_CompleteHandle != null)
		{
			// The handler is cleared before it runs, so a handler that calls Open again can store
			// its own new handler.
			var handle = m_CompleteHandle;
			this.m_CompleteHandle = null;
			handle(this.m_Result);
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button OK":
				this.Close(Dialog.Result.Yes);
				break;

			case "Button Yes":
				this.Close(Dialog.Result.Yes);
				break;

			case "Button No":
				this.Close(Dialog.Result.No);
				break;
		}
	}
}
