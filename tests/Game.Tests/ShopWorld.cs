// What the item, shop, present, purchase, serial, stamina and gacha tests share: a player who has
// named themselves, signed in as the title signs in (ajax/regist/check, ajax/deck/defaultweapon);
// the server's record of that player.
extern alias server;

using System;
using ServerPlayer = server::GameServer.Player;

internal static class ShopWorld
{
	// a new player on the server stand-in, named, with these crystals (and whatever setup adds),
	// signed in as the title does once the title has opened
	public static ServerPlayer Shopper(this GameWorld game, int crystal = 100, Action<ServerPlayer> setup = null)
	{
		return game.SignIn(p =>
		{
			p.info.modiedName = 1;
			p.status.crystal = crystal;
			if (setup != null) setup(p);
		});
	}

	// reads the server's record of the player under the state's lock
	public static T On<T>(this GameWorld game, Func<T> read)
	{
		lock (game.Server.State)
		{
			return read();
		}
	}
}
