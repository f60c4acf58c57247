/*
 * The part of UI_GachaWeaponResult that opens the result: OpenImp keeps the result and the
 * callback, shows the drawn weapon's values on the first weapon panel (the others hidden), puts
 * its model on that panel to turn (Update), then uncovers the screen that the gacha covered
 * before the result, lets touches through and starts the tutorial hint.
 */
using System.Collections;
using UnityEngine;

public partial class UI_GachaWeaponResult : MonoBehaviour
{
	private IEnumerator OpenImp(GachaWeaponExeModel.Param param, System.Action<bool> onComplete)
	{
		gachaResult = param;		// ガチャ結果
		completeCallback = onComplete;
		timer = 0f;

		RefreshCrystalNum();

		WeaponModel.Param weapon = gachaResult.weapon;
		for (int i = 0; i < weaponPanelList.Count; ++i)
		{
			weaponPanelList[i].obj.SetActive(i == 0 && weapon != null);
		}

		if (weapon != null && weaponPanelList.Count > 0)
		{
			WeaponInfo info = weaponPanelList[0];
			SetupWeaponInfo(info, weapon);

			// 武器モデル
			string path = weapon.GetModelPath();
			AssetModel asset = null;
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, a => asset = a));
			GameObject model = (asset != null && asset.asset != null) ? Instantiate(asset.asset) as GameObject : null;
			if (model != null)
			{
				GameObject root = (info.obj2 != null) ? info.obj2 : info.obj;
				model.transform.parent = root.transform;
				model.transform.localPosition = Vector3.zero;
				model.transform.localRotation = Quaternion.identity;
				model.transform.localScale = Vector3.one;
				Util.SetLayerInChildren(model.transform, "WCAT_UI (3D)");
				weaponList.Add(model);
			}
		}

		// ガチャ側で暗転しているので明ける
		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeIn(0.0f, time);
		yield return new WaitForSeconds(time);

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		TutorialGachaWeaponResult();
	}

	// 武器の値 (名前、レアリティ、武器種、攻撃・防御・命中・敏捷、属性、状態異常)
	private void SetupWeaponInfo(WeaponInfo info, WeaponModel.Param weapon)
	{
		for (int i = 0; i < info.rarity.Count; ++i)
		{
			info.rarity[i].spriteName = weapon.GetRarityStarSpriteName(true);
			info.rarity[i].gameObject.SetActive(i < weapon.rarity);
		}
		info.weaponSprite.spriteName = weapon.GetSpriteElmName();
		info.name.text = weapon.name;
		info.hit.text = weapon.hit.ToString("#,0");
		info.atk.text = weapon.atk.ToString("#,0");
		info.def.text = weapon.def.ToString("#,0");
		info.agi.text = weapon.agi.ToString("#,0");

		if (weapon.HasElementDamage())
		{
			info.effect1label.gameObject.SetActive(true);
			info.effect1label.spriteName = weapon.GetSpriteElementName();
			info.effect1.text = weapon.elemAtk.ToString("#,0");
		}
		else
		{
			info.effect1label.gameObject.SetActive(false);
			info.effect1.text = WeaponModel.Param.ElementNoDamageLabel;
		}

		if (weapon.HasBadStatus())
		{
			info.effect2label.gameObject.SetActive(true);
			info.effect2label.spriteName = weapon.GetSpriteBadStatusName();
			info.effect2.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), weapon.statLv);
		}
		else
		{
			info.effect2label.gameObject.SetActive(false);
			info.effect2.text = weapon.GetBadStatusName();
		}
	}
}
