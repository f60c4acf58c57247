/*
 * Brigade status screen with two pages: a summary of player caps and a per-weapon bonus detail
 * page, switched by sliding both pages horizontally with iTween. Open stores the player model and
 * fills the summary labels. Each weapon button reads the stored model's addParameter, fills the
 * shared detail labels with its own texts, icon and ATK/DEF/HIT bonuses, then slides to the detail
 * page. Open must run before any weapon button, because those handlers read m_PlayerModel.
 */
using UnityEngine;
using System;

public class UI_BrigadeStatus : MonoBehaviour {

	// 武装詳細のゲームオブジェクト
	[SerializeField]
	private GameObject weaponDetailObject;
	// 武装ステータスのゲームオブジェクト
	[SerializeField]
	private GameObject weaponStatusObject;

	// 最大デッキコスト
	[SerializeField]
	private UILabel deckMaxLabel;
	// 最大武装数
	[SerializeField]
	private UILabel weaponMaxLabel;
	// 最大フォロー数
	[SerializeField]
	private UILabel followMaxLabel;
	// 生産強化
	[SerializeField]
	private UILabel productionMaxLabel;
	
	// 武装詳細ページのタイトルラベル
	[SerializeField]
	private UILabel titleLabel;
	// 武装詳細ページの説明ラベル
	[SerializeField]
	private UILabel detailLabel;
	// 武装詳細ページの武防回アイコン
	[SerializeField]
	private UISprite iconSprite;
	// ATK数値ラベル
	[SerializeField]
	private UILabel atkValueLabel; 
	// DEF数値ラベル
	[SerializeField]
	private UILabel defValueLabel; 
	// HIT数値ラベル
	[SerializeField]
	private UILabel hitValueLabel;
	// AGI数値ラベル
	[SerializeField]
	private UILabel agiValueLabel; 

	/// <summary>
	/// Stored by Open and run by OnButton each time, without being cleared.
	/// </summary>
	private Action closeCallback;
	
	/// <summary>
	/// Set in Open and read by every weapon handler.
	/// </summary>
	private PlayerModel.Param m_PlayerModel;
	
	public void Open( PlayerModel.Param playerModel, Action onClose )
	{
		closeCallback = onClose;

		m_PlayerModel = playerModel;

		// Shows the base value with the bonus in brackets: maxCost 50 and costUp 5 give "50(+5)".
		deckMaxLabel.text = playerModel.status.maxCost.ToString() + "(+" + playerModel.addParameter.costUp.ToString() + ")";
		weaponMaxLabel.text = playerModel.status.maxWeapon.ToString() + "(+" + playerModel.addParameter.weaponUp.ToString() + ")";;
		followMaxLabel.text = playerModel.status.maxFollow.ToString() + "(+" + playerModel.addParameter.followUp.ToString() + ")";
		// Production shows only the bonus total, with no base value.
		productionMaxLabel.text = playerModel.addParameter.addTotalMoneyMax.ToString();


	}

	/// <summary>
	/// Writes an explicit sign and strips the minus from the digits: -3 gives "-3", 5 gives "+5",
	/// and 0 gives "0" with no sign.
	/// </summary>
	void SetTextValue( UILabel label, int value )
	{
		string text = string.Empty;
		
		if ( 0 > value )
		{
			text = "-";
		}
		else if ( 0 < value )
		{
			text = "+";
		}
		
		text += value.ToString().TrimStart( '-' );
		label.text = text;
	}

	/// <summary>
	/// Only notifies the owner; hiding or destroying the screen is left to the callback.
	/// </summary>
	private void OnButton()
	{
		if ( closeCallback != null )
		{
			closeCallback();
		}
	}

