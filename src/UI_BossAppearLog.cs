/*
 * Slides one log line in from outside the parent panel to local x 0 with iTween, and tracks the
 * movement through state.
 */
using UnityEngine;

public class UI_BossAppearLog : MonoBehaviour {
	public enum State {
		AppearWait,
		Appear,
		Idle,
	}

	public const float hight = 32f;
	
	// bg用
	[SerializeField]
	private UISprite	bg;
	// ラベル用
	[SerializeField]
	private UILabel		label;

	private Vector3		endPos;

	public UIPanel		parentPanel;

	/// <summary>
	/// Becomes Appear when the delayed move begins and Idle when it completes. Appear itself never
	/// sets it.
	/// </summary>
	public State		state;

	// Use this for initialization
	void Start () {
	
	}
	
	public void Appear( string text, float delay, float y, bool isRight )
	{
		label.text		= text;
		// The background takes the label's width after the new text is assigned.
		bg.width		= label.width;
		
		// The start point is half the panel width plus half the label width from centre, which
		// puts the label just outside the panel. A 640-wide panel and a 200-wide label give x =
		// ±420, positive when isRight.
		transform.localPosition = new Vector3( ( isRight?1f:-1f ) * ( parentPanel.width / 2f + label.width / 2 ), y, 0f );
		endPos = new Vector3( 0f, y, 0f );
		
		iTween.MoveTo( gameObject,
		              iTween.Hash(
				"position", endPos,
				"islocal", true,
				"time", 0.5f,
				"delay", delay,
				"onstart", "OnStartAppear",
				"oncomplete", "OnCompleteMove" ) );
	}
	
	private void OnStartAppear()
	{
		state = State.Appear;
	}

	private void OnCompleteMove()
	{
		state = State.Idle;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
