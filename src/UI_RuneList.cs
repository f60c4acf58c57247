/*
 * Shows the player's runes as seven rows, one per rune color, with three slots in each row. Open
 * removes any old rows and loads the rune icon textures asynchronously. Only after the textures
 * have loaded does it build the rows and pass each one the item list and the texture dictionary. A
 * tap on a row slot bubbles up through OnPushItemInRow to OnPushItem. The static helpers map an
 * item id to a color slot and must stay in step with IsRune.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UI_RuneList : MonoBehaviour
{
	[SerializeField] private UIPanel m_PanelItemList;
	[SerializeField] private UILabel m_LabelItemNotFound;

	public System.Action<ItemModel.Param> OnPushItem;

	/// <summary>
	/// Row i is placed at y = 230 − 180·i, so row 0 is at 230 and row 6 at −850.
	/// </summary>
	Vector3 m_RowPositionOffset = Vector3.up * 230f;
	Vector3 m_RowPositionMargin = Vector3.down * 180f;

	// ロード済みアイテムリスト
	List<ItemModel.Param> m_Items = new List<ItemModel.Param>();
	// 生成した列
	List<UI_RuneListRow> m_RuneListRows = new List<UI_RuneListRow>();
	// 最新のOpen呼び出しの番号
	int m_OpenRequestId = 0;

	public static string GetRuneTypeName(RuneType runeType)
	{
		switch (runeType)
		{
			case RuneType.RED:
				return "赤のルーン";
			case RuneType.ORENGE:
				return "橙のルーン";
			case RuneType.YELLOW:
				return "黄のルーン";
			case RuneType.GREEN:
				return "緑のルーン";
			case RuneType.BLUE:
				return "青のルーン";
			case RuneType.PURPLE:
				return "紫のルーン";
			case RuneType.RAINBOW:
				return "虹のルーン";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Each color covers 21 ids from its base, and the slot is (itemId − base) / 10 with integer
	/// division. For RED, 100110 gives 0, 100125 gives 1 and 100130 gives 2. Ids outside the range,
	/// and NUM, give −1.
	/// </summary>
	public static int GetRuneIndex(RuneType runeType, int itemId)
	{
		switch (runeType)
		{
			case RuneType.RED:
				return 100110 <= itemId && itemId <= 100130 ? (itemId - 100110) / 10 : -1;
			case RuneType.ORENGE:
				return 100210 <= itemId && itemId <= 100230 ? (itemId - 100210) / 10 : -1;
			case RuneType.YELLOW:
				return 100310 <= itemId && itemId <= 100330 ? (itemId - 100310) / 10 : -1;
			case RuneType.GREEN:
				return 100410 <= itemId && itemId <= 100430 ? (itemId - 100410) / 10 : -1;
			case RuneType.BLUE:
				return 100510 <= itemId && itemId <= 100530 ? (itemId - 100510) / 10 : -1;
			case RuneType.PURPLE:
				return 100610 <= itemId && itemId <= 100630 ? (itemId - 100610) / 10 : -1;
			case RuneType.RAINBOW:
				return 200020 <= itemId && itemId <= 200040 ? (itemId - 200020) / 10 : -1;
			default:
				return -1;
		}
	}

	/// <summary>
	/// Accepts the same seven ranges that GetRuneIndex uses, so a change in one must be made in the
	/// other.
	/// </summary>
	public static bool IsRune(int itemId)
	{
		if (100110 <= itemId && itemId <= 100130) return true;
		if (100210 <= itemId && itemId <= 100230) return true;
		if (100310 <= itemId && itemId <= 100330) return true;
		if (100410 <= itemId && itemId <= 100430) return true;
		if (100510 <= itemId && itemId <= 100530) return true;
		if (100610 <= itemId && itemId <= 100630) return true;
		if (200020 <= itemId && itemId <= 200040) return true;

		return false;
	}

	public void Open(List<ItemModel.Param> items)
	{
		m_Items = items;

		// すでに生成してある行を消す
		foreach (var row in m_RuneListRows)
		{
			GameObject.Destroy(row.gameObject);
		}
		// Rows are rebuilt only after the textures load, so until then the list is empty and
		// RefreshItems does nothing.
		m_RuneListRows.Clear();

		var requestId = ++m_OpenRequestId;
		LoadResouces((textures) =>
			{
				// 古いOpenからのロード完了は無視する
				if (requestId != m_OpenRequestId)
				{
					return;
				}
				// The index is cast to RuneType, so the first seven enum values, RED to RAINBOW,
				// each get a row, and NUM gets none.
				for (int i = 0; i < 7; i++)
				{
					var instance = Instantiate(Resources.Load("UI/Prefabs/UI_RuneListRow")) as GameObject;
					instance.transform.parent = m_PanelItemList.transform;
					instance.transform.localScale = Vector3.one;
					instance.transform.localPosition = m_RowPositionOffset + m_RowPositionMargin * i;
					var row = instance.GetComponent<UI_RuneListRow>();
					row.SetItems((RuneType)i, m_Items, textures);
					row.OnPushItem = OnPushItemInRow;
					m_RuneListRows.Add(row);
				}
			});

		m_LabelItemNotFound.gameObject.SetActive(false);
	}

	public void RefreshItems(List<ItemModel.Param> items)
	{
		m_Items = items;
		foreach(var row in m_RuneListRows)
		{
			row.RefreshItems(m_Items);
		}
	}

	private void OnPushItemInRow(ItemModel.Param item)
	{
		// 行からぶっぱなされた
		if (OnPushItem != null)
		{
			OnPushItem(item);
		}
	}

	public void Close()
	{

	}

	// アイテムアイコンのテクスチャをロード
	void LoadResouces(Action<Dictionary<string, Texture2D>> onComplete)
	{
		// Only the image paths of rune items are requested, so each row can only show textures for
		// runes that were in the list given to Open.
		var paths = m_Items
			.Where(w => IsRune(w.iId))
			.Select(w => w.GetImagePath())
			.ToList();

		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (assets) =>
		{
			if (assets.Error != ApiErrorType.OK)
			{
				// Shows the error in a Yes/No dialog. Yes runs the same load again with the same
				// completion callback, and any other choice moves to the fatal out-game scene. In
				// both cases onComplete is not called on this pass.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
				{
					// YesNOのダイアログからとんできた
					if (sel == Dialog.Result.Yes)
					{
						// リトライ
						LoadResouces(onComplete);
					}
					else
					{
						// ゲーム終了
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});

				return;
			}

			// Maps each requested path to its loaded texture, and the rows look up their icons by
			// that path.
			var dic = new Dictionary<string, Texture2D>();
			foreach (var path in paths)
			{
				dic.Add(path, assets.results[path].asset as Texture2D);
			}
			onComplete(dic);
		}, true, false);
	}
	
	/// <summary>
	/// The order of the values decides the order of the rows and is used as the row index in Open.
	/// </summary>
	public enum RuneType
	{
		RED,
		ORENGE,
		YELLOW,
		GREEN,
		BLUE,
		PURPLE,
		RAINBOW,

		NUM,
	}
}
