/*
 * Plays an area-clear sequence. Open loads the reward unit, spawns the logo prefab under the
 * out-game manager and seats the character in it. It then plays the logo's IN clip and scales in a
 * message naming the character. isOpen blocks button input until that scale-up ends; Close plays
 * OUT and then calls the stored callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_AreaClear : MonoBehaviour {

	[SerializeField]
	GameObject messageObject = null;

	[SerializeField]
	UILabel messageLabel = null;

	GameObject logoObject;
	Animation logoAnimation;

	System.Action completeCallback = null;
	bool isOpen = false;

	void OnDestroy()
	{
		// The logo is parented outside this object, so it would not be removed with it.
		if ( null != logoObject ) {
			Destroy( logoObject );
			logoObject = null;
		}

		completeCallback = null;
	}

	public void Open( UnitModel.Param unit, System.Action onComplete = null )
	{
		isOpen = false;
		StartCoroutine( OpenImp( unit, onComplete ) );
	}

	IEnumerator OpenImp( UnitModel.Param unit, System.Action onComplete )
	{
		// Blocks input while the unit loads and the logo is built; it is released once the
		// character is placed.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		messageObject.SetActive( false );
		completeCallback = onComplete;

		// character load
		yield return StartCoroutine( Singleton<CharacterManager>.I.LoadUnit( unit ) );

		logoObject = Instantiate( Resources.Load( "Logo/Prefabs/logo_missioncomplete_island" ) ) as GameObject;
		logoObject.transform.parent = Singleton<OutGameManager>.I.transform;
		Transform completeLogo = logoObject.transform.FindChild( "logo_missioncomplete_island" );

		// chara
		Transform positionChara = completeLogo.FindChild( "base" ).FindChild( "posision" );
		Character chara = Singleton<CharacterManager>.I.PopOutGameCharacter( unit, Vector3.zero, Quaternion.identity, positionChara.gameObject.layer );
		chara.StateContext.SetState( null, true );
		// The offset and turn are local to the anchor, so the character moves with the logo's
		// animation.
		chara.transform.parent = positionChara;
		chara.transform.localPosition = new Vector3( 0.0f, 0.0f, -0.5f );
		chara.transform.localScale = Vector3.one;
		chara.transform.localRotation = Quaternion.Euler( 0.0f, 180.0f, 0.0f );

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;


		logoAnimation = completeLogo.GetComponent<Animation>();
		logoAnimation.Play( "IN" );

		// Checks each frame, so the message only shows after the IN clip has ended.
		while ( logoAnimation.isPlaying ) {
			yield return new WaitForEndOfFrame();
		}

		messageLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.AREA_CLEAR_GET ), unit.Card.FullName );
		messageObject.SetActive( true );
		messageObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo( messageObject, iTween.Hash( "scale", Vector3.one, "islocal", true, "time", 0.5f, "oncomplete", (System.Action)( () => {
			// The button only works from here, after the 0.5 second scale-up finishes.
			isOpen = true;
		} ) ) );
	}

	public void Close()
	{
		StartCoroutine( CloseImp() );
	}

	IEnumerator CloseImp()
	{
		isOpen = false;
		messageObject.SetActive( false );

		logoAnimation.Play( "OUT" );

		while ( logoAnimation.isPlaying ) {
			yield return new WaitForEndOfFrame();
		}

		// Runs only after the OUT clip has finished, so the caller never sees a half-closed logo.
		if ( null != completeCallback ) {
			completeCallback();
		}

		isOpen = false;
	}

	void OnButton()
	{
		if ( !isOpen ) return;
		Close();
	}
}
