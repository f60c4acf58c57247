// The weapons (equip ajax/deck/updateequipment; the weapon shop's enhance
// getcompoweapondata/compoweapon, evolve evolveweapon, sell sellweapon) and their
// rules: the equip list holds the unit's weapon type, a weapon moves from the unit that holds it
// after a yes, the level, gold and rune checks, an equipped weapon is not sold.
extern alias server;

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;
using ServerWeapon = server::GameServer.Weapon;

/// <summary>
/// Tests in the Engine collection never run in parallel with each other, which they need because
/// they share statics such as GameWorld.Player and Singleton&lt;OutGameManager&gt;.
/// </summary>
[Collection("Engine")]
public class WeaponTests
{
	/// <summary>
	/// Master weapon ids. The evolution test expects KnightSword + 1 as the evolved form, and
	/// ShortSword + 2 stands for a weapon with no further step.
	/// </summary>
	const int KnightSword = 1010011, ShortSword = 1010001, LongBow = 1050011;

	// the weapon shop's screen (Enhance, Evolution or Sell) of the inn, opened with its buttons
	static UI_WeaponEditList OpenShop(GameWorld game, string screen, UI_Inn.State state, string list)
	{
		// The inn is opened first, then the weapon shop, and the test waits for WeaponTop before
		// tapping the screen's button. The button name is built from the screen: "Enhance" gives
		// "Button (Enhance) WeaponTop". The list comes from the inn's field named by the caller.
		UI_Inn inn = InnWorld.OpenInn(game);
		game.Tap("Button (btn_town_buki)", "UI_Inn.OnButton");
		Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.WeaponTop)), "the weapon shop");
		game.Tap("Button (" + screen + ") WeaponTop", "UI_Inn.OnButton");
		Assert.True(game.Until(() => InnWorld.At(game, state)), "the shop's " + screen);
		return GameWorld.Field<UI_WeaponEditList>(inn, list);
	}

	static List<UI_WeaponEditListItem> Items(UI_WeaponEditList list)
	{
		// The list's items are read from its private field, so they reflect what the list has
		// built so far.
		return GameWorld.Field<List<UI_WeaponEditListItem>>(list, "m_WeaponListItems");
	}

	// the player taps the weapon in the list and decides
	static void Choose(GameWorld game, UI_WeaponEditList list, ServerWeapon weapon)
	{
		// The item is matched by uwId rather than by name, because a player may hold two weapons
		// of the same kind; Single fails unless exactly one item matches.
		game.Press(Items(list).Single(i => i.m_Weapon.uwId == weapon.uwId), "Button");
		game.Press(list, "Button Decide");
	}

	// the weapon's detail (enhance or evolution) with its OK pressed; then the dialog's text
	static string PressDetailOK(GameWorld game)
	{
		UI_WeaponDetail detail = null;
		Assert.True(game.Until(() => (detail = game.Find<UI_WeaponDetail>()) != null), "the weapon's detail");
		// The engine is advanced by two before OK is pressed. The returned dialog text is a
		// message key or a text that the caller checks.
		Engine.Run(2);
		game.Press(detail, "Button OK");
		return game.Dialog();
	}

	// the detail's back button, once its message is answered
	static void BackFromDetail(GameWorld game)
	{
		// This answers the dialog left open by PressDetailOK, then waits until the detail is gone,
		// so the next Choose acts on the list and not on a stale detail.
		game.Answer("OK");
		game.Press(game.Find<UI_WeaponDetail>(), "Button Back");
		Assert.True(game.Until(() => game.Find<UI_WeaponDetail>() == null), "the detail closes");
	}

	static string LeaderWeapon(ServerPlayer player)
	{
		// The leader is the unit at order number 0 of the first deck.
		return player.decks[0].units.Single(u => u.odrNo == 0).uwId;
	}

	[Fact]
	public void ASwordFromTheEquipListIsGivenToTheLeader()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerWeapon sword = null;
			// A long bow is added next to the sword so the list can show that weapons of another
			// type are left out.
			ServerPlayer player = InnWorld.Guest(game, p => { sword = game.Server.State.AddWeapon(p, KnightSword); game.Server.State.AddWeapon(p, LongBow); });
			UI_Inn inn = InnWorld.OpenInn(game);
			// The weapon edit is reached from the unit bar's button, not from the weapon shop.
			game.Tap("Button Weapon Change", "UI_UnitBar.OnButton");
			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnWeaponEdit)), "the weapon edit");
			UI_WeaponEditList list = GameWorld.Field<UI_WeaponEditList>(inn, "m_InnWeaponEditList");
			Assert.True(game.Until(() => Items(list).Count > 0), "the weapons");
			// the default weapon and the swords, no bow
			Assert.Equal(new[] { "Short Sword", "Knight Sword" }, Items(list).Select(i => i.m_Weapon.name));

			// Nobody holds the sword, so the choice equips it without a confirmation.
			Choose(game, list, sword);

			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnTop)), "back at the inn's top");
			Assert.Equal(sword.uwId, LeaderWeapon(player));
			// The client's current deck must show the same change as the server's deck.
			Assert.Equal("Knight Sword", GameWorld.Player.CurrentDeck.HandLeaderUnit.Weapon.name);
		}
	}

	[Fact]
	public void AWeaponAnotherUnitHoldsIsTakenFromItAfterAYes()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerWeapon sword = null;
			server::GameServer.Unit other = null;
			ServerPlayer player = InnWorld.Guest(game, p =>
			{
				sword = game.Server.State.AddWeapon(p, KnightSword);
				// The new card lands in the first deck, and the sword is put on it so that the
				// leader must take it.
				string ucId = game.Server.State.AddCard(p, 10100000).ucId;
				other = p.decks[0].units.Single(u => u.ucId == ucId);
				other.uwId = sword.uwId;
			});
			UI_Inn inn = InnWorld.OpenInn(game);
			game.Tap("Button Weapon Change", "UI_UnitBar.OnButton");
			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnWeaponEdit)), "the weapon edit");
			UI_WeaponEditList list = GameWorld.Field<UI_WeaponEditList>(inn, "m_InnWeaponEditList");
			Assert.True(game.Until(() => Items(list).Count > 0), "the weapons");

			Choose(game, list, sword);
			// The sword is held by another unit, so the swap asks first; after Yes, that unit's
			// uwId becomes the string "0".
			Assert.Equal("WEAPON_EQUIP_CONFIRM_SWAP", game.Dialog());
			game.Answer("Yes");

			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnTop)), "back at the inn's top");
			Assert.Equal(sword.uwId, LeaderWeapon(player));
			Assert.Equal("0", other.uwId);
		}
	}

	[Fact]
	public void AWeaponIsEnhancedForGold()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerWeapon sword = null;
			ServerPlayer player = InnWorld.Guest(game, p => sword = game.Server.State.AddWeapon(p, KnightSword));
			UI_WeaponEditList list = OpenShop(game, "Enhance", UI_Inn.State.WeaponEnhance, "m_WeaponEnhanceList");

			Choose(game, list, sword);
			Assert.Equal("WEAPON_ENHANCE_CONFIRM", PressDetailOK(game));
			// The detail's next level data shows level 2 for a level 1 sword.
			Assert.Equal(2, game.Find<UI_WeaponDetail>().mNextLevelData.compoWeapon.level);
			game.Answer("Yes");
			Assert.True(game.Until(() => game.Find<UI_WeaponEnhanceResult>() != null), "the enhance plays");

			Assert.Equal(2, sword.level);
			Assert.Equal(32, sword.atk);
			// The sword goes from level 1 to 2 with attack 32, and 5000 - 300 = 4700 gold is left
			// on the server and the client.
			Assert.Equal(4700, player.status.money);
			Assert.Equal(4700, GameWorld.Player.status.gold);
			Assert.Equal(2, GameWorld.Player.stockWeapons.Single(w => w.uwId == sword.uwId).level);
			game.Press(game.Find<UI_WeaponEnhanceResult>(), "Button Cancel");
			// Cancel on the result goes back to the enhance list, not to the shop's top.
			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.WeaponEnhance)), "back at the enhance list");
		}
	}

	[Fact]
	public void TheEnhanceWantsALevelBelowTheMaxAndTheGold()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerWeapon top = null, dear = null;
			ServerPlayer player = InnWorld.Guest(game, p =>
			{
				top = game.Server.State.AddWeapon(p, ShortSword);
				// One sword is already at its level max, which gives the limit warning. The other
				// is a normal sword with only 200 gold to pay for it, which gives the gold
				// warning.
				top.level = top.levelMax;
				dear = game.Server.State.AddWeapon(p, KnightSword);
				p.status.money = 200;
			});
			UI_WeaponEditList list = OpenShop(game, "Enhance", UI_Inn.State.WeaponEnhance, "m_WeaponEnhanceList");

			Choose(game, list, top);
			Assert.Equal("WEAPON_ENHANCE_WARN_LIMIT", PressDetailOK(game));
			BackFromDetail(game);
			Choose(game, list, dear);
			Assert.Equal("WEAPON_GOLD_SHORTAGE", PressDetailOK(game));

			Assert.Equal(1, dear.level);
			// Neither warning changes anything: the level stays 1 and the gold stays 200.
			Assert.Equal(200, player.status.money);
		}
	}

	[Fact]
	public void AWeaponAtItsLevelMaxEvolvesForGoldAndRunes()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerWeapon sword = null;
			ServerPlayer player = InnWorld.Guest(game, p =>
			{
				sword = game.Server.State.AddWeapon(p, KnightSword);
				// The sword is set to its level max and given three of item 100120; this is the
				// case where the evolution goes through.
				sword.level = sword.levelMax;
				game.Server.State.AddItem(p, 100120, 3);
			});
			UI_WeaponEditList list = OpenShop(game, "Evolution", UI_Inn.State.WeaponEvolution, "m_WeaponEvolutionList");

			Choose(game, list, sword);
			Assert.Equal("WEAPON_EVOL_CONFIRM", PressDetailOK(game));
			game.Answer("Yes");
			Assert.True(game.Until(() => game.Find<UI_WeaponEvolutionResult>() != null), "the evolution plays");

			Assert.Equal(KnightSword + 1, sword.wId);
			Assert.Equal("Knight Sword+", sword.name);
			// The evolved weapon gets the next wId and the name with "+", and its level starts
			// again at 1.
			Assert.Equal(1, sword.level);
			Assert.Equal(2000, player.status.money);
			// 5000 - 3000 = 2000 gold is left. The item entry stays with 0 left rather than being
			// removed.
			Assert.Equal(0, player.items.Single().num);
			Assert.Equal(KnightSword + 1, GameWorld.Player.stockWeapons.Single(w => w.uwId == sword.uwId).wId);
			// A press on the result's background collider closes it and goes back to the evolution
			// list.
			game.Press(game.Find<UI_WeaponEvolutionResult>(), "BG Collider");
			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.WeaponEvolution)), "back at the evolution list");
		}
	}

	[Fact]
	public void TheEvolutionWantsTheLevelMaxTheRunesAndANextStep()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerWeapon young = null, runeless = null, last = null;
			ServerPlayer player = InnWorld.Guest(game, p =>
			{
				// Three failures in turn. The young sword is below its level max. The second sword
				// is at its max but has no runes. The last one gets wId ShortSword + 2, evolve 0
				// and its level max.
				young = game.Server.State.AddWeapon(p, ShortSword);
				runeless = game.Server.State.AddWeapon(p, KnightSword);
				runeless.level = runeless.levelMax;
				last = game.Server.State.AddWeapon(p, ShortSword);
				last.wId = ShortSword + 2;
				last.evolve = 0;
				last.level = last.levelMax;
			});
			UI_WeaponEditList list = OpenShop(game, "Evolution", UI_Inn.State.WeaponEvolution, "m_WeaponEvolutionList");

			Choose(game, list, young);
			Assert.Equal("WEAPON_EVOL_WARN_LESS_LV", PressDetailOK(game));
			BackFromDetail(game);
			Choose(game, list, runeless);
			Assert.Equal("WEAPON_EVOL_WARN_LESS_RUNE", PressDetailOK(game));
			BackFromDetail(game);
			Choose(game, list, last);
			Assert.Equal("WEAPON_EVOL_WARN_LIMIT", PressDetailOK(game));

			// After the three warnings the runeless sword keeps its wId and the gold stays 5000.
			Assert.Equal(KnightSword, runeless.wId);
			Assert.Equal(5000, player.status.money);
		}
	}

	[Fact]
	public void AWeaponIsSoldForGold()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerWeapon bow = null;
			// A Short Sword is added next to the bow so that the client's stock still holds one
			// weapon after the sale.
			ServerPlayer player = InnWorld.Guest(game, p => { bow = game.Server.State.AddWeapon(p, LongBow); game.Server.State.AddWeapon(p, ShortSword); });
			UI_WeaponEditList list = OpenShop(game, "Sell", UI_Inn.State.WeaponSell, "m_WeaponSellList");

			Choose(game, list, bow);
			Assert.Equal("WEAPON_SELL_CONFIRM", game.Dialog());
			game.Answer("Yes");
			// Only the start of the message is checked: the bow's name and the 150 gold.
			Assert.StartsWith("Long Bowを\n150ゴールド", game.Dialog());
			game.Answer("OK");

			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.WeaponTop)), "back at the shop's top");
			// 5000 + 150 = 5150, and the sale returns to the shop's top, not to the sell list.
			Assert.Equal(5150, player.status.money);
			Assert.DoesNotContain(player.weapons, w => w.uwId == bow.uwId);
			Assert.Equal(new[] { "Short Sword" }, GameWorld.Player.stockWeapons.Select(w => w.name));
			Assert.Equal(5150, GameWorld.Player.status.gold);
		}
	}

	[Fact]
	public void AnEquippedWeaponIsNotSold()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerWeapon sword = null;
			// The sword is put on the first unit of the first deck, so the sell list shows Hero as
			// its holder.
			ServerPlayer player = InnWorld.Guest(game, p => { sword = game.Server.State.AddWeapon(p, KnightSword); p.decks[0].units[0].uwId = sword.uwId; });
			UI_WeaponEditList list = OpenShop(game, "Sell", UI_Inn.State.WeaponSell, "m_WeaponSellList");
			Assert.Equal("Hero", Items(list).Single().m_EquipedUnit.Name);

			Choose(game, list, sword);
			Assert.Equal("WEAPON_SELL_WARN_EQUIP", game.Dialog());
			game.Answer("OK");

			// After the warning's OK the sell screen stays open at once, and the weapon and the
			// 5000 gold stay on the server.
			Assert.True(InnWorld.At(game, UI_Inn.State.WeaponSell));
			Assert.Contains(player.weapons, w => w.uwId == sword.uwId);
			Assert.Equal(5000, player.status.money);
		}
	}
}
