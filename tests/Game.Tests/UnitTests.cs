// A unit's detail (ajax/deck/usercarddetail), the unit sell list that the inn opens
// (ajax/deck/sellcard; a party's unit is not for sale) and a citizen's evolution (ajax/city/evolution,
// the CharaEvolu screen).
extern alias server;

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ServerCard = server::GameServer.Card;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class UnitTests
{
	/// <summary>
	/// Master id of the card that the sale test adds to the server's player; the list shows it as
	/// "Axeman" and it sells for 200 gold.
	/// </summary>
	const int Axeman = 10300000;

	/// <summary>
	/// Opens the inn, taps the given button, then reads the list from the inn's private field by
	/// name. It waits until the inn reports the given state and the list's m_OverAll object is
	/// hidden, so callers never tap the list before both hold.
	/// </summary>
	static T OpenList<T>(GameWorld game, string button, UI_Inn.State state, string field) where T : UI_UnitSelectList
	{
		UI_Inn inn = InnWorld.OpenInn(game);
		game.Tap(button, "UI_Inn.OnButton");
		T list = GameWorld.Field<T>(inn, field);
		Assert.True(game.Until(() => InnWorld.At(game, state) && !GameWorld.Field<GameObject>(list, "m_OverAll").activeSelf), "the list");
		return list;
	}

	// a tap on a unit of the list: its press, then its release where it was pressed
	static void TapUnit(GameWorld game, UI_UnitListItem item)
	{
		game.Press(item, "Button", "OnPressButton");
		game.Press(item, "Button", "OnReleaseButton");
	}

	[Fact]
	public void AUnitTappedInThePartyEditShowsItsDetailFromTheServer()
	{
		using (GameWorld game = new GameWorld())
		{
			InnWorld.Guest(game);
			UI_UnitEditList list = OpenList<UI_UnitEditList>(game, "Button (CardEdit) Inn", UI_Inn.State.InnCardEdit, "m_InnUnitEditList");
			UnitModel.Param brawler = list.StockUnits.Single(u => u.Name == "Brawler");
			// Before any tap the card has no valid detail, so the later wait proves that the
			// detail comes from the server because of the tap.
			Assert.False(brawler.Card.IsValidDetail());

			// The tap on a stock unit opens the list's UI_UnitMenu, and the pressed unit's name
			// shows there. A press on the menu's own copy of the unit item then opens
			// UI_UnitDetail.
			TapUnit(game, list.StockUnitListItems.Single(i => i.m_Unit == brawler));
			UI_UnitMenu menu = GameWorld.Field<UI_UnitMenu>(list, "m_UnitMenu");
			Assert.Equal("Brawler", GameWorld.Field<UILabel>(menu, "m_NameLabel").text);
			UI_UnitListItem shadow = GameWorld.Field<UI_UnitListItem>(menu, "m_UnitListItem");
			game.Press(shadow, "Button", "OnPressButton");
			game.Press(shadow, "Button");

			UI_UnitDetail detail = game.Find<UI_UnitDetail>();
			// The detail request is asynchronous, so the test polls until the card holds it; only
			// then are the description and skill labels filled.
			Assert.True(game.Until(() => brawler.Card.IsValidDetail()), "the card's detail");
			Assert.Same(brawler, detail.m_Unit);
			Assert.Equal("Brawler of the party.", brawler.Card.desc);
			UI_UnitDetailSkillWindow skills = GameWorld.Field<UI_UnitDetailSkillWindow>(detail, "m_SkillWindow");
			Assert.Equal("Courage", GameWorld.Field<UILabel>(skills, "leaderSkillName").text);
			Assert.Equal("Brawler Strike", GameWorld.Field<UILabel>(skills, "actionSkillName1").text);

			// OK hides the detail's game object; it is still found through the same reference
			// afterwards.
			game.Press(detail, "Button OK");
			Assert.False(detail.gameObject.activeSelf);
		}
	}

	[Fact]
	public void AUnitDroppedIntoTheSellListIsSoldForGold()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerCard axeman = null;
			// The callback keeps the server card that was added, so the test can check later that
			// its ucId has left the cards, the decks and the client's stock.
			ServerPlayer player = InnWorld.Guest(game, p => axeman = game.Server.State.AddCard(p, Axeman));
			UI_UnitSellList list = OpenList<UI_UnitSellList>(game, "Button (Sell) Inn", UI_Inn.State.InnUnitSell, "m_InnUnitSellList");
			// At opening every sell slot is empty.
			Assert.All(list.SelectUnits, u => Assert.Null(u));

			// Only an active item named Axeman is taken, and it is dropped on the slot object
			// "Empty0".
			InnWorld.Drop(game, list, list.StockUnitListItems.First(i => i.gameObject.activeSelf && i.m_Unit.Name == "Axeman"), "Empty0");
			game.Press(list, "Button Decide");
			Assert.Equal("Axeman\nを売却しますか？", game.Dialog());
			game.Answer("Yes");
			Assert.Equal("200ゴールド\nで売却しました。", game.Dialog());
			game.Answer("OK");

			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnTop)), "back at the inn's top");
			Assert.DoesNotContain(axeman, player.cards);
			// A sold card must also leave every deck's units, not only the card list.
			Assert.All(player.decks, d => Assert.DoesNotContain(d.units, u => u.ucId == axeman.ucId));
			// The guest starts with 5000 gold, as the unsold test below shows; the Axeman adds
			// 200, so 5000 + 200 = 5200 on both the server and the client.
			Assert.Equal(5200, player.status.money);
			Assert.Equal(5200, GameWorld.Player.status.gold);
			Assert.DoesNotContain(GameWorld.Player.stockCards, c => c.ucId == axeman.ucId);
			// opened again: no total of the last sale
			game.Tap("Button (Sell) Inn", "UI_Inn.OnButton");
			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnUnitSell)), "the list again");
			// A reopened list shows an empty total rather than the 200 of the sale just made.
			Assert.Equal("", GameWorld.Field<UILabel>(list, "m_LabelTotalPrice").text);
		}
	}

	[Fact]
	public void APartysUnitCannotBeChosenForSaleAndNothingChosenSellsNothing()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = InnWorld.Guest(game);
			UI_UnitSellList list = OpenList<UI_UnitSellList>(game, "Button (Sell) Inn", UI_Inn.State.InnUnitSell, "m_InnUnitSellList");

			// Hero is in the party, so the drop is refused and every slot stays null.
			InnWorld.Drop(game, list, list.StockUnitListItems.First(i => i.gameObject.activeSelf && i.m_Unit.Name == "Hero"), "Empty0");
			Assert.All(list.SelectUnits, u => Assert.Null(u));
			// Decide with nothing chosen still goes back to the top, but the server keeps its 3
			// cards and 5000 gold.
			game.Press(list, "Button Decide");

			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnTop)), "back at the inn's top");
			Assert.Equal(3, player.cards.Count);
			Assert.Equal(5000, player.status.money);
		}
	}

	[Fact]
	public void TheAwakenedCitizensEvolutionPlaysUntilATapTakesThePlayerBackToTheTown()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerCard card = null;
			game.OpenTown(p =>
			{
				// The second server card is the citizen under test. Before the town opens, its
				// love is filled to its max, all five talk event statuses are set to 2 and one
				// item 200020 is added; the test relies on this state for the gift menu's OK to
				// start the evolution.
				card = p.cards[1];
				card.love = card.loveMax;
				card.talkEventName0Status = card.talkEventName1Status = card.talkEventName2Status = card.talkEventName3Status = card.talkEventName4Status = 2;
				game.Server.State.AddItem(p, 200020, 1);
			});
			// The walking citizen is found through the town's private walkCharas list by the
			// card's ucId; Single fails unless exactly one citizen matches.
			TownCharacter citizen = GameWorld.Field<List<TownCharacter>>(TownWorld.Town, "walkCharas").Single(c => c.Card.ucId == card.ucId);
			citizen.OnSelectPlayer();
			game.Press(TownWorld.Town.GiftMenu, "Button", "OnButtonOK");

			UI_CharaEvolu evolu = null;
			// The wait gets 900 as its limit. It holds only once UI_CharaEvolu exists and its
			// evoluActing field is set.
			Assert.True(game.Until(() => (evolu = game.Find<UI_CharaEvolu>()) != null && GameWorld.Field<UI_CharaEvoluActing>(evolu, "evoluActing") != null, 900), "the evolution plays");
			Assert.Equal(1, card.awakeFlag);
			// The awake flag must be 1 both on the server card and on the client's stock copy.
			Assert.Equal(1, GameWorld.Player.stockCards.Single(c => c.ucId == card.ucId).awakeFlag);

			// A short tap anywhere ends the evolution; the wait then needs the town scene and no
			// UI_CharaEvolu left.
			Gesture.RaiseShortTap(Vector2.zero);
			Assert.True(game.Until(() => Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Town && game.Find<UI_CharaEvolu>() == null), "back in the town");
		}
	}
}
