/*
 * Animates one log entry. Appear sizes the background to the text and slides the entry in from the
 * side, and the state becomes Idle when the slide ends. MoveToY shifts the entry to another row,
 * and RemoveStart slides it to the fixed height before marking it DestroyWait.
 */
using UnityEngine;



public class UI_EventLog : MonoBehaviour {
	public const float hight = 32;

	public UISprite bg;
	public UILabel label;

	public State state = State.AppearWait;
	private Vector3 basePos;

	public enum State
	{
		AppearWait,
		Appear,
		Idle,
		Move,
		Remove,
		DestroyWait,
		/// <summary>
		/// New is another name for AppearWait, the starting state.
		/// </summary>
		New = AppearWait,
	}

	// Use this for initialization
	void Start () {
	
	}

	public void Appear(string text, float delay, bool isLeft)
	{
		// テキストと背景の幅、表示位置を調整
		label.text = text;
		bg.width = label.width;
		if (isLeft)
			bg.transform.localPosition = new Vector3(-bg.width * 0.5f, 0, 0);
		else
			bg.transform.localPosition = new Vector3(bg.width * 0.5f, 0, 0);

		basePos = transform.localPosition;

		// Starts one label width away from the base position and tweens back to it after delay
		// seconds.
		if (isLeft)
			transform.localPosition = basePos + new Vector3(label.width, 0, 0);
		else
			transform.localPosition = basePos + new Vector3(-label.width, 0, 0);
		iTween.MoveTo(gameObject, iTween.Hash("position", basePos, "islocal", true, "time", 0.5f, "delay", delay, "oncomplete", "OnCompleteMove") );

	}
	private void OnCompleteMove()
	{
		state = State.Idle;
	}

	public void MoveToY(float localY)
	{
		state = State.Move;
		// Shares OnCompleteMove with Appear, so the state returns to Idle when the shift ends.
		iTween.MoveTo(gameObject, iTween.Hash("y", localY, "islocal", true, "time", 0.3f, "oncomplete", "OnCompleteMove") );
	}

	public void RemoveStart()
	{
		iTween.MoveTo(gameObject, iTween.Hash("y", hight, "islocal", true, "time", 0.3f, "delay", 0.5f, "oncomplete", "OnCompleteRemove") );
	}
	private void OnCompleteRemove()
	{
		state = State.DestroyWait;
	}



	// Update is called once per frame
	void Update () {
		
	}
}
