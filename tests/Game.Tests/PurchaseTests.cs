// Buying crystals in the crystal store (opened from the gacha screen): the product list,
// the purchase check, then the phone's store, whose stand-in answers unpaid, so the store closes
// and nothing is added; only the store's paid answer (driven here, by the test) adds the pack; with
// the parental lock on, a wrong password stops the purchase before the store.
extern alias server;

using System;
using UnityEngine;
using Xunit;
using Master = server::GameServer.Master;
using Object = UnityEngine.Object;

[Collection("Engine")]
public class PurchaseTests
{
	// the crystal store as the gacha screen's purchase button opens it, its products listed
	internal static UI_Purchase OpenStore(GameWorld game, bool listed = true)
	{
		game.Tap("Button (btn_bottom_gacha)", "UI_Menu.OnButton");
		Assert.True(game.Until(() => game.Find<UI_GachaCharaCrystal>() != null), "the gacha screen");
		game.Press(game.Find<UI_Gacha>(), "Button Purchase");
		if (listed) Assert.True(game.Until(() => Object.FindObjectsOfType<UI_PurchaseListItem>().Length == Master.PurchaseItems.Count), "the products");
		return game.Find<UI_Purchase>();
	}

	static UI_PurchaseListItem Product(string name)
	{
		return Array.Find(Object.FindObjectsOfType<UI_PurchaseListItem>(), p => p.m_Info.name == name);
	}

	[Fact]
	public void BuyingCrystalsEndsUnpaid()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper(setup: p => p.info.birthday = "1990-04-01");
			UI_Purchase store = OpenStore(game);
			Assert.Null(game.Find<UI_InputBirthday>());
			UI_PurchaseListItem pack = Product("10 Crystals");
			Assert.Equal("¥1036", GameWorld.Field<UILabel>(pack, "m_LabelPrice").text);

			game.Press(pack, "Button Buy");
			Assert.True(game.Until(() => store == null), "the store closes");
			Assert.Equal(player.token, NetworkNative.SidToken);
			Assert.Equal(100, GlobalDataManager.I.m_Player.status.crystal);
			Assert.Equal(100, game.On(() => player.status.crystal));
			Assert.False(UIManager.I.CommonUI.FrontalCollider);
		}
	}

	[Fact]
	public void ThePaidAnswerOfTheStoreAddsThePacksCrystals()
	{
		using (GameWorld game = new GameWorld())
		{
			game.Shopper(setup: p => p.info.birthday = "1990-04-01");
			UI_Purchase store = OpenStore(game);
			// the phone's store answers a paid purchase of the pack (only a test plays this answer)
			Singleton<ShopReceiver>.I.buyItem("crystal_010");
			Assert.True(game.Until(() => store == null), "the store closes");
			Assert.Equal(110, GlobalDataManager.I.m_Player.status.crystal);
		}
	}

	[Fact]
	public void AWrongParentalPasswordStopsThePurchaseBeforeTheStore()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper(setup: p => { p.info.birthday = "1990-04-01"; p.info.parentPass = 1; p.parentPassword = "1234"; });
			UI_Purchase store = OpenStore(game);
			game.Press(Product("10 Crystals"), "Button Buy");
			UI_ParentalLock lockScreen = game.Find<UI_ParentalLock>();
			Assert.NotNull(lockScreen);
			GameWorld.Field<UIInput>(lockScreen, "m_InputPasswordAuth").value = "0000";
			game.Press(lockScreen, "Button OK Auth");
			Assert.Contains(((int)App.Network.Error.ERR_GOLD_SAFETY_LOCK_PASSWORD_IS_NOT_VALID).ToString("D8"), game.Dialog());
			game.Answer("OK");
			Assert.True(game.Until(() => store == null), "the store closes");
			Assert.NotEqual(player.token, NetworkNative.SidToken);
		}
	}
}
