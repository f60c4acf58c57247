/*
 * Shows one rune color as three slots. SetItems resets every slot to empty and then fills each
 * slot for which an owned rune of this color has a loaded texture. RefreshItems reruns SetItems
 * with the stored color and textures. A tap is mapped from the button name to its slot, and only a
 * filled slot is passed to OnPushItem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_RuneListRow : MonoBehaviour
{
	/// <summary>
	/// These lists must hold at least three entries each, since slots 0 to 2 are used directly.
	/// </summary>
	[SerializeField] private List<UILabel> m_LabelNums;
	[SerializeField] private List<UISprite> m_SpriteEmpties;
	[SerializeField] private List<UITexture> m_RuneTextures;
	[SerializeField] private UILabel m_LabelRuneType;

	// ロード済みテクスチャリスト（ファイルパスがキー）
	Dictionary<string, Texture2D> m_Textures;
	// 列（ルーンの種類）
	UI_RuneList.RuneType m_RuneType;
	// 列の子（ルーン）
	ItemModel.Param[] m_Items = new ItemModel.Param[3];

	public Action<ItemModel.Param> OnPushItem;

	public void SetItems(UI_RuneList.RuneType runeType, List<ItemModel.Param> items, Dictionary<string, Texture2D> textures)
	{
		m_RuneType = runeType;	// 列のルーンの種類
		m_Textures = textures;	// テクスチャ

		// 初期状態
		for (int i = 0; i < 3; i++)
		{
			m_SpriteEmpties[i].gameObject.SetActive(true);
			m_RuneTextures[i].gameObject.SetActive(false);
			m_LabelNums[i].text = "×0";
			m_Items[i] = null;
		}

		// ルーンの名前
		m_LabelRuneType.text = UI_RuneList.GetRuneTypeName(runeType);

		// ルーンアイテムを調べる、所持していれば詰める
		foreach (var item in items)
		{
			// A later item with the same slot overwrites an earlier one.
			var index = UI_RuneList.GetRuneIndex(runeType, item.iId);
			// この列のルーンでなければindex -1
			if (index < 0) continue;
			// 所持数が0のものは見た目上は詰めない
			if (item.num <= 0) continue;

			// Runes added after the textures were loaded have no entry here, so they stay empty
			// even after RefreshItems.
			if (!textures.ContainsKey(item.GetImagePath()))
			{
				Debug.LogWarning("no texture" + item.GetImagePath());
				continue;
			}

			// 詰める
			m_SpriteEmpties[index].gameObject.SetActive(false);
			m_RuneTextures[index].gameObject.SetActive(true);
			m_RuneTextures[index].mainTexture = textures[item.GetImagePath()];
			// Counts above 9999 are capped, so 12000 shows "×9999+" and 9999 shows "×9999".
			m_LabelNums[index].text = item.num > 9999 ? "×9999+" : "×" + item.num.ToString();
			m_Items[index] = item;
		}
	}

	// リロード所持ルーンが変化したとき
	public void RefreshItems(List<ItemModel.Param> items)
	{
		SetItems(m_RuneType, items, m_Textures);
	}

	void OnButton(GameObject buttonObj)
	{
		// An empty slot holds null, so tapping it does nothing.
		ItemModel.Param push = null;

		switch (buttonObj.name)
		{
			case "Button Rune0":
				push = m_Items[0];
				break;
			case "Button Rune1":
				push = m_Items[1];
				break;
			case "Button Rune2":
				push = m_Items[2];
				break;
		}

		// 効果発動など
		if (push != null && OnPushItem != null)
		{
			OnPushItem(push);
		}
	}
}
