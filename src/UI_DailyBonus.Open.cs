/*
 * The part of UI_DailyBonus that shows the login bonus: OpenImp puts the model of each day's bonus
 * (an item or a weapon; the other kinds have no model) on that day's stand, plays the camera and
 * bonus animations, then tells today's bonus in a dialog and calls onComplete once it is closed.
 * Close removes the models.
 */
using UnityEngine;
using System.Collections;
using System;

public partial class UI_DailyBonus : MonoBehaviour
{
	private IEnumerator OpenImp(DailyBonusModel.LoginBonus info, Action onComplete)
	{
		objectRoot.SetActive(true);

		// 日ごとのボーナスのモデル
		for (int i = 0; i < dailyObjectRoots.Count && i < info.loginBonusList.Count; ++i)
		{
			string path = GetModelPath(info.loginBonusList[i]);
			if (path == null)
			{
				continue;
			}
			AssetModel asset = null;
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, a => asset = a));
			GameObject obj = (asset != null && asset.asset != null) ? Instantiate(asset.asset) as GameObject : null;
			if (obj == null)
			{
				continue;
			}
			obj.transform.parent = dailyObjectRoots[i].transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
			Util.SetLayerInChildren(obj.transform, "StageAction");
			dailyObjects.Add(obj);
		}

		// 演出
		if (cameraAnimation != null)
		{
			cameraAnimation.Play();
		}
		if (dailyAnimation != null)
		{
			dailyAnimation.Play();
			while (dailyAnimation.isPlaying)
			{
				yield return null;
			}
		}

		// 今日のボーナス
		bool isOpen = true;
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, info.getLoginBonus.name, (Dialog.Result r) => { isOpen = false; });
		while (isOpen)
		{
			yield return null;
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}

	// ボーナスのモデル (アイテム、武器; ほかは null)
	private static string GetModelPath(PresentModel.Param bonus)
	{
		switch (bonus.PresentType)
		{
		case PresentModel.Param.TypeIndex.Item:
			return ItemModel.GetModelPath(bonus.iId);
		case PresentModel.Param.TypeIndex.Weapon:
			return WeaponModel.GetModelPath(bonus.wId);
		default:
			return null;
		}
	}
}
