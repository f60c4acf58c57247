// What the friend, message, option, parental lock, status, achievement and rank-up tests share: a
// player who has named themselves, signed in as the title signs in (ajax/regist/check,
// ajax/deck/defaultweapon); other players on the server stand-in.
extern alias server;

using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

internal static class FriendWorld
{
	// a new named player on the server stand-in, signed in as the title does
	public static ServerPlayer Member(this GameWorld game)
	{
		// the title has asked the server about the device (no account yet) and shows its buttons
		Assert.True(game.Until(() => GameObject.Find("m_LabelVersion") != null), "the title's buttons");
		ServerPlayer player = game.Other("Me");
		Singleton<GlobalDataManager>.I.m_Account.token = player.token;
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

	// another named player on the server stand-in
	public static ServerPlayer Other(this GameWorld game, string name)
	{
		lock (game.Server.State)
		{
			ServerPlayer player = game.Server.State.CreatePlayer(Guid.NewGuid().ToString("N"));
			player.info.name = name;
			player.info.modiedName = 1;
			return player;
		}
	}

	// the open common dialog's text (waits for one a few frames), null when none opens
	public static string Said(this GameWorld game)
	{
		UI_Dialog dialog = null;
		game.Until(() => (dialog = Array.Find(UnityEngine.Object.FindObjectsOfType<UI_Dialog>(), d => d.IsEnable())) != null, 60);
		return dialog == null ? null : ((UILabel)typeof(UI_Dialog).GetField("m_LabelBody", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).text;
	}

	// the player answers the common dialog ("OK", "Yes" or "No"), and it closes
	public static void Reply(this GameWorld game, string button)
	{
		Assert.NotNull(game.Said());
		game.Tap("Button (" + button + ") Dialog", "UI_Common.OnClick");
		Assert.True(game.Until(() => Array.Find(UnityEngine.Object.FindObjectsOfType<UI_Dialog>(), d => d.IsEnable()) == null, 60), "the dialog closes");
	}

	// the live object of that name
	public static GameObject Live(string name)
	{
		GameObject go = GameObject.Find(name);
		Assert.True(go != null, "on screen: " + name);
		return go;
	}
}
