/*
 * Sets the dialog heading to the building name and level, places it at posY, and moves the cursor
 * down by the background height plus 42.
 */
using UnityEngine;

public class UI_BuildingConfirmTitle : MonoBehaviour
{
	[SerializeField] private UISprite	 bgSprite			 = null;	//	背景
	[SerializeField] private UILabel	 titleLabel			 = null;	//	タイトル
	[SerializeField] private UIButton	 closeButton		 = null;	//	閉じるボタン
	
	public void Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info, bool isLevelUp )
	{
		this.gameObject.SetActive( true );
		if( isLevelUp )
		{
			// For a level up the heading shows the step: bLevel 3 gives the name, then the level
			// text with 2 → 3 inside parentheses.
			this.titleLabel.text			 = data.name + "(" + MessageManager.I.GetMessage( Message.Common_msg.CMN_LV ) + (info.bLevel - 1).ToString() + " → " + info.bLevel.ToString() + ")";
		}
		else
		{
			this.titleLabel.text			 = data.name + "(" + MessageManager.I.GetMessage( Message.Common_msg.CMN_LV ) + info.bLevel.ToString() + ")";	
		}
		
		var pos							 = this.transform.localPosition;
		pos.y							 = posY;
		this.transform.localPosition	 = pos;
		posY	 = posY - this.GetHeight(  data, info );
	}
	
	/// <summary>
	/// Returns whatever text Setup last wrote.
	/// </summary>
	public string GetTitle()
	{
		return this.titleLabel.text;
	}
	
	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		return this.bgSprite.height + 42;
	}
}
