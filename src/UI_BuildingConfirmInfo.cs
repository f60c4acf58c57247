/*
 * Fills the dialog section with the building picture, its description and its build time, then
 * moves the shared posY cursor down by the background height plus 15.
 */
using System;
using UnityEngine;

public class UI_BuildingConfirmInfo : MonoBehaviour
{
	[SerializeField] private UISprite bgSprite			 = null;
	[SerializeField] private UITexture buildingTexture	 = null;
	[SerializeField] private GameObject commentObject	 = null;
	[SerializeField] private UILabel commentLabel		 = null;
	[SerializeField] private UILabel timeLabel			 = null;
	[SerializeField] private UILabel timeValueLabel		 = null;
	
	public void Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		this.gameObject.SetActive(true);
		// The old texture is cleared and hidden first, so a previous building's picture never
		// shows while the new one loads.
		this.buildingTexture.gameObject.SetActive(false);
		this.buildingTexture.mainTexture = null;

		StartCoroutine(ResourceManager.I.LoadAsync(info.GetImagePath(), this, (asset) =>
		{
			// A null asset leaves the picture hidden, and the field is checked again before use
			// because the callback runs later.
			if (asset == null) { return; }

			var texture = asset.asset as Texture2D;
			if (this.buildingTexture != null)
			{
				this.buildingTexture.mainTexture = texture;
				this.buildingTexture.gameObject.SetActive(true);
			}
		}));
		
		//	コメント
		this.commentLabel.text			 = data.description;
		
		//	所要時間
		this.timeLabel.text				 = MessageManager.I.GetMessage( Message.Common_msg.TOWN_NEED_TIME );
		// info.time is read as seconds, so 3600 becomes a one-hour TimeSpan.
		this.timeValueLabel.text		 = TownManager.GetRemainingTimeString(new System.TimeSpan(0, 0, info.time));
		
		//	位置
		var pos							 = this.transform.localPosition;
		pos.y							 = posY;
		this.transform.localPosition	 = pos;
		
		//	高さ
		posY	 = posY - this.GetHeight(  data, info );
	}
	
	//	高さ取得
	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		return (int)this.bgSprite.height + 15;
	}
}
