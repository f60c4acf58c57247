/*
 * The world map (OutGameManager.Scene.World, prefab UI/Prefabs/UI_World), reached from the area
 * map's world button and at the end of an area: the areas of the world last played, as the area
 * list sends them, each a button "Button Area <areaId>" under its name. An area that is open or
 * cleared becomes the last played one and its area map opens (UI_Area takes the area of
 * lastAreaId); a locked one stays shut. Back returns to the area map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_World : UIController
{
	private const string AreaButtonName = "Button Area ";

	[SerializeField] GameObject m_AreaList;

	private List<AreaModel.Param> m_Areas = new List<AreaModel.Param>();

	public override void Open( System.Action<bool> onComplete )
	{
		UI_Area.RequestWorldList( () =>
		{
			RequestAreaList( () =>
			{
				CreateAreaButtons();
				if( null != onComplete ) onComplete( true );
			});
		});
	}

	void RequestAreaList( System.Action onComplete )
	{
		AreaListSendParam sendParam = new AreaListSendParam();
		sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
		Singleton<NetworkManager>.I.Request<AreaListSendParam, WorldModel>(
			WorldModel.URL,
			sendParam,
			ret => {
				switch(ret.Error) {
				case App.Network.Error.None:
					m_Areas = ret.result.areas;
					Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = m_Areas;
					onComplete();
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, sel => {
						if( sel == Dialog.Result.Yes ) RequestAreaList( onComplete );
						else SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					});
					break;
				}
			},
			string.Empty
		);
	}

	void CreateAreaButtons()
	{
		foreach( var p in m_Areas.Select( ( v, i ) => new { v, i } ) )
		{
			GameObject go = new GameObject( AreaButtonName + p.v.areaId );
			go.transform.parent        = m_AreaList.transform;
			go.transform.localScale    = Vector3.one;
			go.transform.localPosition = Vector3.down * 120.0f * p.i;

			go.AddComponent<UILabel>().text = p.v.name;
			go.AddComponent<UIButton>().isEnabled = p.v.AreaStatus != AreaModel.Param.Status.Lock;
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target       = gameObject;
			message.functionName = "OnButton";
		}
	}

	void OnButton( GameObject buttonObj )
	{
		if( buttonObj.name == "Button (btn_back) World" )
		{
			Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Area );
			return;
		}

		int areaId;
		if( !buttonObj.name.StartsWith( AreaButtonName ) || !int.TryParse( buttonObj.name.Substring( AreaButtonName.Length ), out areaId ) ) return;

		AreaModel.Param area = m_Areas.Find( a => a.areaId == areaId );
		if( area == null || area.AreaStatus == AreaModel.Param.Status.Lock ) return;

		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = area.areaId;
		Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Area );
	}
}
