/*
 * Shows one reward or present as an icon by choosing among five widgets. The static factory and
 * ToIconInfo overloads turn quest rewards, weapons, cards and presents into a small IconInfo
 * record: a type plus either a numeric id or a string id. SetPresent(IconInfo) hides every widget,
 * then shows a fixed sprite for crystal, soul and gold, or starts an asynchronous texture load for
 * card, item, weapon and building icons. The path of the loaded texture is kept in m_pathAsset so
 * that CleanAsset can unload it; SetPresent(PresentModel.Param) calls CleanAsset before loading
 * again, and OnDestroy calls it on teardown.
 */
using UnityEngine;
using App;
using System;
/// <summary>
/// UI プレゼントアイコン.
/// </summary>
public class UI_PresentIcon : MonoBehaviour
{
	/// <summary>
	/// アイコン情報.
	/// </summary>
	public class IconInfo
	{
		/// <summary>
		/// Card starts at 1, so a fresh IconInfo has type 0, which matches no member and no case in
		/// SetPresent, and every widget stays hidden. Eather and Mate are produced by none of the
		/// converters here and have no case in SetPresent.
		/// </summary>
		public enum Type
		{
			Card = 1,
			Gold,
			Eather,
			Mate,
			Crystal,
			Weapon,
			Building,
			Item,
			Soul,
			
		}
		

		/// <summary>
		/// 情報タイプ.
		/// </summary>
		public IconInfo.Type type;

		/// <summary>
		/// ID.
		/// </summary>
		public int id;

		/// <summary>
		/// ID(オブジェクト用).
		/// </summary>
		public string idString;
	}

	/// <summary>
	/// 拡張アイコン情報の生成.
	/// </summary>
	/// <returns>The gold icon info.</returns>
	public static IconInfo CreateGoldIconInfo()
	{
		// Gold and crystal need no id because SetPresent shows a fixed sprite for them, so id
		// stays 0 and idString stays null.
		return new IconInfo { type = IconInfo.Type.Gold };
	}
	
	/// <summary>
	/// 拡張アイコン情報の生成.
	/// </summary>
	/// <returns>The crystal icon info.</returns>
	public static IconInfo CreateCrystalIconInfo()
	{
		return new IconInfo { type = IconInfo.Type.Crystal };
	}

	/// <summary>
	/// アイコン情報の変換.
	/// </summary>
	/// <returns>The icon info.</returns>
	/// <param name="rewardInfo">クエストの報酬情報.</param>
	public static IconInfo ToIconInfo(QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo)
	{
		IconInfo iconInfo = new IconInfo();
		// Only card, item and weapon rewards copy rewardId into id; crystal, soul and gold set
		// just the type. Any other RewardType leaves type at 0.
		switch (rewardInfo.RewardType)
		{
		case QuestCompleteModel.RewardTypeIndex.Card:
		{
			iconInfo.type = IconInfo.Type.Card;
			iconInfo.id = rewardInfo.rewardId;
			break;
		}
		case QuestCompleteModel.RewardTypeIndex.Item:
		{
			iconInfo.type = IconInfo.Type.Item;
			iconInfo.id = rewardInfo.rewardId;
			break;
		}
		case QuestCompleteModel.RewardTypeIndex.Weapon:
		{
			iconInfo.type = IconInfo.Type.Weapon;
			iconInfo.id = rewardInfo.rewardId;
			break;
		}
		case QuestCompleteModel.RewardTypeIndex.Crystal:
		{
			iconInfo.type = IconInfo.Type.Crystal;
			break;
		}
		case QuestCompleteModel.RewardTypeIndex.Soul:
		{
			iconInfo.type = IconInfo.Type.Soul;
			break;
		}
		case QuestCompleteModel.RewardTypeIndex.Gold:
		{
			iconInfo.type = IconInfo.Type.Gold;
			break;
		}
		}
		return iconInfo;
	}

