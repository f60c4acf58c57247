// What the job tests share: the game server stand-in started in the test's process, a fresh
// engine with its own save folder, and the game booted as the example boots it (example/Host.cs),
// up to the title screen.
extern alias server;

using System;
using System.IO;
using UnityEngine;
using Xunit;
using GameServerStandIn = server::GameServer;
using Object = UnityEngine.Object;

internal sealed class GameWorld : IDisposable
{
	public GameServerStandIn.RunningServer Server { get; private set; }

	readonly string dataPath;

	public GameWorld(bool boot = true)
	{
		Engine.Reset();
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Engine.DataPath = dataPath;
		Server = GameServerStandIn.Server.Start(0);
		NetworkManager.APP_HOST = "http://127.0.0.1:" + Server.Port + "/";
		if (boot)
		{
			Host.Boot();
			Assert.True(Until(() => Object.FindObjectOfType(typeof(UI_Title)) != null), "the title screen comes up");
		}
	}

	// runs frames until done holds (at most maxFrames)
	public bool Until(Func<bool> done, int maxFrames = 900)
	{
		return Engine.RunUntil(done, maxFrames);
	}

	// the live script of that type, or null
	public T Find<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}

	// a player's tap, as the example's `tap NAME [FUNCTION]`, then a few frames
	public void Tap(string name, string function = null)
	{
		Assert.True(Host.Tap(name, function), "something to tap: " + name);
		Engine.Run(5);
	}

	public void Dispose()
	{
		Engine.Reset();
		Server.Dispose();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
