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
using ServerPlayer = server::GameServer.Player;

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

	public static PlayerModel.Param Player { get { return Singleton<GlobalDataManager>.I.m_Player; } }

	// a player of a fresh token on the server stand-in, seeded, signed in as the title signs in
	// (ajax/regist/check, then the default weapons) once the title shows its buttons
	public ServerPlayer SignIn(Action<ServerPlayer> seed = null)
	{
		Assert.True(Until(() => GameObject.Find("m_ButtonCacheClear") != null), "the title's buttons");
		string token = Guid.NewGuid().ToString("N");
		ServerPlayer player;
		lock (Server.State)
		{
			player = Server.State.CreatePlayer(token);
			player.lastLoginBonus = Server.State.Now().Date;	// today's bonus taken before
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
		Assert.True(Until(() => done), "signed in");
		done = false;
		Singleton<NetworkManager>.I.Request(DefaultWeaponModel.URL, (DefaultWeaponModel ret) =>
		{
			Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
			Player.RefreshDecks();
			done = true;
		});
		Assert.True(Until(() => done), "the default weapons");
		return player;
	}

	// a tap on the button of that name in the prefab of this screen or row: its UIButtonMessage
	// sends function with the button to the screen
	public void Press(Component screen, string button, string function = "OnButton")
	{
		GameObject go = new GameObject(button);
		go.transform.parent = screen.transform;
		screen.gameObject.SendMessage(function, go, SendMessageOptions.RequireReceiver);
		Object.Destroy(go);
		Engine.Run(5);
	}

	// the open common dialog, or null
	public UI_Dialog OpenDialog()
	{
		return Array.Find(Object.FindObjectsOfType<UI_Dialog>(), d => d.IsEnable());
	}

	// the open common dialog's text once one is open (null when none opens)
	public string Dialog()
	{
		UI_Dialog dialog = null;
		Until(() => (dialog = OpenDialog()) != null, 120);
		return dialog == null ? null : Field<UILabel>(dialog, "m_LabelBody").text;
	}

	// answers the common dialog with its button ("OK", "Yes" or "No") and lets it close
	public void Answer(string button)
	{
		Assert.NotNull(Dialog());
		Tap("Button (" + button + ") Dialog", "UI_Common.OnClick");
		Assert.True(Until(() => OpenDialog() == null, 120), "the dialog closes");
		Engine.Run(5);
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
