/*
 * Runs one cell of a weapon list. Open stores the weapon and whether it can be picked, then draws
 * its rarity stars and frame and a level label. The weapon texture is loaded only while the cell
 * overlaps a trigger named "Collider Cull" and is released when it leaves, with m_LastPath
 * recording what is held. SetEquiped records the unit holding the weapon, shows the equipped tag
 * and the unit's face icon, and redraws the label. Taps go to m_OnClick or m_OnClickDisable
 * depending on the enabled flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 武器編集リストのアイテム表示
/// </summary>
public class UI_WeaponEditListItem : MonoBehaviour
{
	public UISprite m_SpriteBG;
	public UITexture m_TextureImage;
	[SerializeField]
	private List<UISprite> m_Starts;
	public UISprite m_SpriteMask;
	public UISprite m_SpriteIcnEquiped;
	public UILabel m_LabelLV;
	public UISprite m_SpriteFrame;
	public UISprite m_SpriteOverlay;

	[SerializeField]
	private UI_FaceIcon m_FaceIcon;

	GameObject m_WeaponObject;
	string m_LastPath = string.Empty;

	/// <summary>
	/// Set by Open. It decides whether the mask is shown and which callback OnButton fires.
	/// </summary>
	bool m_IsEnable;

	public enum InfoType
	{
		Lv,
		AtkParam,
		DefParam,
		HitParam,
		Price,

		None,
	}

	public WeaponModel.Param	m_Weapon;
	public System.Action<UI_WeaponEditListItem>	m_OnClick;
	public System.Action<UI_WeaponEditListItem>	m_OnClickDisable;
	public UnitModel.Param m_EquipedUnit;
	/// <summary>
	/// Remembered so that PutLabel() with no argument, as SetEquiped calls it, redraws the same
	/// stat that was last chosen.
	/// </summary>
	UI_WeaponEditListItem.InfoType m_InfoType;

	// 表示初期化
	public void Open(WeaponModel.Param weapon, bool isEnable)
	{
		m_Weapon	= weapon;
		m_IsEnable	= isEnable;
		m_SpriteMask.gameObject.SetActive(!m_IsEnable);

		// Texture
		m_TextureImage.gameObject.SetActive(!string.IsNullOrEmpty(m_LastPath));
		if(!string.IsNullOrEmpty(m_LastPath)) {
			LoadWeaponObject();
		}

		// Every star gets the rarity sprite, but only the first `rarity` stay active. With five
		// slots and rarity 3, indices 0–2 show and 3–4 hide.
		foreach(var a in m_Starts.Select((v,i)=>{return new{v,i};})) {
			a.v.spriteName	= m_Weapon.GetRarityStarSpriteName();
			a.v.gameObject.SetActive(a.i < m_Weapon.rarity);
		}

		m_SpriteFrame.spriteName = m_Weapon.GetRarityFrameSpriteName();

		PutLabel(InfoType.Lv);
	}

	/// <summary>
	/// None keeps the current m_InfoType. A weapon whose UwId is 0 is treated as an empty slot and
	/// gets a blank label whatever the type.
	/// </summary>
	public void PutLabel(InfoType type = InfoType.None)
	{
		if(type != InfoType.None){
			m_InfoType = type;
		}

		bool mIsWeapon = m_Weapon.UwId != 0;
		switch(m_InfoType){
		case InfoType.Lv:
		default:
			m_LabelLV.text = mIsWeapon ?  string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), m_Weapon.level) : string.Empty;
			break;
		case InfoType.AtkParam:
			m_LabelLV.text = mIsWeapon ?  string.Format("{0}:{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_ATK), m_Weapon.atk) : string.Empty;
			break;
		case InfoType.DefParam:
			m_LabelLV.text = mIsWeapon ?  string.Format("{0}:{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_DEF), m_Weapon.def) : string.Empty;
			break;
		case InfoType.HitParam:
			m_LabelLV.text = mIsWeapon ?  string.Format("{0}:{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HIT), m_Weapon.hit) : string.Empty;
			break;
		case InfoType.Price:
			// Price depends on m_EquipedUnit, so SetEquiped must run before or together with this.
			// An unequipped weapon with sMoney 500 shows "500 G", while an equipped one shows "-
			// G".
			m_LabelLV.text = mIsWeapon ?  string.Format("{0} G", m_EquipedUnit == null ? m_Weapon.sMoney.ToString() : "-") : string.Empty;
			break;
		}

	}

	/// <summary>
	/// Only the collider named "Collider Cull" matters, so other triggers neither load nor unload
	/// the texture.
	/// </summary>
	void OnTriggerEnter(Collider col)
	{
		switch(col.name) {
			case "Collider Cull":
				LoadWeaponObject();
				break;
		}
	}
	
	void OnTriggerExit(Collider col)
	{
		switch(col.name) {
			case "Collider Cull":
				UnloadWeaponObject();
				break;
		}
	}

	void LoadWeaponObject()
	{
		// The weapon can be unset before Open runs, so a trigger hit then does nothing.
		if(m_Weapon == null) return;

		string path	= m_Weapon.GetImagePath();
		// Re-entering with the same path loaded is skipped, so the asset is not requested twice.
		if(path.Equals(m_LastPath)) return;

		// The previous path is released before the new one is recorded, because UnloadWeaponObject
		// works from m_LastPath.
		UnloadWeaponObject();

		m_LastPath	= path;

		m_TextureImage.gameObject.SetActive(false);

		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			m_LastPath,
			this,
			(AssetModel asset) => {
			// Unity's overloaded equality makes `this != null` false once the component is
			// destroyed, so a load that finishes after the cell is gone touches nothing.
			if(this != null && m_TextureImage != null) {
				m_TextureImage.gameObject.SetActive(true);
				m_TextureImage.mainTexture	= asset.asset as Texture2D;
			}
		},
		true
		));
	}

	// 装備タグ有無
	public void SetEquiped(bool isEquiped, UnitModel.Param equipedUnit = null)
	{
		// The unit is stored even when isEquiped is false. A later PutLabel in Price mode reads it
		// to choose between the price and "-".
		m_EquipedUnit = equipedUnit;

		m_SpriteIcnEquiped.gameObject.SetActive(isEquiped);
		m_SpriteOverlay.gameObject.SetActive(isEquiped);

		// アイコン更新
		if(isEquiped && equipedUnit != null) {
			IconUpdate();
		}

		PutLabel();
	}

	/// <summary>
	/// Requests the unit's card icon and its mask in one batch and hands both to m_FaceIcon.
	/// </summary>
	private void IconUpdate()
	{
		UnitModel.Param m_Unit = m_EquipedUnit;

		if(m_Unit == null) {
			return;
		}

		// 一括ロード
		List<string>	paths	= new List<string>();
		paths.Add(m_Unit.Card.GetImagePath(CardModel.Param.ImageKind.Icon));
		paths.Add(m_Unit.Card.GetIconMaskPath());
		// On error a Yes/No dialog appears, and Yes starts the whole IconUpdate over with the same
		// unit.
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assets) => {
			// 失敗
			if(assets.Error != 0) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					assets.Error,
					(Dialog.Result sel) => {
					if(sel == Dialog.Result.Yes) {
						// リトライ
						IconUpdate();
					} else {
						// リトライしない場合は強制リセマラへ
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				}
				);
				return;
			}
			
			// Results are keyed by the same path strings that were requested. If either asset is
			// missing, the face icon is left as it was.
			AssetModel asset = assets.results[paths[0]];
			if(asset == null)
				return;
			AssetModel icon_mask = assets.results[paths[1]];
			if(icon_mask == null)
				return;

			if(m_FaceIcon != null) {
				m_FaceIcon.Setup(asset.asset as Texture2D, icon_mask.asset as Texture2D);
				m_FaceIcon.SetBG(m_Unit.Card.WeaponType);
				m_FaceIcon.SetEvol(m_Unit.Card.evolveStep);
				m_FaceIcon.SetRare(m_Unit.Card.rarity);
			}

		});
	}

	// オーバーレイ設定
	public void SetOverlay(bool isOverlay)
	{
		m_SpriteOverlay.gameObject.SetActive(isOverlay);
	}

	/// <summary>
	/// Releases by m_LastPath with this cell as owner. Clearing the path lets LoadWeaponObject
	/// fetch the same image again on the next trigger entry.
	/// </summary>
	void UnloadWeaponObject()
	{
		// 終了時にアンロード
		Singleton<ResourceManager>.I.Unload(m_LastPath, this);
		m_LastPath	= string.Empty;

		if(m_WeaponObject != null) {
			GameObject.Destroy(m_WeaponObject);
			m_WeaponObject	= null;
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		if(m_IsEnable) {
			if(m_OnClick != null)
				m_OnClick(this);
		} else {
			if(m_OnClickDisable != null)
				m_OnClickDisable(this);
		}
	}
}
