// What the item, shop, present, purchase, serial, stamina and gacha tests share: a player who has
// named themselves, signed in as the title signs in (ajax/regist/check, ajax/deck/defaultweapon);
// the server's record of that player; a tap on the prefab's button of one particular screen or
// row (the prefab's UIButtonMessage); the common dialog's text and its answer.
extern alias server;

using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

internal static class ShopWorld
{
	// a new player on the server stand-in, named, with these crystals (and whatever setup adds),
	// signed in as the title does once the title has opened
	public static ServerPlayer Shopper(this GameWorld game, int crystal = 100, Action<ServerPlayer> setup = null)
	{
		Assert.True(game.Until(() => game.Find<UI_TitleBack>() != null), "the title has opened");
		string token = Guid.NewGuid().ToString("N");
		ServerPlayer player;
		lock (game.Server.State)
		{
			player = game.Server.State.CreatePlayer(token);
			player.info.modiedName = 1;
			player.status.crystal = crystal;
			if (setup != null) setup(player);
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
		return player;
	}

	// reads the server's record of the player under the state's lock
	public static T On<T>(this GameWorld game, Func<T> read)
	{
		lock (game.Server.State)
		{
			return read();
		}
	}

	// a tap on the button of that name in the prefab of this screen or row: its UIButtonMessage
	// sends function to the screen
	public static void Press(this GameWorld game, Component screen, string button, string function = "OnButton")
	{
		GameObject go = new GameObject(button);
		go.transform.parent = screen.transform;
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = screen.gameObject;
		message.functionName = function;
		UICamera.Tap(go);
		UnityEngine.Object.Destroy(go);
		Engine.Run(5);
	}

	static UI_Dialog OpenDialog()
	{
		return Array.Find(UnityEngine.Object.FindObjectsOfType<UI_Dialog>(), d => d.IsEnable());
	}

	// the open common dialog's text once one is open (null when none opens)
	public static string Dialog(this GameWorld game)
	{
		UI_Dialog dialog = null;
		game.Until(() => (dialog = OpenDialog()) != null, 120);
		return dialog == null ? null : ((UILabel)typeof(UI_Dialog).GetField("m_LabelBody", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).text;
	}

	// answers the common dialog with its button ("OK", "Yes" or "No") and lets it close
	public static void Answer(this GameWorld game, string button)
	{
		Assert.NotNull(game.Dialog());
		game.Tap("Button (" + button + ") Dialog", "UI_Common.OnClick");
		Assert.True(game.Until(() => OpenDialog() == null, 120), "the dialog closes");
		Engine.Run(5);
	}

	// a serialized part of a screen (a label, a button, a child screen)
	public static T Part<T>(this Component screen, string field)
	{
		for (Type t = screen.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(screen);
		}
		throw new ArgumentException(field);
	}
}
