/*
 * Shows what a building level grants, as before and after values. IsValid and GetHeight test the
 * same fields: deck cost, follow count, weapon count, production (addMoney and addMoneyMax both
 * above zero), then the four weapon stat boosts. Setup hides the section when none of these
 * applies. Otherwise it looks up the previous level's record, resets both panels and fills only
 * the first matching category, so a level granting both costUp and atkUp shows only the cost row.
 * It then positions itself and lowers the posY cursor by 45 for a single row or 85 for the weapon
 * stat panel.
 */
using System;
using UnityEngine;

public class UI_BuildingConfirmParam : MonoBehaviour
{
	/// <summary>
	/// Selects which row SetupMaxStatus turns on; None has no case and leaves every row hidden.
	/// </summary>
	private enum MaxStatusType
	{
		None,
		Deck,
		Follow,
		Weapon,
		Production,
	}
	
	/// <summary>
	/// Inspector-bound widgets for the single-value rows. Each category has a Now object for a lone
	/// value and an Up object for a before/after pair.
	/// </summary>
	[System.Serializable] public class MaxStatus
	{
		public GameObject	 BaseObject;
		//	編成
		public GameObject	 DeckObject;
		public GameObject	 DeckNowObject;
		public GameObject	 DeckkUpObject;
		public UILabel		 DeckPrevValueLabel;
		public UILabel		 DeckNextValueLabel;
		public UILabel		 DeckNowValueLabel;
		//	フォロー
		public GameObject	 FollowObject;
		public GameObject	 FollowNowObject;
		public GameObject	 FollowUpObject;
		public UILabel		 FollowPrevValueLabel;
		public UILabel		 FollowNextValueLabel;
		public UILabel		 FollowNowValueLabel;
		//	武器
		public GameObject	 WeaponObject;
		public GameObject	 WeaponNowObject;
		public GameObject	 WeaponUpObject;
		public UILabel		 WeaponPrevValueLabel;
		public UILabel		 WeaponNextValueLabel;
		public UILabel		 WeaponNowValueLabel;
		//	生産
		public GameObject	 ProductionObject;
		public GameObject	 ProductionNowObject;
		public GameObject	 ProductionUpObject;
		public UILabel		 ProductionPrevValueLabel;
		public UILabel		 ProductionNextValueLabel;
		public UILabel		 ProductionNowValueLabel;
	}
	
	/// <summary>
	/// Inspector-bound widgets for the weapon stat panel, with the same Now and Up pairing for each
	/// stat.
	/// </summary>
	[System.Serializable] public class WeaponStatus
	{
		public GameObject	 BaseObject;
		public GameObject	 AtkNowObject;
		public GameObject	 AtkUpObject;
		public UILabel		 AtkPrevValueLabel;
		public UILabel		 AtkNextValueLabel;
		public UILabel		 AtlNowValueLabel;
		public GameObject	 DefNowObject;
		public GameObject	 DefUpObject;
		public UILabel		 DefPrevValueLabel;
		public UILabel		 DefNextValueLabel;
		public UILabel		 DefNowValueLabel;
		public GameObject	 AgiNowObject;
		public GameObject	 AgiUpObject;
		public UILabel		 AgiPrevValueLabel;
		public UILabel		 AgiNextValueLabel;
		public UILabel		 AgiNowValueLabel;
		public GameObject	 HitNowObject;
		public GameObject	 HitUpObject;
		public UILabel		 HitPrevValueLabel;
		public UILabel		 HitNextValueLabel;
		public UILabel		 HitNowValueLabel;
	}
	
	[SerializeField] private MaxStatus maxStatusObject			 = null;
	[SerializeField] private WeaponStatus weaponStatusObject	 = null;

	//	有効?
	public bool IsValid( BuildingModel.BuildingInfo info )
	{
		// Any one positive field makes the section visible; production needs both money fields to
		// be positive.
		if( 0 < info.costUp )
		{
			return true;
		}
		if( 0 < info.followUp )
		{
			return true;
		}
		if( 0 < info.weaponUp )
		{
			return true;
		}
		if( 0 < info.addMoney && 
			0 < info.addMoneyMax
		)
		{
			return true;
		}
		if( 0 < info.hitUp ||
			0 < info.defUp ||
			0 < info.agiUp ||
			0 < info.atkUp
		)
		{
			return true;
		}
		return false;
	}
	
