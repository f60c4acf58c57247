/*
 * Shows the cost of the action and the amount the player holds, for exactly one currency: crystal
 * when the crystal cost is positive, otherwise gold. The section sits at posY and always moves the
 * cursor down a fixed 55. When the holding covers the cost, the cost is drawn brown and any color
 * tween is disabled. When the holding is short, an existing tween on the cost label is enabled
 * instead.
 */
using UnityEngine;

public class UI_BuildingConfirmResource : MonoBehaviour
{
	[SerializeField] private UISprite bgSprite				 = null;
	[SerializeField] private GameObject goldObject			 = null;
	[SerializeField] private UILabel goldValueLabel			 = null;
	[SerializeField] private UILabel goldPossessionValue	 = null;	
	[SerializeField] private UILabel goldPossessionValueLabel= null;	
	[SerializeField] private GameObject crystalObject		 = null;
	[SerializeField] private UILabel crystalValueLabel		 = null;
	[SerializeField] private UILabel crystalPossessionLabel	 = null;
	[SerializeField] private UILabel crystalPossessionValueLabel	 = null;

	//	設定
	public void Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		var pos							 = this.transform.localPosition;
		pos.y							 = posY;
		this.transform.localPosition	 = pos;

		//	高さ
		posY	 = posY - this.GetHeight(  data, info );
		
		// Both panels are hidden first, so exactly one of them ends up visible.
		this.goldObject.SetActive(false);
		this.crystalObject.SetActive(false);
		if( 0 < info.crystal )
		{
			this.crystalObject.SetActive(true);
			// The "#,0" format groups thousands, so 12345 becomes 12,345.
			this.crystalValueLabel.text				 = info.crystal.ToString("#,0");
			this.crystalPossessionLabel.text		 = MessageManager.I.GetMessage( Message.Common_msg.CMN_POCESSION );
			this.crystalPossessionValueLabel.text	 = GlobalDataManager.I.m_Player.status.crystal.ToString("#,0");

			TweenColor tween = this.crystalValueLabel.GetComponent<TweenColor>();
			if (GlobalDataManager.I.m_Player.status.crystal >= info.crystal)
			{
				this.crystalValueLabel.color = new Color(0.29f, 0.21f, 0.00f);
				if (null != tween)
				{
					tween.enabled = false;
				}
			}
			else if (null != tween)
			{
				// Only an existing TweenColor is switched on here; none is added, so a label
				// without one keeps its current color.
				tween.enabled = true;
			}
		}
		else
		{
			// Gold is shown even when the money cost is zero, as long as no crystal is needed.
			this.goldObject.SetActive(true);
			this.goldValueLabel.text				 = info.money.ToString("#,0");
			this.goldPossessionValue.text			 = MessageManager.I.GetMessage( Message.Common_msg.CMN_POCESSION );
			this.goldPossessionValueLabel.text		 = GlobalDataManager.I.m_Player.status.gold.ToString("#,0");

			TweenColor tween = this.goldValueLabel.GetComponent<TweenColor>();
			if (GlobalDataManager.I.m_Player.status.gold >= info.money)
			{
				this.goldValueLabel.color = new Color(0.29f, 0.21f, 0.00f);
				if (null != tween)
				{
					tween.enabled = false;
				}
			}
			else if (null != tween)
			{
				tween.enabled = true;
			}
		}
	}
	
	//	高さ
	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		return 55;
	}
}
