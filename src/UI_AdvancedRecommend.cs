/*
 * Plays an opening tween and, when it finishes, refreshes the NGUI panels drawing its children. On
 * Yes it opens the account registration panel as a child. No, and the registration panel's
 * closing, both end in Close, which runs the callback passed to Open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_AdvancedRecommend : MonoBehaviour {
	[SerializeField]
	private UITweener openTween;

	private EventDelegate onCompleteOpen;
	private Action callbackComplete;
	
	void Awake()
	{
		// Built once so that Open can use Contains and avoid adding the same handler to onFinished
		// on repeated opens.
		onCompleteOpen = new EventDelegate( this, "RefleshDrawCalls" );
	}
	
	public void Open( Action onComplete )
	{
		callbackComplete = onComplete;
		
		openTween.enabled = true;
		openTween.ResetToBeginning();
		openTween.PlayForward();
		if ( false == openTween.onFinished.Contains( onCompleteOpen ) )
		{
			openTween.onFinished.Add( onCompleteOpen );
		}
	}

	/// <summary>
	/// Collects each distinct panel that draws a child widget, skipping widgets that have no draw
	/// call yet. It then forces each of those panels to update, mark itself dirty and refresh.
	/// </summary>
	void RefleshDrawCalls()
	{
		List<UIPanel> panelList = new List<UIPanel>();
		foreach( UIWidget w in GetComponentsInChildren<UIWidget>() )
		{
			if ( null == w.drawCall ) continue;

			if ( !panelList.Contains( w.drawCall.panel ) )
			{
				panelList.Add( w.drawCall.panel );
			}
		}
		
		foreach( UIPanel p in panelList )
		{
			p.Update();
			p.SetDirty();
			p.Refresh();
		}
	}
	
	public void OnOpenComplete()
	{
	}
	
	/// <summary>
	/// Does not destroy this object; it only notifies the owner through the stored callback.
	/// </summary>
	public void Close()
	{
		if ( callbackComplete != null )
		{
			callbackComplete();
		}
	}
	
	private void OnButton( GameObject buttonObject )
	{
		switch ( buttonObject.name )
		{
			// 本移行へ
		case "ButtonYes":
			GameObject accountRegisterObj = Instantiate( Resources.Load( "UI/Prefabs/UI_AccountRegister" ) ) as GameObject;
			accountRegisterObj.transform.parent = this.transform;
			accountRegisterObj.transform.localScale = Vector3.one;
			accountRegisterObj.transform.position = Vector3.zero;
			
			UI_AccountRegister accountRegisterUI = accountRegisterObj.GetComponent<UI_AccountRegister>();
			// The registration panel's close callback destroys the registration object and then
			// closes this panel too.
			accountRegisterUI.Open( () => {
				Destroy( accountRegisterObj );
				this.Close();
			});
			break;
			
			// 閉じる
		case "ButtonNo":
			this.Close();
			break;
		}
	}
}
