// The item pouch (runes by colour, other items), selling a rune from it and using
// a boost item, opened from the menu as the player opens them; and the sale's count rule (within
// the stock).
extern alias server;

using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Master = server::GameServer.Master;

/// <summary>
/// Being in the xUnit collection "Engine", these tests never run in parallel with the other test
/// classes marked with it.
/// </summary>
[Collection("Engine")]
public class ItemTests
{
	// the pouch as the menu's pouch button opens it, its rune rows made
	static UI_ItemList OpenPouch(GameWorld game)
	{
		game.Tap("Button Pouch", "UI_Menu.OnButtonPouch");
		// The pouch counts as ready only once exactly seven UI_RuneListRow objects exist in the
		// scene; any other count makes the wait fail with "the rune rows".
		Assert.True(game.Until(() => Object.FindObjectsOfType<UI_RuneListRow>().Length == 7), "the rune rows");
		return game.Find<UI_ItemList>();
	}

	static UI_RuneListRow RedRow(GameWorld game)
	{
		// Takes the first entry of the rune list's m_RuneListRows, read by field name; the tests
		// treat that first row as the red one, which the first test checks through its type label.
		return GameWorld.Field<List<UI_RuneListRow>>(game.Find<UI_RuneList>(), "m_RuneListRows")[0];
	}

	[Fact]
	public void ThePouchShowsTheRunesByColourAndTheOtherItems()
	{
		using (GameWorld game = new GameWorld())
		{
			game.Shopper(setup: p => { game.Server.State.AddItem(p, Master.RedRuneItemId, 3); game.Server.State.AddItem(p, Master.BoostExpItemId, 1); });
			UI_ItemList pouch = OpenPouch(game);
			UI_RuneListRow red = RedRow(game);
			Assert.Equal("赤のルーン", GameWorld.Field<UILabel>(red, "m_LabelRuneType").text);
			// The row carries several count labels; the three red runes given in setup show in the
			// first, while the second reads ×0.
			Assert.Equal("×3", GameWorld.Field<List<UILabel>>(red, "m_LabelNums")[0].text);
			Assert.Equal("×0", GameWorld.Field<List<UILabel>>(red, "m_LabelNums")[1].text);

			game.Press(pouch, "Button Others");
			Assert.True(game.Until(() => game.Find<UI_OtherItemListItem>() != null));
			// Once the other items show, the rune list is no longer found in the scene.
			Assert.Null(game.Find<UI_RuneList>());
			UI_OtherItemListItem boost = game.Find<UI_OtherItemListItem>();
			Assert.Equal(Master.BoostExpItemId, boost.GetItem().iId);
			Assert.Equal("×1", GameWorld.Field<UILabel>(boost, "m_LabelNum").text);
		}
	}

	[Fact]
	public void SellingRunesFromThePouchGivesTheirPriceInGold()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper(setup: p => game.Server.State.AddItem(p, Master.RedRuneItemId, 3));
			OpenPouch(game);
			game.Press(RedRow(game), "Button Rune0");
			UI_ItemSale sale = game.Find<UI_ItemSale>();
			Assert.Equal("Red Rune", GameWorld.Field<UILabel>(sale, "m_LabelItemName").text);
			game.Press(sale, "Button Sell Num +");
			game.Press(sale, "Button Sell Num +");
			// Two presses of the plus button count two runes for sale, and the price label reads
			// 100 for them.
			Assert.Equal("100", GameWorld.Field<UILabel>(sale, "m_LabelSalePrice").text);

			game.Press(sale, "Button Sell OK");
			game.Answer("Yes");
			Assert.Equal("売却しました。", game.Dialog());
			game.Answer("OK");
			// The server's money ends 100 above where the shopper started, matching the price
			// shown, and 3 runes less the 2 sold leave 1 in the server's items.
			Assert.Equal(5100, game.On(() => player.status.money));
			Assert.Equal(1, game.On(() => player.items.Find(i => i.iId == Master.RedRuneItemId).num));
			// GlobalDataManager's m_Player shows the same 5100 under status.gold, where the server
			// keeps it as status.money.
			Assert.Equal(5100, GlobalDataManager.I.m_Player.status.gold);
			Assert.Equal("1", GameWorld.Field<UILabel>(sale, "m_LabelStockNum").text);
			// After the sale the screen stays open, with the stock updated to 1 and the count
			// reset to 0, and the pouch row under it shows ×1 as well.
			Assert.Equal("0", GameWorld.Field<UILabel>(sale, "m_LabelSaleNum").text);
			Assert.Equal("×1", GameWorld.Field<List<UILabel>>(RedRow(game), "m_LabelNums")[0].text);
		}
	}

	[Fact]
	public void TheSaleCountStaysWithinTheStock()
	{
		using (GameWorld game = new GameWorld())
		{
			game.Shopper(setup: p => game.Server.State.AddItem(p, Master.RedRuneItemId, 1));
			OpenPouch(game);
			game.Press(RedRow(game), "Button Rune0");
			UI_ItemSale sale = game.Find<UI_ItemSale>();
			// With nothing counted, the OK button starts disabled.
			Assert.False(GameWorld.Field<UIButton>(sale, "m_ButtonSaleOK").isEnabled);
			game.Press(sale, "Button Sell Num +");
			game.Press(sale, "Button Sell Num +");
			// The count is clamped to the stock: with 1 rune, the second plus press leaves it at 1
			// and disables the plus button, while OK is now enabled.
			Assert.Equal("1", GameWorld.Field<UILabel>(sale, "m_LabelSaleNum").text);
			Assert.False(GameWorld.Field<UIButton>(sale, "m_ButtonSaleNumP").isEnabled);
			Assert.True(GameWorld.Field<UIButton>(sale, "m_ButtonSaleOK").isEnabled);
			game.Press(sale, "Button Sell Num -");
			game.Press(sale, "Button Sell Num -");
			// Likewise the minus presses stop at 0, which disables OK again.
			Assert.Equal("0", GameWorld.Field<UILabel>(sale, "m_LabelSaleNum").text);
			Assert.False(GameWorld.Field<UIButton>(sale, "m_ButtonSaleOK").isEnabled);
		}
	}

	[Fact]
	public void UsingABoostItemStartsItsBoost()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper(setup: p => game.Server.State.AddItem(p, Master.BoostExpItemId, 1));
			UI_ItemList pouch = OpenPouch(game);
			game.Press(pouch, "Button Others");
			Assert.True(game.Until(() => game.Find<UI_OtherItemListItem>() != null));
			game.Press(game.Find<UI_OtherItemListItem>(), "Button Item");
			UI_ItemUse use = game.Find<UI_ItemUse>();
			Assert.Equal("Exp Boost", GameWorld.Field<UILabel>(use, "titleLabel").text);

			game.Press(use, "Button Use");
			game.Answer("Yes");
			game.Answer("OK");
			Assert.Equal((int)Refer.BoostCategory.Type1_Exp, game.On(() => player.status.boostType));
			// The used item's entry is still found in the server's items, now with num 0.
			Assert.Equal(0, game.On(() => player.items.Find(i => i.iId == Master.BoostExpItemId).num));
			Assert.Equal((int)Refer.BoostCategory.Type1_Exp, GlobalDataManager.I.m_Player.status.boostType);
			// After use, the item screen's object is deactivated.
			Assert.False(use.gameObject.activeSelf);
		}
	}
}
