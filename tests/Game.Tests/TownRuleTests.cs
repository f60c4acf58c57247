// The town's rules on the client and their error paths: where a building may stand, the costs and
// carpenters checked before the server is asked, the confirmation's verdict, a building's states
// from construction to idle, a cancelled construction, and a refusal of the server.
extern alias server;

using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

/// <summary>
/// xUnit builds a new instance for each test, so every test gets a fresh world, which Dispose tears
/// down.
/// </summary>
[Collection("Engine")]
public class TownRuleTests : IDisposable
{
	readonly GameWorld game = new GameWorld();

	public void Dispose()
	{
		game.Dispose();
	}

	static TownManager Town { get { return TownWorld.Town; } }

	static PlayerModel.Param Player { get { return GameWorld.Player; } }

	/// <summary>
	/// Single throws unless the master has exactly one entry for bId.
	/// </summary>
	static BuildingModel.Param Master(int bId)
	{
		return Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Single(b => b.bId == bId);
	}

	// a mine under construction, done at completeAt
	ServerPlayer OpenTownBuildingAMine(DateTime completeAt)
	{
		// completeAt is passed as the collection time too.
		return game.OpenTown(p => p.Build(game, 18, 1, 16, 16, TownBuildingState.Constructing, completeAt, completeAt));
	}

	[Fact]
	public void ABuildingStandsOnlyOnFreeGround()
	{
		game.OpenTown();
		Assert.False(Town.IsEnablePlacement(17, 21, 2, 2));	// the Town Hall
		Assert.False(Town.IsEnablePlacement(24, 18, 2, 2));	// the rubble
		Assert.False(Town.IsEnablePlacement(16, 20, 1, 1));	// the road
		// 16,16 is the same free square the other tests build the mine on.
		Assert.True(Town.IsEnablePlacement(16, 16, 2, 2));
	}

	[Fact]
	public void GoldCrystalsAndItemsAreCheckedBeforeTheServerIsAsked()
	{
		game.OpenTown();
		Assert.True(Town.CheckBuildingMaterial(Master(18), 1));
		Assert.False(Town.CheckBuildingMaterial(Master(12), 1));	// a Rune of Power
		// Each refused check opens a dialog, which is answered before the next check; the last
		// check is not followed by one.
		game.Answer("Yes");
		Player.status.crystal = 5;
		// 5 crystals fall short of the 10 this building needs.
		Assert.False(Town.CheckBuildingMaterial(Master(1), 1));		// 10 crystals
		game.Answer("Yes");
		Player.status.gold = 100;
		Assert.False(Town.CheckBuildingMaterial(Master(18), 1));	// 500 gold
		game.Answer("Yes");
		// Level 9 does not exist for the mine, so the check fails even with enough material.
		Assert.False(Town.CheckBuildingMaterial(Master(18), 9));	// no such level
	}

	[Fact]
	public void TheConfirmationOffersToBuildOnlyWhatCanBeBuilt()
	{
		game.OpenTown();
		UI_BuildingConfirm confirm = Town.BuildingConfirmMenu;
		UIButton decide = GameWorld.Field<UIButton>(confirm, "decideButton");
		bool? result = null;
		confirm.Open(18, 1, false, r => result = r);
		Assert.True(decide.isEnabled);
		Assert.Equal(18, confirm.BuildingId);
		game.Press(confirm, "Button", "OnClickClose");
		// Close reports false to the callback and hides the menu.
		Assert.False(result);
		Assert.False(confirm.gameObject.activeSelf);

		// the Town Hall's level 2 wants player level 2
		confirm.Open(0, 2, true, r => result = r);
		Assert.False(decide.isEnabled);
		Player.status.gold = 100;
		confirm.Open(18, 1, false, r => result = r);
		// 100 gold is short of the mine's 500, so Decide is disabled.
		Assert.False(decide.isEnabled);
		Player.status.gold = 5000;
		confirm.Open(18, 1, false, r => result = r);
		game.Press(confirm, "Button", "OnClickDecide");
		Assert.True(result);

		Assert.Equal("town_building_18", UI_BuildingConfirm.GetBuildingItemSaveName(18));
		// An empty name marks a building that is not sold, here the hall, or an id not found.
		Assert.Equal(string.Empty, UI_BuildingConfirm.GetBuildingItemSaveName(0));	// not sold
		Assert.Equal(string.Empty, UI_BuildingConfirm.GetBuildingItemSaveName(999));
	}

