// What the town's tests share: a new player (seeded first on the server stand-in) signed in as the
// title signs in, the town opened as the menu's town button opens it, and a tap on a building of the
// field.
extern alias server;

using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ServerBuilding = server::GameServer.Building;
using ServerPlayer = server::GameServer.Player;

internal static class TownWorld
{
	public static TownManager Town { get { return Singleton<TownManager>.I; } }

	// a player of a fresh token, seeded, signed in; then the town, opened and idle
	public static ServerPlayer OpenTown(this GameWorld game, Action<ServerPlayer> seed = null)
	{
		ServerPlayer player = game.SignIn(seed);
		game.Tap("Button (btn_bottom_simcity)", "UI_Menu.OnButton");
		Assert.True(game.Until(() => TownManager.IsValid() && Town.State.CurrentState is TownStateIdle, 3000), "the town is open");
		return player;
	}

	// a building of the player's town on the server stand-in
	public static ServerBuilding Build(this ServerPlayer player, GameWorld game, int bId, int bLevel, int posX, int posZ, TownBuildingState status, DateTime completeAt, DateTime collectedAt)
	{
		ServerBuilding building = new ServerBuilding
		{
			ubId = game.Server.State.NewNumber(), bId = bId, bLevel = bLevel, posX = posX, posZ = posZ,
			status = (int)status, completeAt = completeAt, collectedAt = collectedAt,
		};
		player.town.userCityBuildingArr.Add(building);
		return building;
	}

	// a tap on a building of the field (what TownManager.OnTouchUp does once the ray has hit it)
	public static void TapBuilding(this GameWorld game, Building building)
	{
		Town.SelectBuilding(building);
		Engine.Run(2);
	}

	public static Building Building(this GameWorld game, int bId)
	{
		return Town.Buildings.FirstOrDefault(b => b.Data.bId == bId);
	}
}