	//	設定
	public void Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		if( this.IsValid( info ) == false )
		{
			this.gameObject.SetActive( false );
			return;
		}
		this.gameObject.SetActive( true );
		
		//	レベルアップする前のデータ取得
		var prev_level		 = info.bLevel - 1;
		var prev_info		 = data.cityBuildlingLevelMasterArr.Find( o=>o.bLevel == prev_level );
		
		//	リセット
		this.maxStatusObject.BaseObject.SetActive( false );
		this.weaponStatusObject.BaseObject.SetActive( false );
		
		// This is an else-if chain, so only the first matching category is displayed even when a
		// level raises several.
		if( 0 < info.costUp )
		{
			//	コスト数
			SetupMaxStatus( MaxStatusType.Deck, prev_info, info );
		}
		else if( 0 < info.followUp )
		{
			//	フォロー数
			SetupMaxStatus( MaxStatusType.Follow, prev_info, info );
		}
		else if( 0 < info.weaponUp )
		{
			//	武器生産の最大数
			SetupMaxStatus( MaxStatusType.Weapon, prev_info, info );
		}
		else if( 0 < info.addMoney && 0 < info.addMoneyMax )
		{
			//	資源生産量
			SetupMaxStatus( MaxStatusType.Production, prev_info, info );
		}
		else if( 0 < info.hitUp ||
			0 < info.defUp ||
			0 < info.agiUp ||
			0 < info.atkUp 
		)
		{
			//	パラメータ
			SetupWeaponStatus( prev_info, info );
		}
		
		//	位置
		var pos							 = this.transform.localPosition;
		pos.y							 = posY;
		this.transform.localPosition	 = pos;
		
