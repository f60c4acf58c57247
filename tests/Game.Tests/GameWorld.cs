// What the job tests share: the game server stand-in started in the test's process, a fresh
// engine with its own save folder, and the game booted as the example boots it (example/Host.cs),
// up to the title screen.
extern alias server;

using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using GameServerStandIn = server::GameServer;
using Object = UnityEngine.Object;

internal sealed class GameWorld : IDisposable
{
	public GameServerStandIn.RunningServer Server { get; private set; }

	readonly string dataPath;
	string resourcesPath;

	public GameWorld(bool boot = true)
	{
		Engine.Reset();
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Engine.DataPath = dataPath;
		ForgetMemory();
		Server = GameServerStandIn.Server.Start(0);
		NetworkManager.APP_HOST = "http://127.0.0.1:" + Server.Port + "/";
		if (boot)
		{
			BootToTitle();
		}
	}

	// boots the game as the example does and waits for the title
	public void BootToTitle()
	{
		Host.Boot();
		Assert.True(Until(() => Object.FindObjectOfType(typeof(UI_Title)) != null), "the title screen comes up");
	}

	// what a new process of the app would not remember: the save data's cache, the scene to open
	static void ForgetMemory()
	{
		foreach (FieldInfo cache in typeof(SaveData).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
		{
			IDictionary values = cache.GetValue(null) as IDictionary;
			if (values != null) values.Clear();
		}
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		EmptyScene.IsClearCache = false;
	}

	// the player quits the app (it saves as it does on quit) and starts it again: objects and memory
	// go, the device's saved data stays, and the game boots to the title
	public void Restart()
	{
		Engine.Quit();
		Engine.Reset();
		ForgetMemory();
		BootToTitle();
	}

	// an asset of the test's own (e.g. a talk script "Event/<name>.txt"), in a resources folder of
	// the world's (a copy of the repository's) that Engine.ResourcesPath points to until the world ends
	public void AddResource(string path, string text)
	{
		if (resourcesPath == null)
		{
			string from = Engine.ResourcesPath;
			resourcesPath = dataPath + "-resources";
			foreach (string file in Directory.Exists(from) ? Directory.GetFiles(from, "*", SearchOption.AllDirectories) : new string[0])
			{
				string to = Path.Combine(resourcesPath, Path.GetRelativePath(from, file));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to);
			}
			Engine.ResourcesPath = resourcesPath;
		}
		string target = Path.Combine(resourcesPath, path);
		Directory.CreateDirectory(Path.GetDirectoryName(target));
		File.WriteAllText(target, text);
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
		if (resourcesPath != null)
		{
			Engine.ResourcesPath = null;
			try { Directory.Delete(resourcesPath, true); } catch (IOException) { }
		}
	}
}
