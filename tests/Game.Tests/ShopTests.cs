// The item shop, opened from the pouch's other items as the player opens it: an item
// bought with crystals goes into the pouch; an item dearer than the crystals left offers the
// crystal store instead.
extern alias server;

using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using Master = server::GameServer.Master;

[Collection("Engine")]
public class ShopTests
{
	// the item shop, opened from the pouch's other items, its rows made
	static UI_ItemShop OpenShop(GameWorld game)
	{
		game.Tap("Button Pouch", "UI_Menu.OnButtonPouch");
		game.Press(game.Find<UI_ItemList>(), "Button Others");
		game.Press(game.Find<UI_OtherItemList>(), "Button Items");
		// Waits for one row per shop entry in the master data, so Buy can find its row among them.
		Assert.True(game.Until(() => Object.FindObjectsOfType<UI_ItemShopListItem>().Length == Master.Shop.Count), "the shop's rows");
		return game.Find<UI_ItemShop>();
	}

	static void Buy(GameWorld game, string name)
	{
		// A name missing from the shop leaves row null, and the next line then fails.
		UI_ItemShopListItem row = Array.Find(Object.FindObjectsOfType<UI_ItemShopListItem>(), r => r.m_Info.iName == name);
		// Buy checks that the shown price is 5. The crystal sums in both tests depend on that
		// price.
		Assert.Equal("5", GameWorld.Field<UILabel>(row, "m_LabelPrice").text);
		game.Press(row, "Button BG");
		game.Answer("Yes");
	}

	[Fact]
	public void AnItemBoughtWithCrystalsGoesIntoThePouch()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper(crystal: 12);
			UI_ItemShop shop = OpenShop(game);
			Buy(game, "Red Rune");
			game.Answer("OK");
			// Unity's == treats a destroyed object as null, so this holds once the shop has been
			// destroyed.
			Assert.True(shop == null, "the shop closes");
			// 12 crystals less the price of 5 leaves 7. The count is checked on the server here
			// and in the client's copy two lines below.
			Assert.Equal(7, game.On(() => player.status.crystal));
			Assert.Equal(1, game.On(() => player.items.Find(i => i.iId == Master.RedRuneItemId).num));
			Assert.Equal(7, GlobalDataManager.I.m_Player.status.crystal);

			game.Press(game.Find<UI_ItemList>(), "Button Back");
			game.Tap("Button Pouch", "UI_Menu.OnButtonPouch");
			// Waits until the pouch's rune list has been rebuilt with seven rows.
			Assert.True(game.Until(() => game.Find<UI_RuneListRow>() != null && GameWorld.Field<System.Collections.Generic.List<UI_RuneListRow>>(game.Find<UI_RuneList>(), "m_RuneListRows").Count == 7));
			Assert.Equal("×1", GameWorld.Field<System.Collections.Generic.List<UILabel>>(GameWorld.Field<System.Collections.Generic.List<UI_RuneListRow>>(game.Find<UI_RuneList>(), "m_RuneListRows")[0], "m_LabelNums")[0].text);
		}
	}

	[Fact]
	public void AnItemDearerThanTheCrystalsLeftOffersTheCrystalStore()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper(crystal: 3);
			OpenShop(game);
			Buy(game, "Red Rune");
			// Three crystals are fewer than the price of 5, so the second Yes goes to the crystal
			// store. Nothing is spent, and Find returns null because no rune was added.
			game.Answer("Yes");
			Assert.True(game.Until(() => game.Find<UI_Purchase>() != null), "the crystal store opens");
			Assert.Equal(3, game.On(() => player.status.crystal));
			Assert.Null(game.On(() => player.items.Find(i => i.iId == Master.RedRuneItemId)));
		}
	}
}
