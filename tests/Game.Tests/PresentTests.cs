// The present box, opened from the menu: one present received puts its crystals into the
// status; receiving them all adds the card present to the stock and to every deck.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PresentTests
{
	static UI_Present OpenPresents(GameWorld game, int count)
	{
		game.Tap("Button Present", "UI_Menu.OnButtonPresent");
		// The box counts as open only when exactly count present items are listed, so callers pass
		// the number of presents they set up.
		Assert.True(game.Until(() => Object.FindObjectsOfType<UI_PresentListItem>().Length == count), "the presents are listed");
		return game.Find<UI_Present>();
	}

	[Fact]
	public void AReceivedPresentPutsItsCrystalsIntoTheStatus()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper(setup: p => game.Server.State.AddPresent(p, 5, "10", "10 Crystals"));
			UI_Present box = OpenPresents(game, 1);
			UI_PresentListItem present = game.Find<UI_PresentListItem>();
			// The list item's title is the last string given to AddPresent.
			Assert.Equal("10 Crystals", GameWorld.Field<UILabel>(present, "m_LabelTitle").text);

			game.Press(present, "Button Get");
			game.Answer("OK");
			// Once received, the item leaves the list and the box's not-found label shows.
			Assert.True(game.Until(() => game.Find<UI_PresentListItem>() == null && GameWorld.Field<UILabel>(box, "m_LabelNotFound").gameObject.activeSelf), "the box is empty");
			// 110 is what the test expects once the present's 10 crystals are added; the server's
			// presents are then empty and the client's presentNum is 0.
			Assert.Equal(110, game.On(() => player.status.crystal));
			Assert.Empty(game.On(() => player.presents));
			Assert.Equal(110, GlobalDataManager.I.m_Player.status.crystal);
			Assert.Equal(0, GlobalDataManager.I.m_Player.status.presentNum);
		}
	}

	[Fact]
	public void ReceivingAllPresentsAddsTheCardToTheStockAndEveryDeck()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper(setup: p => {
				game.Server.State.AddPresent(p, 2, "1000", "1000 Gold");
				game.Server.State.AddPresent(p, 1, "10400000", "Lancer");
			});
			// The stock card count is taken before the box opens, so the Lancer present can be
			// checked as exactly one more card.
			int cards = GlobalDataManager.I.m_Player.stockCards.Count;
			UI_Present box = OpenPresents(game, 2);
			game.Press(box, "Button Receive All");
			game.Answer("Yes");
			game.Answer("OK");
			Assert.True(game.Until(() => game.Find<UI_PresentListItem>() == null));

			Assert.Equal(6000, game.On(() => player.status.money));
			Assert.Equal(cards + 1, GlobalDataManager.I.m_Player.stockCards.Count);
			// The card is looked up by the same id, 10400000, that was given to its present.
			CardModel.Param lancer = GlobalDataManager.I.m_Player.stockCards.Find(c => c.cId == 10400000);
			Assert.NotNull(lancer);
			foreach (DeckModel.Param deck in GlobalDataManager.I.m_Player.decks)
			{
				// Each deck must hold a unit whose card is that object or shares its ucId; with no
				// decks, the loop asserts nothing.
				Assert.Contains(deck.units, u => u.Card == lancer || (u.Card != null && u.Card.ucId == lancer.ucId));
			}
		}
	}
}
