// A device that registered before: the server stand-in knows its player and the device's save data
// holds the player's token (as registering leaves it), so the title signs in with it.
extern alias server;

using System;
using ServerPlayer = server::GameServer.Player;

internal static class BootDevice
{
	public static ServerPlayer RegisteredDevice(this GameWorld game)
	{
		string token = Guid.NewGuid().ToString("N");
		ServerPlayer player;
		lock (game.Server.State)
		{
			player = game.Server.State.CreatePlayer(token);
		}
		GlobalDataManager.Account account = new GlobalDataManager.Account();
		account.token = token;
		SaveData.SetData(SaveData.Key.Account, account);
		SaveData.Save();
		return player;
	}
}
