// What the friend, message, option, parental lock, status, achievement and rank-up tests share: a
// player who has named themselves, signed in as the title signs in (ajax/regist/check,
// ajax/deck/defaultweapon); other players on the server stand-in.
extern alias server;

using System;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

internal static class FriendWorld
{
	// a new named player on the server stand-in, signed in as the title does
	public static ServerPlayer Member(this GameWorld game)
	{
		return game.SignIn(p => { p.info.name = "Me"; p.info.modiedName = 1; });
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

	// the live object of that name
	public static GameObject Live(string name)
	{
		GameObject go = GameObject.Find(name);
		Assert.True(go != null, "on screen: " + name);
		return go;
	}
}