	/// <summary>
	/// 武器をアイコン情報に変換.
	/// </summary>
	/// <param name="weapon">武器.</param>
	public static IconInfo ToIconInfo(WeaponModel.Param weapon)
	{
		// The weapon's wId becomes the id that SetPresent passes to WeaponModel.GetImagePath.
		return new IconInfo { type = IconInfo.Type.Weapon, id = weapon.wId };
	}
	
	/// <summary>
	/// カードをアイコン情報に変換.
	/// </summary>
	/// <param name="card">カード.</param>
	public static IconInfo ToIconInfo(CardModel.Param card)
	{
		return new IconInfo { type = IconInfo.Type.Card, id = card.cId };
	}

	/// <summary>
	/// プレゼントをアイコン情報に変換.
	/// </summary>
	/// <param name="present">プレゼント.</param>
	public static IconInfo ToIconInfo(PresentModel.Param present)
	{
		IconInfo iconInfo = new IconInfo();
		// Each present type reads its id from a different field: cId, iId or wId for the numeric
		// types, and buildingModelId into idString for buildings, whose image path is looked up by
		// string. Any other type keeps type 0.
		switch (present.PresentType)
		{
		case PresentModel.Param.TypeIndex.Card:
		{
			iconInfo.type = IconInfo.Type.Card;
			iconInfo.id = present.cId;
			break;
		}
		case PresentModel.Param.TypeIndex.Item:
		{
			iconInfo.type = IconInfo.Type.Item;
			iconInfo.id = present.iId;
			break;
		}
		case PresentModel.Param.TypeIndex.Weapon:
		{
			iconInfo.type = IconInfo.Type.Weapon;
			iconInfo.id = present.wId;
			break;
		}
		case PresentModel.Param.TypeIndex.Building:
		{
			iconInfo.type = IconInfo.Type.Building;
			iconInfo.idString = present.buildingModelId;
			break;
		}
		case PresentModel.Param.TypeIndex.Crystal:
		{
			iconInfo.type = IconInfo.Type.Crystal;
			break;
		}
		case PresentModel.Param.TypeIndex.Soul:
		{
			iconInfo.type = IconInfo.Type.Soul;
			break;
		}
		case PresentModel.Param.TypeIndex.Gold:
		{
			iconInfo.type = IconInfo.Type.Gold;
			break;
		}
		}
		return iconInfo;
	}



	/// <summary>
	/// 通常アイコン.
	/// </summary>
	[SerializeField]
	private UISprite m_SpriteIcon;

	/// <summary>
	/// 小アイコン.
	/// </summary>
	[SerializeField]
	private UISprite m_SpriteIconSmall;
	
	/// <summary>
	/// 画像アイコン.
	/// </summary>
	[SerializeField]
	private UITexture m_TextureIcon;
	
	/// <summary>
	/// 武器アイコン.
	/// </summary>
	[SerializeField]
	private UITexture m_TextureWeaponIcon;

	/// <summary>
	/// 属性アイコン.
	/// </summary>
	[SerializeField]
	private UISprite m_SpriteElmIcon;

	// アセットパス.
	private string m_pathAsset;
	
	/// <summary>
	/// デストラクタ.
	/// </summary>
	public void OnDestroy()
	{
		// Releases the texture taken from ResourceManager with this component as owner, so it is
		// not held after the icon is gone.
		this.CleanAsset();
	}
	
	/// <summary>
	/// アセットの開放.
	/// </summary>
	private void CleanAsset()
	{
		// Unload is skipped when nothing was loaded (null or empty path). Resetting to empty
		// afterwards keeps a second call, such as SetPresent followed by OnDestroy, from unloading
		// the same path twice.
		if(!string.IsNullOrEmpty(this.m_pathAsset))
		{
			Singleton<ResourceManager>.I.Unload(this.m_pathAsset, this);
		}
		this.m_pathAsset = string.Empty;
	}

