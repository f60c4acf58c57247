// The battle's test world: a player signed in at the title as the title signs in
// (GameWorld.SignIn), the start-up download, the world, area and quest chosen and the quest
// generated as the area screen does (its lists, the quest's NPC helper, ajax/quest/generate), then
// the InGame scene loaded as OutGameManager's GoToInGame does, up to the stage's play. The example quest's map (StageData/00000001): the party starts at the
// origin, enemies at (0, 6) and (3, 8), a pot at (-2, 2), a poison mushroom at (2, -3), a switch
// at (-4, -4) opening the door at (0, 11), a treasure box at (4, 2), the goal at (0, 14).
extern alias server;

using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

internal sealed class BattleWorld : IDisposable
{
	public GameWorld Game { get; private set; }
	public ServerPlayer Player { get; private set; }

	public BattleWorld(int questId = 1, bool play = true)
	{
		Game = new GameWorld();
		Player = Game.SignIn();
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		// the start-up download (the battle's effects among its assets), which hands on to the area
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.StartupDownload);
		Assert.True(Game.Until(() => Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area), "the start-up download");

		data.m_CurrentWorld = Request<object, WorldListModel>(WorldListModel.URL, null).result.worlds[0];
		data.m_CurrentArea = Request<AreaListSendParam, WorldModel>(WorldModel.URL, new AreaListSendParam { wid = data.m_CurrentWorld.worldId }).result.areas[0];
		QuestListModel list = Request<QuestListSendParam, QuestListModel>(QuestListModel.URL, new QuestListSendParam { wid = data.m_CurrentWorld.worldId, aid = data.m_CurrentArea.areaId });
		data.m_CurrentQuest = list.result.quests.First(q => q.questId == questId);
		data.m_CurrentLocation = list.result.locations.First(l => l.locationId == data.m_CurrentQuest.locationId);
		data.m_HelperInfo = data.m_CurrentQuest.npc[0];
		QuestGenerateModel.RequestSendForm send = new QuestGenerateModel.RequestSendForm();
		send.qt = QuestGenerateModel.CreateQuestToken();
		send.qid = questId;
		send.fid = data.m_HelperInfo.userInfo.id;
		send.fcid = data.m_HelperInfo.Unit.Card.cId;
		data.m_CurrentGeneratedQuest = Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, send).result;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame);
		if (play)
		{
			Assert.True(Game.Until(() => StageIs<StageManagerStatePlaying>()), "the stage plays");
		}
	}

	BattleWorld(GameWorld game, ServerPlayer player)
	{
		Game = game;
		Player = player;
	}

	// the player, at the area map, takes the quest, its helper and the deck and starts it, as the
	// area screen is played (AreaPlay); the battle plays
	public static BattleWorld FromTheArea()
	{
		GameWorld game = new GameWorld(false);
		BattleWorld world = new BattleWorld(game, game.ToAreaMap());
		game.StartQuest();
		Assert.True(game.Until(() => StageIs<StageManagerStatePlaying>()), "the stage plays");
		return world;
	}

	// the stage manager is in a state of that type
	public static bool StageIs<T>()
	{
		return StageManager.IsValid() && StageManager.I.StateContext.CurrentState is T;
	}

	public Character Me { get { return CharacterManager.I.myChara; } }

	// the enemy of that id in the quest (Enemy_1, Enemy_2)
	public Character Enemy(int id)
	{
		return CharacterManager.I.GetEnemies().FirstOrDefault(e => e.name == "Enemy_" + id);
	}

	// the placement object of that script on the stage
	public T Placed<T>() where T : StageObject
	{
		return StageManager.I.stageObjects.OfType<T>().FirstOrDefault();
	}

	public bool Walk(float x, float z, float reach = 1f)
	{
		return Host.Walk(new Vector3(x, 0f, z), reach);
	}

	// the player goes up to the enemy and attacks it until it is down (at most taps attacks)
	public bool Defeat(int id, int taps = 40)
	{
		return Defeat(Game, Enemy(id), taps);
	}

	public static bool Defeat(GameWorld game, Character enemy, int taps = 40)
	{
		Character me = CharacterManager.I.myChara;
		for (int i = 0; i < taps && enemy.IsAlive(); i++)
		{
			if ((enemy.myTransform.position - me.myTransform.position).magnitude > 1.6f) Host.Walk(enemy.myTransform.position, 1.2f);
			Host.TapField();
			game.Until(() => !(me.StateContext.CurrentState is PlayerStateAction), 30);
		}
		return !enemy.IsAlive();
	}

	// a hit of the attack table whose effect is the status (statVal1 its strength) comes on the character
	public static void Afflict(Character chara, Refer.Status status, int strength)
	{
		const int attackId = 99000001;
		AttackTable.Datas[attackId] = new AttackTable.Data { attackId = attackId, hitDatas = { new AttackTable.HitData { attackId = attackId, effect = (int)status, stat = 1, statVal1 = strength } } };
		Assert.NotNull(chara.SetupStatus(null, attackId, 0));
	}

	T Request<S, T>(string url, S send) where T : BaseModel, new()
	{
		T model = null;
		if (send == null) Singleton<NetworkManager>.I.Request(url, (T ret) => model = ret);
		else Singleton<NetworkManager>.I.Request<S, T>(url, send, ret => model = ret);
		Assert.True(Game.Until(() => model != null), "answer of " + url);
		Assert.Equal(App.Network.Error.None, model.Error);
		return model;
	}

	public void Dispose()
	{
		Game.Dispose();
	}
}
