// The town's jobs, each played from the town's own menus against the server stand-in: the
// town opens; a building is bought, placed, built and finished; a carpenter is hired; a mine's gold
// is collected; a citizen is greeted, and one awakens; a friend's town, chosen from the list, is
// visited; the region grows.
extern alias server;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ServerCard = server::GameServer.Card;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class TownJobTests
{
	/// <summary>
	/// Each read goes through TownWorld.Town, the TownManager singleton, so a town rebuilt between
	/// steps is still the one seen.
	/// </summary>
	static TownManager Town { get { return TownWorld.Town; } }

	/// <summary>
	/// This is the client's copy of the status; the tests compare it with the server player's
	/// status to prove both sides agree.
	/// </summary>
	static UserStatusModel.Param Status { get { return GameWorld.Player.status; } }

	[Fact]
	public void TheTownOpensWithItsHallRubbleAndCarpenter()
	{
		using (GameWorld game = new GameWorld())
		{
			game.OpenTown();
			Assert.Equal(40, Singleton<GlobalDataManager>.I.townMaster.fieldXMax);
			Assert.Equal(0, Town.CityBases.Data.bId);
			// The ids are sorted first, so the order of Town.Buildings does not matter; the new
			// town holds only the hall and the rubble.
			Assert.Equal(new[] { 0, 23 }, Town.Buildings.Select(b => b.Data.bId).OrderBy(i => i).ToArray());
			Assert.All(Town.Buildings, b => Assert.IsType<BuildingStateIdle>(b.StateContext.CurrentState));
			Assert.Equal(100, Town.RegionPosList.Count);
			Assert.True(Town.MainMenu.gameObject.activeSelf);
			// The menu is reached by a field named in a string, so a rename in the menu class is
			// not caught by the compiler.
			CarpenterMenu carpenters = GameWorld.Field<CarpenterMenu>(Town, "carpenterMenu");
			// One carpenter in all and one free.
			Assert.Equal("1/1", GameWorld.Field<UILabel>(carpenters, "carpenterValueLabel").text);
		}
	}

	[Fact]
	public void AMineIsBoughtPlacedBuiltAndFinishedWithCrystals()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = game.OpenTown();
			ShopMenu shop = GameWorld.Field<ShopMenu>(Town.MainMenu, "shopMenu");
			game.Press(Town.MainMenu, "Button", "OnClickShop");
			game.Press(GameWorld.Field<UI_ShopCategory>(shop, "caetgoryMenu"), "Button", "OnButtonResource");
			ShopBuildingList list = shop.GetComponentInChildren<ShopBuildingList>();
			// Single throws if the resource list holds no item, or more than one, for building 18.
			game.Press(list.ItemList.Single(i => i.BuildingId == 18), "Button", "OnButtonBuild");
			Assert.True(Town.BuildingConfirmMenu.gameObject.activeSelf);
			game.Press(Town.BuildingConfirmMenu, "Button", "OnClickDecide");
			// This wait is not asserted; if it runs out, Building(18) returns null and the next
			// lines throw instead.
			game.Until(() => game.Building(18) != null, 60);

			// lifted at the centre of the screen, then put down
			Building mine = game.Building(18);
			Assert.Equal(Building.MoveMode.ConstructMove, mine.MoveStateMode);
			Assert.True(Town.IsEnablePlacement(mine));
			// The mine has an Info record only once the server has accepted the placement, so the
			// wait below is the round trip.
			game.Press(Town.MoveMenu, "Button", "OnClickDecide");
			Assert.True(game.Until(() => mine.Info != null, 300));
			Assert.IsType<BuildingStateConstruction>(mine.StateContext.CurrentState);
			Assert.Equal((int)TownBuildingState.Constructing, mine.Info.status);
			// The mine costs 500 gold and the new player starts with 5000, which leaves 4500; the
			// server's money must match the client's gold.
			Assert.Equal(4500, Status.gold);
			Assert.Equal(4500, player.status.money);

			// finished at once for a crystal: the skip of the building's menu
			game.TapBuilding(mine);
			game.Press(Town.BuildingMenu, "Button", "OnClickComplete");
			game.Press(GameWorld.Field<BuildingSkipMenu>(Town.BuildingMenu, "skipMenu"), "Button", "OnClickAction");
			Assert.True(game.Until(() => mine.Info.status == (int)TownBuildingState.Complete, 600));
			Assert.True(game.Until(() => game.OpenDialog() != null, 300), "the finished building's dialog");
			game.Answer("Yes");
			Assert.True(game.Until(() => mine.StateContext.CurrentState is BuildingStateIdle, 300));
			// The skip takes one crystal from the starting 50.
			Assert.Equal(49, Status.crystal);
			Assert.Equal(50, Status.exp);
			// The server's record of the mine shows status 1.
			Assert.Equal(1, player.town.userCityBuildingArr.Single(b => b.bId == 18).status);
		}
	}

	[Fact]
	public void RubbleIsClearedByACarpenterAndGoes()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = game.OpenTown();
			Building rubble = game.Building(23);
			game.TapBuilding(rubble);
			game.Press(Town.BuildingMenu, "Button", "OnClickDestroy");
			// The destroy order only marks the rubble as being torn down; the skip then finishes
			// it at once.
			Assert.True(game.Until(() => rubble.Info.status == (int)TownBuildingState.Destroy, 300));
			game.TapBuilding(rubble);
			game.Press(Town.BuildingMenu, "Button", "OnClickComplete");
			game.Press(GameWorld.Field<BuildingSkipMenu>(Town.BuildingMenu, "skipMenu"), "Button", "OnClickAction");
			// The rubble is removed from the field, from the client's building list and from the
			// server's.
			Assert.True(game.Until(() => game.Building(23) == null, 600));
			Assert.DoesNotContain(GameWorld.Player.town.userCityBuildingArr, b => b.bId == 23);
			Assert.DoesNotContain(player.town.userCityBuildingArr, b => b.bId == 23);
		}
	}

	[Fact]
	public void ACarpenterIsHiredForCrystals()
	{
		using (GameWorld game = new GameWorld())
		{
			// The seed runs before sign-in, so the town opens with 150 crystals.
			game.OpenTown(p => p.status.crystal = 150);
			CarpenterMenu carpenters = GameWorld.Field<CarpenterMenu>(Town, "carpenterMenu");
			game.Press(carpenters, "Button", "OnButtonCarpenter");
			game.Press(GameWorld.Field<CarpenterAddMenu>(carpenters, "carpenterAddMenu"), "Button", "OnClickAction");
			// The dialog is answered only after the server has raised the count to 2.
			Assert.True(game.Until(() => GameWorld.Player.town.carpenterNum == 2, 300));
			game.Answer("Yes");
			// The hire took 100 crystals (150 to 50), and the next carpenter's price is 200.
			Assert.Equal(50, Status.crystal);
			Assert.Equal(200, GameWorld.Player.town.crystalForCarpenter);
			Assert.Equal("2/2", GameWorld.Field<UILabel>(carpenters, "carpenterValueLabel").text);
		}
	}

	[Fact]
	public void TheGoldOfAMineIsCollected()
	{
		using (GameWorld game = new GameWorld())
		{
			DateTime now = DateTime.Now;
			// The mine is complete and was last collected 120 seconds ago, so its value starts
			// near 120; the bound of 140 leaves room for the time the town takes to open.
			ServerPlayer player = game.OpenTown(p => p.Build(game, 18, 1, 16, 16, TownBuildingState.Complete, now, now.AddSeconds(-120)));
			Building mine = game.Building(18);
			ProductionValueIcon icon = GameWorld.Field<ProductionValueIcon>(mine, "productionValueIcon");
			Assert.True(game.Until(() => icon.IsShow(), 60));
			Assert.InRange(mine.ProductionValue, 120, 140);
			int gold = Status.gold;
			game.Press(icon, "Button");
			Assert.True(game.Until(() => Status.gold > gold, 300));
			// The gain equals the value shown, and the server's money has to equal the client's
			// gold afterwards.
			Assert.InRange(Status.gold - gold, 120, 140);
			Assert.Equal(player.status.money, Status.gold);
			// The count restarts after collection, so only a few seconds' worth remain.
			Assert.True(mine.ProductionValue < 10);
		}
	}

	[Fact]
	public void ACitizenIsGreeted()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = game.OpenTown();
			// First throws if every walking character carries that card id.
			TownCharacter citizen = GameWorld.Field<List<TownCharacter>>(Town, "walkCharas").First(c => c.Card.cId != 10100000);
			string ucId = citizen.Card.ucId;
			citizen.OnSelectPlayer();
			// One greeting raises the card's love to 20 on both client and server and releases its
			// first talk.
			Assert.True(game.Until(() => citizen.Card.love == 20, 300));
			Assert.Equal(20, player.FindCard(ucId).love);
			Assert.Equal(CharacterEvent.Status.Released, citizen.Card.talkEventName0Status);
		}
	}

	[Fact]
	public void ACitizenWhoseTalksAreAllSeenAwakens()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerCard card = null;
			ServerPlayer player = game.OpenTown(p =>
			{
				// The index assumes the new player has at least two cards; the seed edits the
				// server's card object before sign-in.
				card = p.cards[1];
				card.love = card.loveMax;
				card.talkEventName0 = "talk_town_a"; card.talkEventName1 = "talk_town_b"; card.talkEventName2 = "talk_town_c";
				card.talkEventName3 = "talk_town_d"; card.talkEventName4 = "talk_town_e"; card.talkEventName5 = "talk_town_f";
				// Talks 0 to 4 get status 2; talk 5 keeps its default.
				card.talkEventName0Status = card.talkEventName1Status = card.talkEventName2Status = card.talkEventName3Status = card.talkEventName4Status = 2;
				// One item of this id is added, and the awakening must use it up: its count drops
				// to 0.
				game.Server.State.AddItem(p, 200020, 1);
			});
			TownCharacter citizen = GameWorld.Field<List<TownCharacter>>(Town, "walkCharas").Single(c => c.Card.ucId == card.ucId);
			citizen.OnSelectPlayer();
			Assert.True(Town.GiftMenu.gameObject.activeSelf);
			game.Press(Town.GiftMenu, "Button", "OnButtonOK");
			Assert.True(game.Until(() => Town.IsEvolu, 300));
			Assert.Equal(card.cId, Town.EvoluCardId);
			Assert.Equal(1, card.awakeFlag);
			Assert.Equal(0, player.items.Single().num);
			// the awakening's screen
			Assert.True(game.Until(() => Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.CharaEvolu, 600));
		}
	}

	[Fact]
	public void TheCitizensBatheInTheBathHouse()
	{
		using (GameWorld game = new GameWorld())
		{
			DateTime now = DateTime.Now;
			// A complete bath house placed at 20,16, clear of the hall and the rubble.
			game.OpenTown(p => p.Build(game, 2, 1, 20, 16, TownBuildingState.Complete, now, now));
			Building bath = game.Building(2);
			game.TapBuilding(bath);
			game.Press(Town.BuildingMenu, "Button", "OnClickAction");
			Assert.True(game.Until(() => Town.State.CurrentState is TownStateInTheBath, 300));
			List<TownCharacter> bathing = GameWorld.Field<List<TownCharacter>>(Town, "bathCharas");
			Assert.True(game.Until(() => bathing.Count > 0, 60));
			// One bather for each hand unit of the current deck, each at unit scale.
			Assert.Equal(GameWorld.Player.CurrentDeck.HandUnits.Count, bathing.Count);
			Assert.All(bathing, c => Assert.Equal(Vector3.one, c.transform.localScale));
		}
	}

	[Fact]
	public void AFriendChosenFromTheListIsVisitedAndLeft()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer friend = null;
			game.OpenTown(p =>
			{
				// The first followed player is left at its defaults, so the list shows two friends
				// and the second one is the level-7 friend.
				p.follows.Add(game.Server.State.CreatePlayer(Guid.NewGuid().ToString("N")).info.id);
				friend = game.Server.State.CreatePlayer(Guid.NewGuid().ToString("N"));
				friend.status.level = 7;
				p.follows.Add(friend.info.id);
			});
			game.Press(Town.MainMenu, "Button", "OnClickOdekake");
			UI_FriendList list = game.Find<UI_FriendList>();
			Assert.Equal(2, list.m_ItemList.Count);
			// Item index 1 is expected to be that friend; the id check below proves it.
			game.Press(list.m_ItemList[1], "Root");
			Assert.True(game.Until(() => Town.NowPlayingMode == TownManager.PlayingMode.Odekake && Town.State.CurrentState is TownStateIdle, 3000));
			Assert.Equal(friend.info.id, Town.OdekakeFriendInfo.userInfo.id);
			OdekakeMenu odekake = GameWorld.Field<OdekakeMenu>(Town, "odekakeMenu");
			Assert.True(odekake.gameObject.activeSelf);
			// Only the label's ending is checked: the friend's level, 7.
			Assert.EndsWith(".7", GameWorld.Field<UILabel>(odekake, "townLevelLabel").text);
			Assert.False(Town.MainMenu.gameObject.activeSelf);
			// The visited town's data must be the very object stored as the friend city, not a
			// copy.
			Assert.Same(Singleton<GlobalDataManager>.I.m_FriendCity, Town.Data);

			game.Press(odekake, "Button", "OnClickGoHome");
			// Going home must bring back MyHome mode, an idle state and the main menu.
			Assert.True(game.Until(() => Town.NowPlayingMode == TownManager.PlayingMode.MyHome && Town.State.CurrentState is TownStateIdle, 3000));
			Assert.True(Town.MainMenu.gameObject.activeSelf);
		}
	}

	[Fact]
	public void TheRegionGrowsWhenTheHallReachesLevelTwo()
	{
		using (GameWorld game = new GameWorld())
		{
			// the Town Hall's level up to 2 is finished and waits for the player
			DateTime now = DateTime.Now;
			ServerPlayer player = game.OpenTown(p =>
			{
				p.status.level = 2;
				// The hall is upgraded to level 2 at its own place, 17,21, and its completeAt lies
				// one second in the past, so it opens already due.
				p.Build(game, 0, 2, 17, 21, TownBuildingState.Constructing, now.AddSeconds(-1), now);
			});
			Assert.IsType<BuildingStateConstructionComplete>(Town.CityBases.StateContext.CurrentState);

			game.TapBuilding(Town.CityBases);
			// Tapping the due hall moves the client's region id to 2.
			Assert.True(game.Until(() => GameWorld.Player.town.regionId == 2, 300));
			// the hall's finishing: its logo, then its dialog; then the region's upgrade
			Assert.True(game.Until(() => game.OpenDialog() != null, 300));
			game.Answer("Yes");
			// The region's positions grow from 100 to 196, and the wait also requires the UI to be
			// released.
			Assert.True(game.Until(() => Town.RegionPosList.Count == 196 && !Town.IsRegulateUI, 3000));
			Assert.Equal(2, player.town.regionId);
		}
	}
}
