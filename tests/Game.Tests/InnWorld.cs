// What the menu, inn, unit, soul board and weapon tests share: a player (seeded first on the server
// stand-in) signed in as the title signs in, with the start-up download's assets; the inn opened as
// OutGame opens a scene; the screens' buttons as their UIButtonMessage sends them, a unit dropped; the
// common dialog read and answered.
extern alias server;

using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

internal static class InnWorld
{
	public static PlayerModel.Param Player { get { return Singleton<GlobalDataManager>.I.m_Player; } }

	// a player of a fresh token, seeded, signed in as the title does (ajax/regist/check, then the
	// default weapons) and the start-up download's assets
	public static ServerPlayer Guest(GameWorld game, Action<ServerPlayer> seed = null)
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
			Player.info = ret.result.userInfo;
			Player.status = ret.result.userStatus;
			Player.addParameter = ret.result.addParameter;
			Player.stockCards = ret.result.cards;
			Player.stockWeapons = ret.result.weapons;
			Player.stockItems = ret.result.items;
			Player.decks = ret.result.decks;
			done = true;
		});
		Assert.True(game.Until(() => done), "signed in");
		done = false;
		Singleton<NetworkManager>.I.Request(DefaultWeaponModel.URL, (DefaultWeaponModel ret) =>
		{
			Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
			Player.RefreshDecks();
			done = true;
		});
		Assert.True(game.Until(() => done), "the default weapons");
		// the start-up download's assets, as UI_StartupDownload loads them (one path a line of its list)
		done = false;
		Singleton<ResourceManager>.I.LoadAsyncRequest(AssetModel.List.BulkDownload.GetStartupAssetPath(), Singleton<GlobalDataManager>.I, (AssetModel list) =>
		{
			List<string> paths = new List<string>((list.asset as TextAsset).text.Split('\n', StringSplitOptions.RemoveEmptyEntries));
			Singleton<ResourceManager>.I.LoadAsyncRequest(paths, Singleton<GlobalDataManager>.I, (AssetsModel assets) => done = true, false, false);
		}, true, false);
		Assert.True(game.Until(() => done), "the start-up download");
		return player;
	}

	// the inn, opened as OutGame opens a scene, at its top
	public static UI_Inn OpenInn(GameWorld game)
	{
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Inn);
		Assert.True(game.Until(() => At(game, UI_Inn.State.InnTop)), "the inn's top");
		return game.Find<UI_Inn>();
	}

	// the inn's state (the one it goes to, whose screen may still be coming)
	public static UI_Inn.State State(GameWorld game)
	{
		UI_Inn inn = game.Find<UI_Inn>();
		return inn == null ? UI_Inn.State.None : Field<UI_Inn.StateContext>(inn, "m_StateContext").m_CurrentState;
	}

	// the inn has come to its state (the screen of the state before has closed)
	public static bool At(GameWorld game, UI_Inn.State state)
	{
		UI_Inn inn = game.Find<UI_Inn>();
		UI_Inn.StateContext context = inn == null ? null : Field<UI_Inn.StateContext>(inn, "m_StateContext");
		return context != null && context.m_CurrentState == state && context.State != null && context.State.GetType().Name == "State_" + state;
	}

	// a button of screen's prefab: its UIButtonMessage sends function with the button to the screen
	public static void Press(GameWorld game, Component screen, string button, string function = "OnButton")
	{
		GameObject go = new GameObject(button);
		go.transform.parent = screen.transform;
		screen.gameObject.SendMessage(function, go, SendMessageOptions.RequireReceiver);
		UnityEngine.Object.Destroy(go);
		Engine.Run(5);
	}

	// a unit of a list dropped onto the part named target (what the list's drop finds under the finger)
	public static void Drop(GameWorld game, UI_UnitSelectList list, UI_UnitListItem item, string target)
	{
		GameObject onto = new GameObject(target);
		typeof(UI_UnitSelectList).GetMethod("OnDropItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { item, onto });
		UnityEngine.Object.Destroy(onto);
		Engine.Run(10);
	}

	// the text of the common dialog once it is open (null when none opens)
	public static string Dialog(GameWorld game)
	{
		UI_Dialog dialog = Singleton<UIManager>.I.CommonUI.CurrentDialog;
		return game.Until(() => dialog.IsEnable(), 120) ? Field<UILabel>(dialog, "m_LabelBody").text : null;
	}

	// the common dialog answered with its button ("OK", "Yes" or "No")
	public static void Answer(GameWorld game, string button)
	{
		Assert.NotNull(Dialog(game));
		game.Tap("Button (" + button + ") Dialog", "UI_Common.OnClick");
		Assert.True(game.Until(() => !Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable(), 120), "the dialog closes");
		Engine.Run(5);
	}

	// a part of a screen (a private field)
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
