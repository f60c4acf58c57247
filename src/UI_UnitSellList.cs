/*
 * The unit sell list (the inn opens it): the player drops the units to sell into its slots (a
 * unit that stands in a party of any deck can't be chosen, nor one twice) and decides; after a yes
 * the units are sold (ajax/deck/sellcard), the player's cards, decks and gold become the server's
 * and the price shows. Cancel, or deciding with empty slots, sells nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_UnitSellList : UI_UnitSelectList
{
	[SerializeField]
	protected UILabel m_LabelTotalPrice;

	protected override void Awake()
	{
		base.Awake();

		// 選択枠のユニット
		for (int i = 0; i < m_SlotUnits.Count; ++i)
		{
			GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItemM")) as GameObject;
			prefab.transform.parent = m_SlotUnits[i].transform;
			prefab.transform.localScale = Vector3.one;
			prefab.transform.localPosition = Vector3.back;
			m_SelectUnitListItems[i] = prefab.GetComponent<UI_UnitListItem>();
		}
	}

	// 売却枠と合計は空から始まる (デッキのユニットは入れない)
	protected override void SetDeckNo(int deckNo)
	{
		base.SetDeckNo(deckNo);
		m_LabelTotalPrice.text = string.Empty;

		for (int i = 0; i < m_SelectUnits.Length; ++i)
		{
			m_SelectUnits[i] = null;
		}
	}

	protected override Error IsSelectableItem(UI_UnitListItem item)
	{
		if (IsSettingHandUnitItem(item))
		{
			return Error.SettingHandUnit;
		}
		if (IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}
		return Error.None;
	}

	public override void Close(bool isDecide)
	{
		List<UnitModel.Param> units = m_SelectUnits.Where(u => u != null).ToList();
		if (!isDecide || units.Count == 0)
		{
			base.Close(false);
			return;
		}

		string message = string.Join("\n", units.Select(u => u.Name).ToArray()) + "\nを売却しますか？";
		UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result sel) =>
		{
			if (sel == Dialog.Result.Yes)
			{
				RequestSellCard(units);
			}
		});
	}

	void RequestSellCard(List<UnitModel.Param> units)
	{
		var sendParam = new DeckSellCardSendParam();
		sendParam.SetUcIds(units);

		UIManager.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request<DeckSellCardSendParam, DeckSellCardModel>(DeckSellCardModel.URL, sendParam, ret =>
		{
			switch (ret.Error)
			{
				case App.Network.Error.None:
					UIManager.I.CommonUI.FrontalCollider = false;
					GlobalDataManager.I.m_Player.stockCards = ret.result.cards;
					GlobalDataManager.I.m_Player.decks = ret.result.decks;
					GlobalDataManager.I.m_Player.RefreshDecks();
					GlobalDataManager.I.m_Player.status.gold = ret.result.money;
					OutGameManager.I.Menu.RefreshTopMenu();
					m_LabelTotalPrice.text = ret.result.sell.ToString("#,0");

					SoundManager.I.Play(SoundManager.SE.sell, false);

					string message = string.Format("{0}ゴールド\nで売却しました。", ret.result.sell);
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, s =>
					{
						base.Close(true);
					});
					break;
				default:
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
					{
						if (s == Dialog.Result.Yes)
						{
							RequestSellCard(units);
						}
						else
						{
							UIManager.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		});
	}

	protected override ConfigModel.Param.SortType SortType
	{
		get { return GlobalDataManager.I.m_CommonSaveData.sort.unitSellType; }
		set { GlobalDataManager.I.m_CommonSaveData.sort.unitSellType = value; }
	}

	protected override ConfigModel.Param.SortOrder SortOrder
	{
		get { return GlobalDataManager.I.m_CommonSaveData.sort.unitSellOrder; }
		set { GlobalDataManager.I.m_CommonSaveData.sort.unitSellOrder = value; }
	}
}
