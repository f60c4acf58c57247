/*
 * Opens the shop category menu: marks the house and training categories new when one of their
 * buildings has no built record in save data, disables the decoration button, slides the category
 * buttons in, and shows a pointing finger on the house button during the town-build tutorial. Each
 * button handler forwards its category to the callback passed to Open. The finger and speech
 * bubble are created from Resources and kept in fields so Close and the create methods can destroy
 * any earlier copy.
 */
using System;
using UnityEngine;

public class UI_ShopCategory : MonoBehaviour {

	[SerializeField]
	private GameObject frameObject;
	[SerializeField]
	private GameObject houseObject;
	[SerializeField]
	private GameObject houseNewObject;
	[SerializeField]
	private GameObject trainingObject;
	[SerializeField]
	private GameObject trainingNewObject;
	[SerializeField]
	private GameObject decoObject;
	[SerializeField]
	private GameObject decoNewObject;
	[SerializeField]
	private GameObject storageObject;
	
	/// <summary>
	/// Set by Open; a button pressed before any Open does nothing.
	/// </summary>
	private Action<ShopMenu.Category> onCallbackDelegater;

	private UI_SimpleTalk m_SimpleTalk;
	private UI_Finger m_Finger;
	
	
	public void Open( Action<ShopMenu.Category> onCallback ){
		onCallbackDelegater = onCallback;

		gameObject.SetActive( true );

		bool isNew = false;
		// Category 2 buildings decide the house badge; the loop stops at the first one whose save
		// name fails IsTownBuilding, and buildings with an empty save name are skipped, so a
		// category with none named shows no badge.
		var houseBuildingIdList = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.FindAll( ( BuildingModel.Param o ) => o.category == 2 );
		foreach (BuildingModel.Param houseBuilding in houseBuildingIdList) {
			string saveName = UI_BuildingConfirm.GetBuildingItemSaveName( houseBuilding.bId );

			if( string.IsNullOrEmpty( saveName )){ continue; }
			
			if( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding( saveName )) {
				isNew = true;
				break;
			}
		}
		houseNewObject.SetActive( isNew );

		isNew = false;
		// The same check with category 3 decides the training badge.
		var trainigBuildingIds = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.FindAll( ( BuildingModel.Param o ) => o.category == 3 );
		foreach (BuildingModel.Param trainingBuilding in trainigBuildingIds) {
			string saveName = UI_BuildingConfirm.GetBuildingItemSaveName( trainingBuilding.bId );

			if( string.IsNullOrEmpty( saveName )){ continue; }
			
			if( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding( saveName )) {
				isNew = true;
				break;
			}
		}
		trainingNewObject.SetActive( isNew );

		isNew = false;
		UIButton deco = decoObject.GetComponent<UIButton>();
		// Turning off both the UIButton and its collider makes the decoration button ignore
		// touches; its badge is always hidden.
		deco.enabled = deco.collider.enabled = false;
		decoNewObject.SetActive( isNew );

		// Any still-running open tweens are stopped first so a repeated Open never runs two tweens
		// on one object.
		iTween.StopByName( frameObject.gameObject, "open" );
		iTween.StopByName( houseObject, "open" );
		iTween.StopByName( trainingObject, "open" );
		iTween.StopByName( decoObject, "open" );
		iTween.StopByName( storageObject, "open" );
		// The frame collapses to zero height and each button moves 960 units right of its current
		// local x; the tweens below bring the frame back to full height and the buttons to x 0.
		frameObject.transform.localScale = new Vector3( 1.0f, 0.0f );
		houseObject.transform.localPosition += Vector3.right * 960f;
		trainingObject.transform.localPosition += Vector3.right * 960f;
		decoObject.transform.localPosition += Vector3.right * 960f;
		storageObject.transform.localPosition += Vector3.right * 960f;
		// The frame opens in 0.2 s, then the buttons arrive one after another with delays of 0.2,
		// 0.3, 0.4 and 0.5 s, so the last lands at 0.7 s.
		iTween.ScaleTo( frameObject.gameObject, iTween.Hash( "name", "open", "y", 1.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear ) );
		iTween.MoveTo( houseObject, iTween.Hash( "name", "open", "x", 0.0f, "islocal", true, "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.linear ) );
		iTween.MoveTo( trainingObject, iTween.Hash( "name", "open", "x", 0.0f, "islocal", true, "time", 0.2f, "delay", 0.3f, "easetype", iTween.EaseType.linear ) );
		iTween.MoveTo( decoObject, iTween.Hash( "name", "open", "x", 0.0f, "islocal", true, "time", 0.2f, "delay", 0.4f, "easetype", iTween.EaseType.linear ) );
		iTween.MoveTo( storageObject, iTween.Hash( "name", "open", "x", 0.0f, "islocal", true, "time", 0.2f, "delay", 0.5f, "easetype", iTween.EaseType.linear ) );

		// The finger is parented to houseObject, so it slides in together with the house button.
		TutorialProc();
	}

	public void Close(){
		gameObject.SetActive( false );

		// Removes the tutorial finger and bubble along with the menu.
		DestroyFinger();
		DestroySimpleTalk();
	}
	
	private void OnButtonHouse(){ 
		if (onCallbackDelegater != null) {
			onCallbackDelegater(ShopMenu.Category.House);
		}
	}

	private void OnButtonDeco(){
		if (onCallbackDelegater != null) {
			onCallbackDelegater (ShopMenu.Category.Decoration);
		}
	}

	private void OnButtonResource(){
		if (onCallbackDelegater != null) {
			onCallbackDelegater (ShopMenu.Category.Resource);
		}
	}

	private void OnButtonStorage(){
		if (onCallbackDelegater != null) {
			onCallbackDelegater (ShopMenu.Category.Storage);
		}
	}
	
	private void OnButtonTraining(){
		if (onCallbackDelegater != null) {
			onCallbackDelegater (ShopMenu.Category.Training);
		}
	}

	#region 吹き出し
	/// <summary>
	/// Replaces any existing bubble; the new one keeps its prefab local position, unlike the
	/// finger, which is placed at its parent's origin.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		DestroySimpleTalk();

		GameObject prefabEntity = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		prefabEntity.transform.parent = parent.transform;
		prefabEntity.transform.localScale = Vector3.one;
		m_SimpleTalk = prefabEntity.GetComponent<UI_SimpleTalk>();

		return m_SimpleTalk;
	}

	private void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{	// gameObjectを削除すると紐づいたオブジェクト(anddコンポーネントで登録したオブジェクト)も削除される
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}
	#endregion

	#region 指アイコン
	private UI_Finger CreateFinger( GameObject parent )
	{
		DestroyFinger();

		GameObject prefabEntity = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		prefabEntity.transform.parent = parent.transform;
		prefabEntity.transform.localScale = Vector3.one;
		prefabEntity.transform.localPosition = Vector3.zero;
		m_Finger = prefabEntity.GetComponent<UI_Finger>();

		return m_Finger;
	}

	private void DestroyFinger()
	{
		if (m_Finger != null)
		{	// gameObjectを削除すると紐づいたオブジェクト(anddコンポーネントで登録したオブジェクト)も削除される
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}
	#endregion



	/// <summary>
	/// Runs on every Open so the finger follows the current tutorial state: created on houseObject
	/// while the town-build tutorial is active, removed otherwise.
	/// </summary>
	private void TutorialProc()
	{
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial()){
			CreateFinger(houseObject);
		}
		else {
			DestroyFinger();
		}
	}
}