	/// <summary>
	/// プレゼント情報の設定.
	/// </summary>
	/// <param name="present">プレゼント情報.</param>
	public void SetPresent(PresentModel.Param present)
	{
		IconInfo info = ToIconInfo(present);
		// The previous texture is unloaded before the new one is requested, because m_pathAsset
		// can only track one loaded asset at a time.
		this.CleanAsset();
		this.SetPresent(info);
	}

	/// <summary>
	/// プレゼント情報の設定.
	/// </summary>
	/// <param name="info">プレゼント情報.</param>
	public void SetPresent(IconInfo info)
	{
		// All five widgets start hidden so a reused icon shows nothing left over from its previous
		// type; each case below turns on only the widgets it needs.
		this.m_SpriteIcon.gameObject.SetActive(false);
		this.m_SpriteIconSmall.gameObject.SetActive(false);
		this.m_TextureIcon.gameObject.SetActive(false);
		this.m_TextureWeaponIcon.gameObject.SetActive(false);
		this.m_SpriteElmIcon.gameObject.SetActive(false);
		switch (info.type )
		{
		case IconInfo.Type.Card:
		{
			// Cards show two parts: an element sprite chosen from the card id, and the card's icon
			// texture loaded below.
			this.m_SpriteElmIcon.gameObject.SetActive( true);
			this.m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(info.id);
			string path = CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Icon, info.id);
			// The texture stays hidden until the load finishes. The callback checks m_TextureIcon
			// against null because Unity reports a destroyed component as null, and the object may
			// be gone by the time the asset arrives.
			this.m_TextureIcon.gameObject.SetActive(false);
			this.m_pathAsset = path;
			// This component is passed as the owner here, and CleanAsset passes the same owner to
			// Unload.
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) => 
			{
				if(this.m_TextureIcon != null)
				{
					this.m_TextureIcon.gameObject.SetActive(true);
					this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false);
			break;
		}
		case IconInfo.Type.Item:
		{
			string path = ItemModel.GetImagePath(info.id);
			this.m_TextureIcon.gameObject.SetActive(false);
			this.m_pathAsset = path;
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) => 
			{
				if(this.m_TextureIcon != null)
				{
					this.m_TextureIcon.gameObject.SetActive(true);
					this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false);
			break;
		}
		case IconInfo.Type.Weapon:
		{
			string path = WeaponModel.GetImagePath(info.id);
			// Weapons load into their own texture widget, m_TextureWeaponIcon, not into
			// m_TextureIcon.
			this.m_TextureWeaponIcon.gameObject.SetActive(false);
			this.m_pathAsset = path;
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) => 
			{
				if(this.m_TextureWeaponIcon != null)
				{
					this.m_TextureWeaponIcon.gameObject.SetActive(true);
					this.m_TextureWeaponIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false);
			break;
		}
		case IconInfo.Type.Building:
		{
			// Buildings are the one case keyed by idString, so their path comes from the string
			// id.
			string path = BuildingModel.BuildingInfo.GetImagePath(info.idString);
			this.m_TextureIcon.gameObject.SetActive(false);
			this.m_pathAsset = path;
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) => 
			{
				if(this.m_TextureIcon != null)
				{
					this.m_TextureIcon.gameObject.SetActive(true);
					this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false);
			break;
		}
		case IconInfo.Type.Crystal:
		{
			// Crystal uses the normal-size sprite, while soul and gold use the small one. These
			// three cases load no asset and leave m_pathAsset untouched.
			this.m_SpriteIcon.gameObject.SetActive(true);
			this.m_SpriteIcon.spriteName = "icn_crystal_reward";
			break;
		}
		case IconInfo.Type.Soul:
		{
			this.m_SpriteIconSmall.gameObject.SetActive(true);
			this.m_SpriteIconSmall.spriteName = "icn_soul";
			break;
		}
		case IconInfo.Type.Gold:
		{
			this.m_SpriteIconSmall.gameObject.SetActive(true);
			this.m_SpriteIconSmall.spriteName = "icn_money";
			break;
		}
		}
	}
}
