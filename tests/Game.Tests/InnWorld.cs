// What the menu, inn, unit, soul board and weapon tests share: a player (seeded first on the server
// stand-in) signed in as the title signs in, with the start-up download's assets; the inn opened as
// OutGame opens a scene; a unit dropped.
extern alias server;

using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

internal static class InnWorld
{
	// a player of a fresh token, seeded, signed in as the title does (ajax/regist/check, then the
	// default weapons) and the start-up download's assets
	public static ServerPlayer Guest(GameWorld game, Action<ServerPlayer> seed = null)
	{
		ServerPlayer player = game.SignIn(seed);
		// the start-up download's assets, as UI_StartupDownload loads them (one path a line of its list)
		bool done = false;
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

	// the inn has come to its state (the screen of the state before has closed)
	public static bool At(GameWorld game, UI_Inn.State state)
	{
		UI_Inn inn = game.Find<UI_Inn>();
		UI_Inn.StateContext context = inn == null ? null : GameWorld.Field<UI_Inn.StateContext>(inn, "m_StateContext");
		return context != null && context.m_CurrentState == state && context.State != null && context.State.GetType().Name == "State_" + state;
	}

	// a unit of a list dropped onto the part named target (what the list's drop finds under the finger)
	public static void Drop(GameWorld game, UI_UnitSelectList list, UI_UnitListItem item, string target)
	{
		GameObject onto = new GameObject(target);
		typeof(UI_UnitSelectList).GetMethod("OnDropItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { item, onto });
		UnityEngine.Object.Destroy(onto);
		Engine.Run(10);
	}
}