	/// <summary>
	/// The weapon handlers share one pattern and differ only in message keys, sprite name and bonus
	/// fields. Values get a fixed "+" prefix and "%" suffix, so swordAtkUp 10 shows "+10%".
	/// </summary>
	private void OnButtonSword()
	{
		UserStatusModel.AddParameter addParameter = m_PlayerModel.addParameter;

		// 説明
		titleLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_SWORD );
		detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_SWORD_DETAIL );
		// アイコン貼り付け
		iconSprite.spriteName = "elm_swd";
		// ATK
		atkValueLabel.text = "+" + addParameter.swordAtkUp.ToString() + "%";
		// DEF
		defValueLabel.text = "+" + addParameter.swordDefUp.ToString() + "%";
		// HIT
		hitValueLabel.text = "+" + addParameter.swordHitUp.ToString() + "%";
		// tweenアニメション
		MoveToDetail();
	}

	/// <summary>
	/// Same layout as the sword page, using the rod messages, sprite and bonus fields.
	/// </summary>
	private void OnButtonRod()
	{
		UserStatusModel.AddParameter addParameter = m_PlayerModel.addParameter;

		// 説明
		titleLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ROD );
		detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ROD_DETAIL );
		// アイコン貼り付け
		iconSprite.spriteName = "elm_rod";
		// ATK
		atkValueLabel.text = "+" + addParameter.rodAtkUp.ToString() + "%";
		// DEF
		defValueLabel.text = "+" + addParameter.rodDefUp.ToString() + "%";
		// HIT
		hitValueLabel.text = "+" + addParameter.rodHitUp.ToString() + "%";
		// tweenアニメション
		MoveToDetail();
	}

	/// <summary>
	/// The lance page reads the spear bonus fields.
	/// </summary>
	private void OnButtonLance()
	{
		UserStatusModel.AddParameter addParameter = m_PlayerModel.addParameter;

		// 説明
		titleLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_LANCE );
		detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_LANCE_DETAIL );
		// アイコン貼り付け
		iconSprite.spriteName = "elm_lnc";
		// ATK
		atkValueLabel.text = "+" + addParameter.spearAtkUp.ToString() + "%";
		// DEF
		defValueLabel.text = "+" + addParameter.spearDefUp.ToString() + "%";
		// HIT
		hitValueLabel.text = "+" + addParameter.spearHitUp.ToString() + "%";
		// tweenアニメション
		MoveToDetail();
	}

	/// <summary>
	/// Same layout, backed by the glove messages, sprite and bonus fields.
	/// </summary>
	private void OnButtonGlove()
	{
		UserStatusModel.AddParameter addParameter = m_PlayerModel.addParameter;

		// 説明
		titleLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GLOVE );
		detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GLOVE_DETAIL );
		// アイコン貼り付け
		iconSprite.spriteName = "elm_glv";
		// ATK
		atkValueLabel.text = "+" + addParameter.gloveAtkUp.ToString() + "%";
		// DEF
		defValueLabel.text = "+" + addParameter.gloveDefUp.ToString() + "%";
		// HIT
		hitValueLabel.text = "+" + addParameter.gloveHitUp.ToString() + "%";
		// tweenアニメション
		MoveToDetail();
	}

	/// <summary>
	/// Same layout, backed by the axe messages, sprite and bonus fields.
	/// </summary>
	private void OnButtonAxe()
	{
		UserStatusModel.AddParameter addParameter = m_PlayerModel.addParameter;

		// 説明
		titleLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_AXE );
		detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_AXE_DETAIL );
		// アイコン貼り付け
		iconSprite.spriteName = "elm_axe";
		// ATK
		atkValueLabel.text = "+" + addParameter.axeAtkUp.ToString() + "%";
		// DEF
		defValueLabel.text = "+" + addParameter.axeDefUp.ToString() + "%";
		// HIT
		hitValueLabel.text = "+" + addParameter.axeHitUp.ToString() + "%";
		// tweenアニメション
		MoveToDetail();
	}

	/// <summary>
	/// The arrow page uses the bow sprite and the bow bonus fields.
	/// </summary>
	private void OnButtonArrow()
	{
		UserStatusModel.AddParameter addParameter = m_PlayerModel.addParameter;

		// 説明
		titleLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ARROW );
		detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ARROW_DETAIL );
		// アイコン貼り付け
		iconSprite.spriteName = "elm_bow";
		// ATK
		atkValueLabel.text = "+" + addParameter.bowAtkUp.ToString() + "%";
		// DEF
		defValueLabel.text = "+" + addParameter.bowDefUp.ToString() + "%";
		// HIT
		hitValueLabel.text = "+" + addParameter.bowHitUp.ToString() + "%";
		// tweenアニメション
		MoveToDetail();
		MoveToDetail();
	}

	
	/// <summary>
	/// Returns from the detail page to the summary page.
	/// </summary>
	private void OnButtonBack()
	{
		// Both slides move only local x, over 1 second with easeInOutQuart. The detail page rests
		// at 800 and the summary page at -800 when off screen, and the page being shown moves to
		// 0.
		MoveToStatus();
	}
	
	// ステータスページへのアニメション
	private void MoveToStatus()
	{
		// 武装詳細ページのゲームオブジェクトを右に
		iTween.MoveTo( 
		              weaponDetailObject, iTween.Hash ( 
		                                               "x", 800,   
		                                               "islocal", true,   
		                                               "easeType", "easeInOutQuart",   
		                                               "time", 1f  
		                                               )
		              );
		// 武装ステータスページのゲームオブジェクトを左から持ってくる
		iTween.MoveTo( 
		              weaponStatusObject, iTween.Hash ( 
		                                               "x", 0,   
		                                               "islocal", true,   
		                                               "easeType", "easeInOutQuart",   
		                                               "time", 1f  
		                                               )
		              );
	}
	
	// 武装詳細ページへのアニメション
	private void MoveToDetail()
	{
		// 武装詳細ページのゲームオブジェクトを左から持ってくる
		iTween.MoveTo( 
		              weaponDetailObject, iTween.Hash ( 
		                                               "x", 0,   
		                                               "islocal", true,   
		                                               "easeType", "easeInOutQuart",   
		                                               "time", 1f  
		                                               )
		              );
		// 武装ステータスページのゲームオブジェクトを右へ
		iTween.MoveTo( 
		              weaponStatusObject, iTween.Hash ( 
		                                               "x", -800,   
		                                               "islocal", true,   
		                                               "easeType", "easeInOutQuart",   
		                                               "time", 1f  
		                                               )
		              );
	}
}
