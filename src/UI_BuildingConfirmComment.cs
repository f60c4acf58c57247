/*
 * Chooses the single message shown at the bottom of the building confirm dialog and returns a flag
 * with it. Setup places the label 6 units below the posY cursor and moves the cursor past it. It
 * then runs checks in a fixed order: player level and building count (new builds only), then level
 * cap, gold, crystal, required items, and finally the confirm text. The first check that fails
 * writes its warning and returns early, so only one message is ever shown.
 */
using UnityEngine;

public class UI_BuildingConfirmComment : MonoBehaviour
{
	[SerializeField] private UILabel commentLabel = null;
	
	public bool Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info, bool bUpgrade )
	{
		TownMasterModel.Buildable build_info		 = TownManager.I.GetActiveBuildableInfo( data.bId );
		TownMasterModel.Buildable build_next_info	 = TownManager.I.GetNextBuildableInfo( data.bId );
		
		var pos		 = this.transform.localPosition;
		pos.y		 = posY - 6.0f;
		this.transform.localPosition = pos;
		// The cursor drops by the label height plus 10 (from GetHeight) plus the 6-unit offset, so
		// a 30-unit label moves posY down 46.
		posY		 = posY - (this.GetHeight(  data, info )+6 );


		if ( bUpgrade == false )
		{
			// Both of these checks run only for new construction; an upgrade skips straight to the
			// level cap test.
			if( build_info.level > GlobalDataManager.I.m_Player.status.level )
			{
				commentLabel.text		 = string.Format( MessageManager.I.GetMessage( Message.Common_msg.TOWN_WARNING_UNDER_BRIGADELEVEL_MSG ), build_info.level );
				return	 false;
			}
			else if (build_info.bNum <= TownManager.I.GetBuildingCount(data.bId) )
			{
				commentLabel.text		 = MessageManager.I.GetMessage( Message.Common_msg.TOWN_WARNING_MAX_CONSTRUCTION );
				return	 false;
			}
		}

		//	レベルMAX
		if ( build_info.bLevel < info.bLevel )
		{
			// The target level is above what the active buildable allows. If the next buildable
			// needs the same player level, there is no higher tier and the max-level warning is
			// shown. Otherwise the warning names the next tier's required player level.
			if (build_info.level == build_next_info.level)
			{
				commentLabel.text = MessageManager.I.GetMessage(Message.Common_msg.TOWN_WARNING_MAX_LEVEL);
			}
			else
			{
				commentLabel.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.TOWN_WARNING_UNDER_BRIGADELEVEL_MSG), build_next_info.level);
			}
			return false;
		}

		//	ゴールド
		if ( info.money > GlobalDataManager.I.m_Player.status.gold )
		{
			commentLabel.text		 = MessageManager.I.GetMessage( Message.Common_msg.TOWN_GOLD_SHORTAGE );
			return	 false;
		}
		
		//	クリスタル
		else if ( info.crystal > GlobalDataManager.I.m_Player.status.crystal )
		{
			commentLabel.text		 = MessageManager.I.GetMessage( Message.Common_msg.TOWN_CRYSTAL_SHORTAGE );
			return	 true;
		}
		
		//	素材
		foreach( var item in info.itemInfo )
		{
			var iteminfo	 = item;
			// Stock is matched by item id; a missing entry is treated like owning none.
			var player_item	 = GlobalDataManager.I.m_Player.stockItems.Find( o=>o.iId == iteminfo.iId );
			if( player_item == null ||
				iteminfo.num > player_item.num
			)
			{
				commentLabel.text		 = string.Format( MessageManager.I.GetMessage( Message.Common_msg.TOWN_ITEM_SHORTAGE ) );
				return	 false;
			}
		}
	
		//	True
		if ( bUpgrade == true )
		{
			// This text is reached only after every earlier check has passed.
			commentLabel.text		 = MessageManager.I.GetMessage( Message.Common_msg.TOWN_LVUP_CONFIRM );
		}
		else
		{
			commentLabel.text		 = MessageManager.I.GetMessage( Message.Common_msg.TOWN_CONSTRUCT_CONFIRM );
		}
		return	 true;
	}

	public int GetHeight(  BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		return (int)this.commentLabel.localSize.y + 10;
	}
}
