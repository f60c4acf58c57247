// What the town's tests share: a new player (seeded first on the server stand-in) signed in as the
// title signs in, the town opened as the menu's town button opens it, and the town's touches:
// buttons as their UIButtonMessage sends them, a tap on a building of the field, dialogs answered.
extern alias server;

using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using ServerBuilding = server::GameServer.Building;
using ServerPlayer = server::GameServer.Player;

internal static class TownWorld
{
	public static TownManager Town { get { return Singleton<TownManager>.I; } }

	public static PlayerModel.Param Player { get { return Singleton<GlobalDataManager>.I.m_Player; } }

	// a player of a fresh token, seeded, signed in; then the town, opened and idle
	public static ServerPlayer OpenTown(this GameWorld game, Action<ServerPlayer> seed = null)
	{
		Assert.True(game.Until(() => GameObject.Find("m_ButtonCacheClear") != null), "the title's buttons");
		string token = Guid.NewGuid().ToString("N");
		ServerPlayer player;
		lock (game.Server.State)
		{
			player = game.Server.State.CreatePlayer(token);
			if (seed != null) seed(player);
		}
		Singleton<GlobalDataManager>.I.m_Account.token = token;
		bool done = false;
		Singleton<NetworkManager>.I.Request(CheckRegisterModel.URL, (CheckRegisterModel ret) =>
		{
			PlayerModel.Param p = Singleton<GlobalDataManager>.I.m_Player;
			p.info = ret.result.userInfo;
			p.status = ret.result.userStatus;
			p.addParameter = ret.result.addParameter;
			p.stockCards = ret.result.cards;
			p.stockWeapons = ret.result.weapons;
			p.stockItems = ret.result.items;
			p.decks = ret.result.decks;
			done = true;
		});
		Assert.True(game.Until(() => done), "signed in");
		done = false;
		Singleton<NetworkManager>.I.Request(DefaultWeaponModel.URL, (DefaultWeaponModel ret) =>
		{
			Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
			Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
			done = true;
		});
		Assert.True(game.Until(() => done), "default weapons");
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

	// a button's message, as its UIButtonMessage sends it
	public static void Click(this GameWorld game, Component target, string method)
	{
		target.gameObject.SendMessage(method, SendMessageOptions.RequireReceiver);
		Engine.Run(2);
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

	// the open dialog of the common UI, or null
	public static UI_Dialog OpenDialog(this GameWorld game)
	{
		return UnityEngine.Object.FindObjectsOfType<UI_Dialog>().FirstOrDefault(d => d.IsEnable());
	}

	// the open dialog answered as its button answers (Yes/OK or No); false when none is open
	public static bool AnswerDialog(this GameWorld game, Dialog.Result result)
	{
		UI_Dialog dialog = game.OpenDialog();
		if (dialog == null)
		{
			return false;
		}
		dialog.Close(result);
		return game.Until(() => !dialog.IsEnable(), 120);
	}

	// a serialized part of a script (a private field)
	public static T Field<T>(object owner, string name)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(owner);
		}
		throw new ArgumentException(name);
	}
}
