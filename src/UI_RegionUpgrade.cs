/*
 * Plays a two-stage region upgrade animation: Open shows the before animator and calls back after
 * a fixed 3.5 seconds, and Close plays the after animator, pops in the dialog with iTween, then
 * hides everything and calls back. Close relies on Open having run, since only Open activates this
 * object and hides the dialog first.
 */
using UnityEngine;
using System;
using System.Collections;

public class UI_RegionUpgrade : MonoBehaviour {
	[SerializeField]
	private Animator regionupBeforAnimator;
	[SerializeField]
	private Animator regionupAfterAnimation;
	[SerializeField]
	private GameObject dialogObject;


	public void Open( Action onComplete ){
		dialogObject.SetActive( false );
		gameObject.SetActive( true );
		StartCoroutine( OpenImp( onComplete ) );
	}

	private IEnumerator OpenImp( Action onComplete ){
		regionupBeforAnimator.gameObject.SetActive( true );
		regionupAfterAnimation.gameObject.SetActive( false );

		regionupBeforAnimator.Play( "scale_before" );

		// The wait is a fixed time, not tied to the clip's length.
		yield return new WaitForSeconds( 3.5f );

		if( null != onComplete ){
			onComplete();
		}
	}

	public void Close( Action onComplete ){
		StartCoroutine( CloseImp( onComplete ) );
	}

	private IEnumerator CloseImp( Action onComplete ){
		regionupBeforAnimator.gameObject.SetActive( false );
		regionupAfterAnimation.gameObject.SetActive( true );

		regionupAfterAnimation.Play( "scale_after" );
		yield return new WaitForSeconds( 2.0f );

		dialogObject.transform.localScale = Vector3.zero;
		dialogObject.SetActive( true );
		// Scales from zero to full over 0.5 s, then refreshes every child panel at its final
		// scale.
		iTween.ScaleTo( dialogObject, iTween.Hash("scale",Vector3.one,"islocal",true,"time",0.5f,"easetype",iTween.EaseType.easeOutExpo,"oncomplete",(Action)(()=>{
			foreach( UIPanel p in dialogObject.GetComponentsInChildren<UIPanel>() ){
				p.Refresh();
			}
		})));
		yield return new WaitForSeconds( 2.0f );

		dialogObject.transform.localScale = Vector3.one;
		dialogObject.SetActive( false );
		gameObject.SetActive( false );

		if( null != onComplete ){
			onComplete();
		}
	}
}
