/*
 * Slides an emotion menu between its start x and endX with iTween while turning the menu button
 * half a turn, and reports each picked emotion through EmotionCallBack. isMoving blocks toggles
 * while a slide runs, and the iTween completion handlers set isOpen and the button's final
 * rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_EmotionMenu : MonoBehaviour {
	[HideInInspector]
	public UI_InGame inGameUI;
	public UISprite menuButton;
	public UISprite menuIcon;
	public UISprite bg;
	public List<UISprite> buttons = new List<UISprite>();
	public int endX;
	public bool isAutoClose = true;
	public Action<Refer.EmotionType> EmotionCallBack;

	/// <summary>
	/// Captured in Start as the closed position; Close slides back to its x.
	/// </summary>
	private Vector3 basePosition;
	private bool isOpen;
	private bool isMoving;


	// Use this for initialization
	void Start () {
		basePosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		if (menuIcon != null)
		{
			// Resets menuIcon's world rotation every frame, cancelling any rotation it would take
			// from turning parents.
			menuIcon.transform.rotation = Quaternion.identity;
		}
	}

	private void OnClickMenuButton()
	{
		// Clicks during a slide are dropped so that open and close tweens never overlap.
		if (isMoving)	return;

		if (isOpen)
		{
			Close();
		}
		else
		{
			Open();
		}
	}

	private void Open()
	{
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash(	"x",		endX,
		                                     	"islocal",	true,
		                                     	"time",		0.25f,
		                                     	"easetype",	iTween.EaseType.easeOutQuad,
		                                     	"oncomplete", "OnCompleteOpen"
		                                     	));

		// The button turns only when its z angle is exactly 0; OnCompleteOpen then snaps it to
		// 180.
		if (menuButton.transform.eulerAngles.z == 0.0f)
		{
			iTween.RotateAdd(menuButton.gameObject, iTween.Hash(	"z",		-180.0f,
			                                                 		"islocal",	true,
			                                                 		"time",		0.25f,
			                                                 		"easetype",	iTween.EaseType.easeOutQuad
		                                 						
			                                 						));
		}
		isMoving = true;
	}

	public void Close()
	{
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash(	"x",		basePosition.x,
		                                     	"islocal",	true,
		                                     	"time",		0.25f,
		                                     	"easetype",	iTween.EaseType.easeOutQuad,
		                                     	"oncomplete", "OnCompleteClose"
		                                     	));
		if (menuButton.transform.eulerAngles.z != 0.0f)
		{
			// Setting 180 first makes the -180 turn always end at 0, whatever angle the button
			// had.
			menuButton.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
			iTween.RotateAdd(menuButton.gameObject, iTween.Hash(	"z",		-180.0f,
			                                                 		"islocal",	true,
			                                                 		"time",		0.25f,
			                                                 		"easetype",	iTween.EaseType.easeOutQuad
			                                 						));
		}
		isMoving = true;
	}

	/// <summary>
	/// Called by iTween by name when the open slide ends; it stops any leftover button turn and
	/// snaps the button to 180 degrees.
	/// </summary>
	private void OnCompleteOpen()
	{
		isOpen = true;
		isMoving = false;
		iTween.Stop(menuButton.gameObject);
		menuButton.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);

	}

	private void OnCompleteClose()
	{
		isOpen = false;
		isMoving = false;
		iTween.Stop(menuButton.gameObject);
		menuButton.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// The clicked object must carry a UI_EmotionButton; its emotionType is passed to the callback,
	/// and the menu closes afterwards when isAutoClose is set.
	/// </summary>
	private void OnClickEmotion(GameObject clickedButton)
	{
		UI_EmotionButton EmotionButton = clickedButton.GetComponent<UI_EmotionButton>();
		if (EmotionCallBack != null)
		{
			EmotionCallBack(EmotionButton.emotionType);
		}
		if (isAutoClose)	Close();
	}
}