		//	高さ
		posY	 = posY - this.GetHeight(  data, info );
	}
	
	private void SetupMaxStatus( MaxStatusType status, BuildingModel.BuildingInfo prevInfo, BuildingModel.BuildingInfo nextInfo )
	{
		this.maxStatusObject.BaseObject.SetActive( true );
		this.maxStatusObject.DeckObject.SetActive( false );
		this.maxStatusObject.FollowObject.SetActive( false );
		this.maxStatusObject.WeaponObject.SetActive( false );
		this.maxStatusObject.ProductionObject.SetActive( false );
		switch( status )
		{
			//	コスト数
			case MaxStatusType.Deck:
			{
				this.maxStatusObject.DeckObject.SetActive( true );

				// The player's current maximum is the base for both displayed numbers.
				int deckMaxCost = GlobalDataManager.I.m_Player.status.maxCost;

				if( prevInfo == null )
				{
					// With no previous level the bonus is shown against the current total: maxCost
					// 50 and costUp 10 give 50(+0) and 60(+10).
					this.maxStatusObject.DeckNowObject.SetActive( false );
					this.maxStatusObject.DeckkUpObject.SetActive( true );
					this.maxStatusObject.DeckNowValueLabel.text		 = nextInfo.costUp.ToString();
					this.maxStatusObject.DeckPrevValueLabel.text	 = deckMaxCost.ToString() + "(+0)";
					this.maxStatusObject.DeckNextValueLabel.text	 = (deckMaxCost + nextInfo.costUp).ToString() + "(+" + nextInfo.costUp.ToString() + ")";
				}
				else
				{
					this.maxStatusObject.DeckNowObject.SetActive( false );
					this.maxStatusObject.DeckkUpObject.SetActive( true );
					this.maxStatusObject.DeckPrevValueLabel.text	 = deckMaxCost.ToString() + "(+" + prevInfo.costUp.ToString() + ")";
					// The next total adds only the increase over the previous level's bonus:
					// maxCost 50, previous costUp 5 and next costUp 10 give 50(+5) and 55(+10).
					this.maxStatusObject.DeckNextValueLabel.text	 = (deckMaxCost + (nextInfo.costUp - prevInfo.costUp)).ToString() + "(+" + nextInfo.costUp.ToString() + ")";

					// The next value is drawn blue when the bonus grows and dark brown when it
					// does not.
					if (prevInfo.costUp < nextInfo.costUp)
					{
						this.maxStatusObject.DeckNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
					}
					else
					{
						this.maxStatusObject.DeckNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
					}
				}
				break;
			}
			//	フォロー数
			case MaxStatusType.Follow:
			{
				this.maxStatusObject.FollowObject.SetActive( true );

				int followMaxNum = GlobalDataManager.I.m_Player.status.maxFollow;

				if( prevInfo == null )
				{
					this.maxStatusObject.FollowNowObject.SetActive( false );
					this.maxStatusObject.FollowUpObject.SetActive( true );
					this.maxStatusObject.FollowPrevValueLabel.text	 = followMaxNum.ToString() + "(+0)";
					this.maxStatusObject.FollowNextValueLabel.text	 = (followMaxNum + nextInfo.followUp).ToString() + "(+" + nextInfo.followUp.ToString() + ")";
				}
				else
				{
					this.maxStatusObject.FollowNowObject.SetActive( false );
					this.maxStatusObject.FollowUpObject.SetActive( true );
					this.maxStatusObject.FollowPrevValueLabel.text	 = followMaxNum.ToString() + "(+" + prevInfo.followUp.ToString() + ")";
					// This uses the same difference rule with followUp: maxFollow 20, previous 2
					// and next 4 give 20(+2) and 22(+4).
					this.maxStatusObject.FollowNextValueLabel.text	 = (followMaxNum + (nextInfo.followUp - prevInfo.followUp)).ToString() + "(+" + nextInfo.followUp.ToString() + ")";
						
					if (prevInfo.followUp < nextInfo.followUp)
					{
						this.maxStatusObject.FollowNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
					}
					else
					{
						this.maxStatusObject.FollowNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
					}
				}
				
				break;
			}
			//	装備生産の最大数
			case MaxStatusType.Weapon:
			{
				this.maxStatusObject.WeaponObject.SetActive( true );

				int weaponMaxNum = GlobalDataManager.I.m_Player.status.maxWeapon;
					
				if( prevInfo == null )
				{
					this.maxStatusObject.WeaponNowObject.SetActive( false );
					this.maxStatusObject.WeaponUpObject.SetActive( true );
					this.maxStatusObject.WeaponPrevValueLabel.text		 = weaponMaxNum.ToString() + "(+0)";
					this.maxStatusObject.WeaponNextValueLabel.text		 = (weaponMaxNum + nextInfo.weaponUp).ToString() + "(+" + nextInfo.weaponUp.ToString() + ")";
				}	
				else
				{
					this.maxStatusObject.WeaponNowObject.SetActive( false );
					this.maxStatusObject.WeaponUpObject.SetActive( true );
					this.maxStatusObject.WeaponPrevValueLabel.text		 = weaponMaxNum.ToString() + "(+" + prevInfo.weaponUp.ToString() + ")";
					// This uses the same difference rule with maxWeapon and weaponUp.
					this.maxStatusObject.WeaponNextValueLabel.text		 = (weaponMaxNum + (nextInfo.weaponUp - prevInfo.weaponUp)).ToString() + "(+" + nextInfo.weaponUp.ToString() + ")";

					if (prevInfo.weaponUp < nextInfo.weaponUp)
					{
						this.maxStatusObject.WeaponNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
					}
					else
					{
						this.maxStatusObject.WeaponNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
					}
				}
				break;
			}
			//	資源生産量
			case MaxStatusType.Production:
			{
				this.maxStatusObject.ProductionObject.SetActive( true );
				// Production shows raw addMoney values rather than totals, with two decimals (1.5
				// shows as 1.50). The first level shows only the single value.
				if( prevInfo == null )
				{
					this.maxStatusObject.ProductionNowObject.SetActive( true);
					this.maxStatusObject.ProductionUpObject.SetActive( false );
					this.maxStatusObject.ProductionNowValueLabel.text		 = nextInfo.addMoney.ToString("F2");
				}
				else
				{
					this.maxStatusObject.ProductionNowObject.SetActive( false);
					this.maxStatusObject.ProductionUpObject.SetActive( true );
					this.maxStatusObject.ProductionPrevValueLabel.text		 = prevInfo.addMoney.ToString("F2");
					this.maxStatusObject.ProductionNextValueLabel.text		 = nextInfo.addMoney.ToString("F2");

					if (prevInfo.addMoney < nextInfo.addMoney)
					{
						this.maxStatusObject.ProductionNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
					}
					else
					{
						this.maxStatusObject.ProductionNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
					}
				}
				break;
			}
		}
	}
	
	//	武器強化
	private void SetupWeaponStatus( BuildingModel.BuildingInfo prevInfo, BuildingModel.BuildingInfo nextInfo )
	{
		// Each stat uses the Now object alone at the first level and the Up pair otherwise. The
		// previous value is plain text and the next value is colored by SetAddValue.
		this.weaponStatusObject.BaseObject.SetActive( true );
		
		//	攻撃UP
		if( prevInfo == null )
		{
			this.weaponStatusObject.AtkNowObject.SetActive( true );
			this.weaponStatusObject.AtkUpObject.SetActive( false );
			this.weaponStatusObject.AtlNowValueLabel.text		 = "+" + nextInfo.atkUp.ToString() + "%";
		}
		else
		{
			this.weaponStatusObject.AtkNowObject.SetActive( false );
			this.weaponStatusObject.AtkUpObject.SetActive( true );
			this.weaponStatusObject.AtkPrevValueLabel.text		 = "+" + prevInfo.atkUp.ToString() + "%";
			this.SetAddValue(this.weaponStatusObject.AtkNextValueLabel, nextInfo.atkUp, prevInfo.atkUp );
		}
		
		//	回避UP
		if( prevInfo == null )
		{
			this.weaponStatusObject.HitNowObject.SetActive( true);
			this.weaponStatusObject.HitUpObject.SetActive( false );
			this.weaponStatusObject.HitNowValueLabel.text		 = "+" + nextInfo.hitUp.ToString() + "%";
		}
		else
		{
			this.weaponStatusObject.HitNowObject.SetActive( false);
			this.weaponStatusObject.HitUpObject.SetActive( true );
			this.weaponStatusObject.HitPrevValueLabel.text		 = "+" + prevInfo.hitUp.ToString() + "%";
			this.SetAddValue(this.weaponStatusObject.HitNextValueLabel, nextInfo.hitUp, prevInfo.hitUp );
		}

		//	防御UP
		if( prevInfo == null )
		{
			this.weaponStatusObject.DefNowObject.SetActive( true );
			this.weaponStatusObject.DefUpObject.SetActive( false );
			this.weaponStatusObject.DefNowValueLabel.text		 = "+" + nextInfo.defUp.ToString() + "%";
		}
		else
		{
			this.weaponStatusObject.DefNowObject.SetActive( false );
			this.weaponStatusObject.DefUpObject.SetActive( true );
			this.weaponStatusObject.DefPrevValueLabel.text		 = "+" + prevInfo.defUp.ToString() + "%";
			this.SetAddValue(this.weaponStatusObject.DefNextValueLabel, nextInfo.defUp, prevInfo.defUp );

		}
		
		//	SPDUP
		if( prevInfo == null )
		{
			// The Agi widgets are changed only when there is no previous level, where all three
			// are hidden; with a previous level they keep whatever state they already had.
			this.weaponStatusObject.AgiNowObject.SetActive( false );
			this.weaponStatusObject.AgiUpObject.SetActive( false );
			this.weaponStatusObject.AgiNowValueLabel.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Writes the value as a percent and colors it: red when negative, blue when positive and above
	/// decisionValue, brown otherwise. For example, 10 against 5 gives a blue +10%, while 5 against
	/// 5 stays brown. A null label is ignored.
	/// </summary>
	public void SetAddValue(UILabel label, float value, float decisionValue)
	{
		if (null == label)
		{
			return;
		}

		label.text = string.Empty;

		if (0 > value)
		{
			label.color = Color.red;
		}
		else if(0 < value && value > decisionValue)
		{
			label.color = new Color(0.001f, 0.69f, 0.98f);
		}
		else
		{
			label.color = new Color(0.26f, 0.18f, 0.01f);
		}

		label.text += "+" + value.ToString() + "%";
	}

	//	高さ取得
	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		// These are the same category tests as IsValid, so a hidden section reports 0 and leaves
		// the cursor where it was.
		if( 0 < info.costUp ||
			0 < info.followUp ||
			0 < info.weaponUp ||
			( 0 < info.addMoney && 
			  0 < info.addMoneyMax
			)
		)
		{
			return 45;
		}
		if( 0 < info.hitUp ||
			0 < info.defUp ||
			0 < info.agiUp ||
			0 < info.atkUp
		)
		{
			return 85;
		}
		return 0;
	}
}
