/*
 * Shows the materials a construction or upgrade needs, one slot per item, with the player's owned
 * count beside each. Setup hides the whole section when the required counts add up to zero.
 * Otherwise it places the section at posY, hides every slot, fills slots in order through
 * LoadItemTexture, then centers the active slots horizontally. An owned count below the
 * requirement blinks between brown and red, and its icon is grayed. GetHeight gives a fixed 205
 * only when the section is shown, so an empty list leaves the cursor untouched.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UI_BuildingConfirmItem : MonoBehaviour
{
	[System.Serializable] public class ItemObject
	{
		public GameObject		 BaseObject;
		public UITexture		 ItemTexture;
		public UILabel			 ItemValueLabel;
		public UILabel			 ProsessiondLabel;
		public UILabel			 ProsessiondValueLabel;
	}

	[SerializeField] private GameObject itemBase			 = null;
	/// <summary>
	/// This inspector-assigned slot pool sets the most required items that can be shown; any extras
	/// are skipped.
	/// </summary>
	[SerializeField] private List<ItemObject> itemObject	 = null;
	[SerializeField] private UISprite titleSprite			 = null;
	
	//	有効?
	public bool IsValid( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		var check_num	 = 0;
		foreach( var item in info.itemInfo )
		{
			check_num	 += item.num;
		}
		// All required counts are summed, so a list whose entries are all zero counts as empty.
		return 0 < check_num;
	}
	
	//	設定
	public void Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		if( this.IsValid( data, info ) == false )
		{
			this.gameObject.SetActive( false );
			return;
		}
		this.gameObject.SetActive( true );
		
		//	位置
		var pos							 = this.transform.localPosition;
		pos.y							 = posY;
		this.transform.localPosition	 = pos;
		
		//	高さ
		posY	 = posY - this.GetHeight(  data, info );
		
		//	リセット
		foreach( var io in this.itemObject )
		{
			io.BaseObject.gameObject.SetActive( false );
		}

		//	足りているかの判定
		var count		 = 0;
		foreach( var item in info.itemInfo )
		{
			var iteminfo = item;

			//	アイテム数限界
			if( count >= this.itemObject.Count )
			{
				break;
			}
			
			//	あるかどうか
			var player_item = GlobalDataManager.I.m_Player.stockItems.Find( o=>o.iId == iteminfo.iId );
			// A slot counts as satisfied only when an owned stack exists and holds at least the
			// required number.
			this.LoadItemTexture( this.itemObject[ count ], iteminfo , ( player_item == null ) ? false : ( player_item.num >= iteminfo.num ) );
			count++;
		}
		
		//	位置
		var offset	 = 0.0f;
		// Active slots are laid out left to right: slot 0 at x 0, slot 1 at 120 and slot 2 at 245,
		// because 5 is added after every slot past the first. With three slots the final offset is
		// 370.
		for( var i = 0; i < this.itemObject.Count; i++ )
		{
			if( NGUITools.GetActive( this.itemObject[ i ].BaseObject.gameObject ) == false )
			{
				continue;
			}
			this.itemObject[ i ].BaseObject.transform.localPosition	 = new Vector3( offset, 0 );
			offset	 += 120.0f;
			if( i != 0 )
			{
				offset	 += 5.0f;
			}
		}
		pos							 = this.titleSprite.transform.localPosition;
		// This centers the title over the row; with offset 370 the title's x is 185 minus half its
		// width.
		pos.x						 = (offset * 0.5f) - (this.titleSprite.width * 0.5f);
		this.titleSprite.transform.localPosition	 = pos;
		
		pos							 = this.itemBase.gameObject.transform.localPosition;
		// Shifting the base left by half the total width (for example -185) centers the row on the
		// parent.
		pos.x						 = -(offset * 0.5f);
		this.itemBase.gameObject.transform.localPosition	 = pos;
	}
	
	//	アイテムテクスチャを読み込み
	private void LoadItemTexture( ItemObject item, BuildingModel.ItemInfo itemInfo ,bool isValid = false)
	{
		item.ItemTexture.mainTexture	 = null;
		
		if( itemInfo == null )
		{
			item.BaseObject.gameObject.SetActive( false );
			return;
		}

		var player_item = GlobalDataManager.I.m_Player.stockItems.Find(o => o.iId == itemInfo.iId);
		
		item.BaseObject.gameObject.SetActive( true );
		
		item.ItemValueLabel.text		 = "x" + itemInfo.num.ToString();
		
		//	所持数
		item.ProsessiondLabel.text		 = MessageManager.I.GetMessage( Message.Common_msg.CMN_POCESSION );
		item.ProsessiondValueLabel.text	 = (player_item == null) ? 0.ToString() : player_item.num.ToString();

		//	点滅の設定
		var numTween	 = item.ProsessiondValueLabel.gameObject.GetComponent<TweenColor>();
		var messTween	 = item.ProsessiondLabel.gameObject.GetComponent<TweenColor>();

		var originalColor = new Color(0.2901961f, 0.21568628f, 0.00f);

		if (isValid)
		{
			if (numTween != null) { Destroy(numTween); }
			item.ProsessiondValueLabel.color = originalColor;

			if (messTween != null) { Destroy(messTween); }
			item.ProsessiondLabel.color = originalColor;

			item.ItemTexture.color = UnityEngine.Color.white;
		}
		else
		{
			if (numTween == null)
			{
				numTween = item.ProsessiondValueLabel.gameObject.AddComponent<TweenColor>();
			}
			numTween.from		= originalColor;
			numTween.to			= UnityEngine.Color.red;
			numTween.style		= UITweener.Style.PingPong;
			numTween.duration	= 1.0f;


			if (messTween == null)
			{
				messTween = item.ProsessiondLabel.gameObject.AddComponent<TweenColor>();
			}
			messTween.from		= originalColor;
			messTween.to		= UnityEngine.Color.red;
			messTween.style		= UITweener.Style.PingPong;
			messTween.duration	= 1.0f;

			item.ItemTexture.color = UnityEngine.Color.gray;
		}

		// The icon stays hidden until its image loads, and a null asset keeps it hidden.
		item.ItemTexture.gameObject.SetActive( false );
		StartCoroutine(ResourceManager.I.LoadAsync(ItemModel.GetImagePath(itemInfo.iId), this, (asset) =>
		{
			if (asset == null) { return; }

			if (item != null)
			{
				item.ItemTexture.mainTexture = asset.asset as Texture2D;
				item.ItemTexture.gameObject.SetActive(true);
			}
		}));
	}
	
	//	高さ取得
	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		if( this.IsValid( data, info ) == false )
		{
			return 0;
		}
		return 205;
	}
}
