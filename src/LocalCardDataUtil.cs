/*
 * Keeps the card details (skills, texts) that have already come from the server on the device,
 * so that the deck's cards have them without asking again. Load reads the saved details, then
 * SetupDeckAllCards links each deck unit to its card and weapon and gives a card without details
 * the saved ones of the same user card, and CacheDeckAllCards saves the details of every deck card
 * that has them.
 */
using System.Collections;
using System.Collections.Generic;

public static class LocalCardDataUtil
{
	/// <summary>
	/// One saved detail, under the user card id it belongs to.
	/// </summary>
	public class Entry
	{
		public string ucId = string.Empty;
		public DeckUserCardDetailModel.CardDetail detail = new DeckUserCardDetailModel.CardDetail();
	}

	private static Dictionary<string, DeckUserCardDetailModel.CardDetail> s_Details = new Dictionary<string, DeckUserCardDetailModel.CardDetail>();

	// 端末に保存したカード詳細を読む
	public static IEnumerator Load()
	{
		s_Details.Clear();
		foreach (var entry in SaveData.GetData<List<Entry>>(SaveData.Key.LocalCardData))
		{
			if (entry != null && entry.detail != null)
			{
				s_Details[entry.ucId] = entry.detail;
			}
		}
		yield break;
	}

	// デッキのユニットにカードと武器を紐付け、詳細のないカードに保存済みの詳細を戻す
	public static IEnumerator SetupDeckAllCards(PlayerModel.Param player)
	{
		player.RefreshDecks();
		foreach (var deck in player.decks)
		{
			foreach (var unit in deck.units)
			{
				DeckUserCardDetailModel.CardDetail detail;
				if (unit.Card != null && !unit.Card.IsValidDetail()
					&& s_Details.TryGetValue(unit.Card.ucId, out detail) && detail.cId == unit.Card.cId)
				{
					unit.Card += detail;
				}
			}
		}
		yield break;
	}

	// デッキのカードの詳細を端末に保存する
	public static IEnumerator CacheDeckAllCards()
	{
		foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
		{
			foreach (var unit in deck.units)
			{
				if (unit.Card != null && unit.Card.IsValidDetail())
				{
					s_Details[unit.Card.ucId] = ToDetail(unit.Card);
				}
			}
		}

		var entries = new List<Entry>();
		foreach (var pair in s_Details)
		{
			entries.Add(new Entry { ucId = pair.Key, detail = pair.Value });
		}
		SaveData.SetData(SaveData.Key.LocalCardData, entries);
		SaveData.Save();
		yield break;
	}

	// CardModel.Param + CardDetail の逆: the detail part of a card
	private static DeckUserCardDetailModel.CardDetail ToDetail(CardModel.Param c)
	{
		var t = new DeckUserCardDetailModel.CardDetail();
		t.cId = c.cId;
		t.text = c.desc;
		t.cvName = c.cvName;
		t.lsId = c.lsId;
		t.lsName = c.lsName;
		t.lsDesc = c.lsDesc;
		t.lsNum1 = c.lsNum1;
		t.lsNum2 = c.lsNum2;
		t.lsNum3 = c.lsNum3;
		t.lsNum4 = c.lsNum4;
		t.asId1 = c.asId1;
		t.asDesc1 = c.asDesc1;
		t.asSp1 = c.asSp1;
		t.asRange1 = c.asRange1;
		t.asCancel1 = c.asCancel1;
		t.asRecast1 = c.asRecast1;
		t.asHitFlg1 = c.asHitFlg1;
		t.asId2 = c.asId2;
		t.asDesc2 = c.asDesc2;
		t.asSp2 = c.asSp2;
		t.asRange2 = c.asRange2;
		t.asCancel2 = c.asCancel2;
		t.asRecast2 = c.asRecast2;
		t.asHitFlg2 = c.asHitFlg2;
		return t;
	}
}