	[Fact]
	public void ABuildingGoesFromConstructionToIdleAndWorkingCarpentersAreNotFree()
	{
		OpenTownBuildingAMine(DateTime.Now.AddSeconds(2));
		Building mine = game.Building(18);
		Assert.IsType<BuildingStateConstruction>(mine.StateContext.CurrentState);
		Assert.True(mine.isStartup);
		Assert.NotNull(mine.Character);
		// The carpenter still works on the mine, so none is free; the check opens a dialog, which
		// is answered.
		Assert.False(Town.CheckCarpentersFree());
		game.Answer("Yes");

		// Each poll sleeps 10 ms so wall-clock time reaches the completeAt set two seconds ahead
		// before the polls run out.
		Assert.True(game.Until(() => { Thread.Sleep(10); return mine.StateContext.CurrentState is BuildingStateConstructionComplete; }, 1000));
		Assert.True(Town.CheckCarpentersFree());
		game.TapBuilding(mine);
		Assert.True(game.Until(() => mine.StateContext.CurrentState is BuildingStateIdle && mine.Info.status == (int)TownBuildingState.Complete, 600));
		Assert.False(mine.isStartup);
		Assert.Equal(50, Player.status.exp);
	}

	[Fact]
	public void ACancelledConstructionGoesAndItsGoldComesBack()
	{
		// Completion is five minutes away, so the mine is still under construction when it is
		// cancelled.
		ServerPlayer player = OpenTownBuildingAMine(DateTime.Now.AddMinutes(5));
		Building mine = game.Building(18);
		game.TapBuilding(mine);
		game.Press(Town.BuildingMenu, "Button", "OnClickCancel");
		game.Answer("Yes");
		Assert.True(game.Until(() => game.Building(18) == null, 300));
		// The seeded mine was never charged, so the 500 gold refund lifts the starting 5000 to
		// 5500.
		Assert.Equal(5500, Player.status.gold);
		Assert.DoesNotContain(player.town.userCityBuildingArr, b => b.bId == 18);
	}

	[Fact]
	public void ABuildingTheServerRefusesIsNotRecorded()
	{
		ServerPlayer player = game.OpenTown();
		player.status.money = 0;		// spent elsewhere meanwhile
		ShopMenu shop = GameWorld.Field<ShopMenu>(Town.MainMenu, "shopMenu");
		game.Press(Town.MainMenu, "Button", "OnClickShop");
		game.Press(GameWorld.Field<UI_ShopCategory>(shop, "caetgoryMenu"), "Button", "OnButtonResource");
		// These runs let the shop's list and the move menu appear before they are pressed.
		Engine.Run(5);
		game.Press(shop.GetComponentInChildren<ShopBuildingList>().ItemList.Single(i => i.BuildingId == 18), "Button", "OnButtonBuild");
		game.Press(Town.BuildingConfirmMenu, "Button", "OnClickDecide");
		Engine.Run(5);
		game.Press(Town.MoveMenu, "Button", "OnClickDecide");
		Assert.True(game.Until(() => game.OpenDialog() != null, 300));
		// The refused building stays on the field with no Info record and is kept out of both
		// lists.
		Assert.Null(game.Building(18).Info);
		Assert.DoesNotContain(Player.town.userCityBuildingArr, b => b.bId == 18);
		Assert.DoesNotContain(player.town.userCityBuildingArr, b => b.bId == 18);
	}
}
