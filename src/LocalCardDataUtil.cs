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
	private static DeckUserCardDetailModel.CardDetail ToDetail(CardModel.Param card)
	{
		var detail = new DeckUserCardDetailModel.CardDetail();
		detail.cId = card.cId;
		detail.text = card.desc;
		detail.cvName = card.cvName;
		detail.lsId = card.lsId;
		detail.lsName = card.lsName;
		detail.lsDesc = card.lsDesc;
		detail.lsNum1 = card.lsNum1;
		detail.lsNum2 = card.lsNum2;
		detail.lsNum3 = card.lsNum3;
		detail.lsNum4 = card.lsNum4;
		detail.asId1 = card.asId1;
		detail.asDesc1 = card.asDesc1;
		detail.asSp1 = card.asSp1;
		detail.asRange1 = card.asRange1;
		detail.asCancel1 = card.asCancel1;
		detail.asRecast1 = card.asRecast1;
		detail.asHitFlg1 = card.asHitFlg1;
		detail.asId2 = card.asId2;
		detail.asDesc2 = card.asDesc2;
		detail.asSp2 = card.asSp2;
		detail.asRange2 = card.asRange2;
		detail.asCancel2 = card.asCancel2;
		detail.asRecast2 = card.asRecast2;
		detail.asHitFlg2 = card.asHitFlg2;
		return detail;
	}
}
