// The inn's party edit (ajax/deck/updatedeck) and the rules of the party list: a unit
// dropped into a slot joins the party, the leader stays, the cost limit holds, a cancelled edit
// keeps the old party, the stock is sorted as chosen.
extern alias server;

using System.Linq;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

/// <summary>
/// The Engine is shared static state, so this collection keeps these tests from running alongside
/// other engine tests.
/// </summary>
[Collection("Engine")]
public class InnTests
{
	/// <summary>
	/// This is the card id that the seeds add to the server player as a fourth unit, named Axeman.
	/// </summary>
	const int Axeman = 10300000;

	// the party edit of the inn, opened with its button, once its list has come in
	static UI_UnitEditList OpenPartyEdit(GameWorld game)
	{
		InnWorld.OpenInn(game);
		game.Tap("Button (CardEdit) Inn", "UI_Inn.OnButton");
		// The party edit counts as ready once the inn is in InnCardEdit and the list's m_OverAll
		// overlay has gone.
		Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnCardEdit) && game.Find<UI_UnitEditList>() != null
			&& !GameWorld.Field<GameObject>(game.Find<UI_UnitEditList>(), "m_OverAll").activeSelf), "the party edit");
		return game.Find<UI_UnitEditList>();
	}

	static UI_UnitListItem Stock(UI_UnitSelectList list, string name)
	{
		// Only active items count; First throws if no such unit is shown.
		return list.StockUnitListItems.First(i => i.gameObject.activeSelf && i.m_Unit.Name == name);
	}

	static string[] Party(UI_UnitSelectList list)
	{
		// Empty slots map to null, so the arrays compare slot by slot, gaps included.
		return list.SelectUnits.Select(u => u == null ? null : u.Name).ToArray();
	}

	static string[] ServerParty(ServerPlayer player)
	{
		// Only members with an odrNo of 0 or more count, ordered by odrNo, so units in the deck
		// with a negative odrNo are left out.
		return player.decks[0].units.Where(u => u.odrNo >= 0).OrderBy(u => u.odrNo).Select(u => player.FindCard(u.ucId).name).ToArray();
	}

	[Fact]
	public void AUnitDroppedIntoTheEmptySlotJoinsThePartyWhenTheEditIsDecided()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = InnWorld.Guest(game, p => game.Server.State.AddCard(p, Axeman));
			UI_UnitEditList list = OpenPartyEdit(game);
			// The signed-in player starts with three members and an empty fourth slot.
			Assert.Equal(new[] { "Hero", "Brawler", "Archer", null }, Party(list));

			// Empty3 is the name of the fourth slot (index 3), which the drop finds under the
			// finger.
			InnWorld.Drop(game, list, Stock(list, "Axeman"), "Empty3");
			Assert.Equal(new[] { "Hero", "Brawler", "Archer", "Axeman" }, Party(list));
			// With Axeman the total cost is 18, which is above the 16 limit used in the cost test.
			Assert.Equal("18", GameWorld.Field<UILabel>(list, "m_LabelTotalCost").text);
			game.Press(list, "Button Decide");

			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnTop)), "back at the inn's top");
			Assert.Equal(new[] { "Hero", "Brawler", "Archer", "Axeman" }, ServerParty(player));
			// The server's deck and the client's current deck both hold the new party in slot
			// order.
			Assert.Equal(new[] { "Hero", "Brawler", "Archer", "Axeman" }, GameWorld.Player.CurrentDeck.HandUnits.Select(u => u.Name));
			// the inn's characters stand there, out of any battle: none is down
			Assert.All(Object.FindObjectsOfType<Player>(), p => Assert.True(p.IsAlive()));
		}
	}

	[Fact]
	public void TheLeaderCannotBeTakenOutOfThePartyButAnotherMemberCan()
	{
		using (GameWorld game = new GameWorld())
		{
			InnWorld.Guest(game);
			UI_UnitEditList list = OpenPartyEdit(game);

			// Dropping the leader onto the stock window changes nothing; dropping Brawler removes
			// him and Archer moves up into slot 1.
			InnWorld.Drop(game, list, list.SelectUnitListItems[0], "StockUnitWindow");
			Assert.Equal(new[] { "Hero", "Brawler", "Archer", null }, Party(list));
			InnWorld.Drop(game, list, list.SelectUnitListItems[1], "StockUnitWindow");
			Assert.Equal(new[] { "Hero", "Archer", null, null }, Party(list));
		}
	}

	[Fact]
	public void APartyOverTheCostLimitCannotBeDecidedAndIsDroppedOnCancel()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = InnWorld.Guest(game, p => { game.Server.State.AddCard(p, Axeman); p.status.maxCost = 16; });
			UI_UnitEditList list = OpenPartyEdit(game);
			// The three-member party fits within maxCost 16, so OK starts enabled.
			Assert.True(list.m_ButtonOK.isEnabled);

			InnWorld.Drop(game, list, Stock(list, "Axeman"), "Empty3");
			// Adding Axeman raises the total to 18, which is over 16, so OK is disabled.
			Assert.False(list.m_ButtonOK.isEnabled);
			game.Press(list, "Button Cancel");
			// Cancelling an over-cost party asks INN_DECK_COSTOVER_BACK; Yes leaves the edit
			// without saving.
			Assert.Equal("INN_DECK_COSTOVER_BACK", game.Dialog());
			game.Answer("Yes");

			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnTop)), "back at the inn's top");
			Assert.Equal(new[] { "Hero", "Brawler", "Archer" }, ServerParty(player));
			Assert.Equal(3, GameWorld.Player.CurrentDeck.HandUnits.Count);
		}
	}

	[Fact]
	public void AChangedPartyCancelledWithoutKeepingStaysAsItWas()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = InnWorld.Guest(game, p => game.Server.State.AddCard(p, Axeman));
			UI_UnitEditList list = OpenPartyEdit(game);

			InnWorld.Drop(game, list, Stock(list, "Axeman"), "Empty3");
			game.Press(list, "Button Cancel");
			// Cancelling a changed party asks INN_DECK_CHANGE_CONFIRM; No discards the change, so
			// the server keeps three members.
			Assert.Equal("INN_DECK_CHANGE_CONFIRM", game.Dialog());
			game.Answer("No");

			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnTop)), "back at the inn's top");
			Assert.Equal(new[] { "Hero", "Brawler", "Archer" }, ServerParty(player));
		}
	}

	[Fact]
	public void TheStockIsSortedByTheChosenKeyAndOrder()
	{
		using (GameWorld game = new GameWorld())
		{
			InnWorld.Guest(game, p => game.Server.State.AddCard(p, Axeman));
			UI_UnitEditList list = OpenPartyEdit(game);
			// Before sorting, the stock lists the three members first and then Axeman.
			Assert.Equal(new[] { "Hero", "Brawler", "Archer", "Axeman" }, list.StockUnitListItems.Take(4).Select(i => i.m_Unit.Name));

			// The sort list is opened by Rotation; HP and Desc take effect only on OK.
			game.Press(list, "Button Rotation");
			UI_UnitSortList sort = game.Find<UI_UnitSortList>();
			game.Press(sort, "Button Sort HP");
			game.Press(sort, "Button Order Desc");
			game.Press(sort, "Button OK");

			// HP: Axeman 550, Hero 500, Brawler 450, Archer 420
			Assert.Equal(new[] { "Axeman", "Hero", "Brawler", "Archer" }, list.StockUnitListItems.Take(4).Select(i => i.m_Unit.Name));
			// The chosen key is stored in the common save data's sort settings.
			Assert.Equal(ConfigModel.Param.SortType.HP, Singleton<GlobalDataManager>.I.m_CommonSaveData.sort.unitEditType);
		}
	}
}
