/*
 * Shows a plus or minus value popup that follows a 3D object: Show sets the text and owner, then
 * starts a sequence that floats the label up two units, fades it out after one second and hides it
 * at 1.2 s. LateUpdate reprojects the owner's position plus both offsets into the 2D UI camera
 * each frame and scales down with camera distance. Calling Show again restarts the sequence.
 */
using UnityEngine;
using System;
using System.Collections;

public class UI_TownAddValue : MonoBehaviour {
	[SerializeField]
	private UILabel labelAddValue;

	private GameObject ownerObject = null;
	private float moveOffsetY = 0f;
	private float staticOffsetY = 0f;


	public void Show( GameObject owner, int value, Color valueColor, float offsetY = 4f ){
		StopAllCoroutines();

		ownerObject = owner;
		// Zero shows as +0; -5 gives -5.
		labelAddValue.text = (0 > value ? "-" : "+") + Mathf.Abs( value ).ToString();
		labelAddValue.color = valueColor;

		staticOffsetY = offsetY;
		moveOffsetY = 0f;
		gameObject.SetActive(true);
		StartCoroutine( ShowImp() );
	}

	private IEnumerator ShowImp(){
		iTween.Stop( labelAddValue.gameObject );
		// moveOffsetY rises from 0 to 2 over 1.2 s; Hide runs at the same moment, after the 0.2 s
		// fade from 1 to 0.
		iTween.ValueTo( labelAddValue.gameObject, iTween.Hash( "from", 0, "to", 2, "time", 1.2f, "onupdate", ( Action<float> )( v => {
			moveOffsetY = v;
		} ) ) );

		yield return new WaitForSeconds( 1 );

		iTween.ValueTo( labelAddValue.gameObject, iTween.Hash( "from", 1, "to", 0, "time", 0.2f, "onupdate", ( Action<float> )( v => {
			Color c = labelAddValue.color;
			c.a = v;
			labelAddValue.color = c;
		} ) ) );

		yield return new WaitForSeconds( 0.2f );

		Hide();
	}

	public void Hide(){
		StopAllCoroutines();
		gameObject.SetActive(false);

		// Clearing the owner makes LateUpdate stop positioning.
		ownerObject = null;
	}

	void LateUpdate(){
		if( null == ownerObject ){
			return;
		}

		var cameraCtrl = CameraManager.I.root3D.GetComponent<TownCamera>();
		var polar = cameraCtrl.GetCurrentModePolar();
		float scale = 1.0f;
		if( TownCamera.kMaxDistance / 2 < polar.d ){
			scale = TownCamera.kMaxDistance / 2 / polar.d;
			transform.localScale = new Vector3( scale, scale );
		} else {
			transform.localScale = Vector3.one;
		}

		Vector3 pos = ownerObject.transform.position;
		pos.y += staticOffsetY + moveOffsetY;

		// Screen に座標変換
		Vector3 screen = CameraManager.I.root3D.camera.WorldToViewportPoint( pos );
		// 2D カメラの座標に座標変換
		screen = CameraManager.I.root2D.camera.ViewportToWorldPoint( screen );
		// 2D カメラは z = 0 で固定
		screen.z = 0;
		
		transform.position = screen;
	}
}
