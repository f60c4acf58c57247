/*
 * Shows a continue prompt on a line dialog that slides from y 1300 down to -450 and stays until it
 * is closed. Once the text has arrived, the Yes button slides in from the horizontal centre, and
 * Retire stays hidden until that move ends. Each button press is passed as a ButtonType to the
 * handler given to Open, and only Yes closes the dialog. Close first completes the button tween,
 * so the button sits at its recorded place and Retire is visible again.
 */
using UnityEngine;
using System;

public class UI_CoopContinueDialog : UI_LineDialog
{
	public enum ButtonType
	{
		Unknow,
		Yes,
		Retire,
	}

	public Action<ButtonType> m_ButtonHandle;

	[SerializeField] private UISprite m_ButtonYes = null;		// ボタン(続ける)
	/// <summary>
	/// Local position of the Yes button as laid out, taken in Awake before any tween moves it; it
	/// is the tween's end point and is restored after the move.
	/// </summary>
	private Vector3 m_DefaultButtonYesPosition = Vector3.zero;
	[SerializeField] private UISprite m_ButtonRetire = null;	// ボタン(リタイア)

	private void Awake()
	{
		// ボタン位置を記録しておく
		m_DefaultButtonYesPosition = m_ButtonYes.transform.localPosition;
	}

	public void Open(string userName, int jewelNum, int remainContinueCount, Action<ButtonType> onButton = null, Action onComplete = null)
	{
		// 表示情報を作成
		var info = new LineDialogOpenInfo()
		{
			m_ShowTimeSec = float.MaxValue,
			m_BeginPosition = Vector3.up * 1300f,
			m_TargetPosition = Vector3.down * 450f,
			m_EndPosition = Vector3.down * 1300f,
		};

		// The question message takes the jewel count as {0} and the user name as {1}.
		var questionText = string.Format(
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_QUESTION)
			, jewelNum
			, userName
		);

		var remainText = string.Format(
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_REMAIN_COUNT)
			, remainContinueCount
		);

		// 文章を当てはめる
		var text = string.Format("{0}\n{1}", questionText, remainText);

		// 開く
		this.Open(text, info, onComplete);

		// コールバック保存
		m_ButtonHandle = onButton;

		// ボタンを下から移動させる
		this.MoveButtonYes(info);
	}

	/// <summary>
	/// ボタン(続ける)を下から移動させる
	/// </summary>
	private void MoveButtonYes(LineDialogOpenInfo info)
	{
		// ボタン(続ける)が下から移動してくるタイミングを計算
		// ボタン(続ける)を遅らせるために必要な秒数 = (表示開始Y座標 - 表示Y座標) / 移動スピード
		var delaySec = (info.m_BeginPosition.y - info.m_TargetPosition.y) / info.m_ScrollSpeed;
		// Example: (1300 - (-450)) / m_ScrollSpeed gives the seconds the text needs to arrive, and
		// the button waits 3 more seconds before it moves.
		var moveDelaySec = delaySec + 3f;

		// 離れた場所から移動させる
		var beginPos = new Vector3(0f, m_DefaultButtonYesPosition.y, m_DefaultButtonYesPosition.z);

		// 移動完了まで非表示にしておく
		m_ButtonRetire.gameObject.SetActive(false);

		iTween.MoveFrom(m_ButtonYes.gameObject, iTween.Hash("name", "OpenCoopContinueDialog", "position", beginPos, "delay", moveDelaySec, "speed", 100f, "islocal", true, "oncomplete", (Action)(() =>
		{
			// 移動元位置に戻す
			m_ButtonYes.transform.localPosition = m_DefaultButtonYesPosition;

			// ボタンを移動させた後、表示する
			m_ButtonRetire.gameObject.SetActive(true);
		})));
	}

	public override void Close()
	{
		// 移動アニメーションを完了状態にしておく
		iTween.StopAndCompleteByName(m_ButtonYes.gameObject, "OpenCoopContinueDialog");

		base.Close();
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Retire":
				if (m_ButtonHandle != null)
				{
					m_ButtonHandle(ButtonType.Retire);
				}
				break;

			case "Button Yes":
				if (m_ButtonHandle != null)
				{
					m_ButtonHandle(ButtonType.Yes);
				}

				this.Close();
				break;
		}
	}
}
