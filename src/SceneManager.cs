/*
 * Switches scenes by destroying every object tagged SceneObject except the one named Common, then
 * loading the target scene additively by its enum name after three frame ends. The static helpers
 * go through the singleton, or load the Common scene when no singleton exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App;

/// <summary>
/// シーンマネージャー
/// </summary>
public class SceneManager : Singleton<SceneManager> {
	// シーン
	public enum Scene {
		/// <summary>
		/// ToString of these values is used as the scene name, so each loaded value must match a
		/// scene name.
		/// </summary>
		Common = 0,     // 共通シーン
		OutGame,        // アウトゲーム
		InGame,         // インゲーム

		Town,
		StageEditor,
		ActionEditor,
		EmptyScene,
		Max			
	}

	public static Scene CurrentScene { get; private set; }	// 現在のシーン
	public static Scene OldScene     { get; private set; }	// 過去のシーン

	public static void ChangeOutGame( OutGameManager.Scene scene ) {

		if (OutGameManager.IsValid()) {
			OutGameManager.I.ChangeScene (scene, true);
		} else {
			OutGameManager.m_DefaultScene = scene;
			ChangeScene (Scene.OutGame);
		}
	}

	public static void ChangeScene(Scene scene){
		if( Singleton<SceneManager>.IsValid() ){
			Singleton<SceneManager>.I.ChangeSceneEx(scene);
		} else {
			Application.LoadLevel( Scene.Common.ToString() );
		}
	}

	void Start() {
		ChangeSceneEx( BootSceneChecker.m_StartScene );
	}

	public void ChangeSceneEx( Scene scene ) {
		StartCoroutine( ChangeSceneEx_Impl( scene ) );
	}

	public IEnumerator ChangeSceneEx_Impl( Scene scene ) {
		var sceneObjectList = new List<GameObject>( GameObject.FindGameObjectsWithTag( "SceneObject" ) );
		foreach( var sceneObject in sceneObjectList ) {
			if( sceneObject.name != Scene.Common.ToString() ) {
				Destroy( sceneObject );
			}
		}

		OldScene     = CurrentScene;
		CurrentScene = scene;

		// Destroy takes effect only after the current frame, so these waits let the removed
		// objects disappear before the next scene starts loading.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Debug.Log( "[Scene] add scene: " + scene );
		Application.LoadLevelAdditiveAsync( scene.ToString() );
	}
}
