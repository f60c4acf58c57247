// The battle's test world (jobs 53-64, 59): a registered device's player signed in at the title as
// the title signs in (ajax/regist/check with the saved token, the default weapons), the world, area
// and quest chosen and the quest generated as the area screen does (its lists, the quest's NPC
// helper, ajax/quest/generate), then the InGame scene loaded as OutGameManager's GoToInGame does,
// up to the stage's play.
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
		Game = new GameWorld(false);
		Player = Game.RegisteredDevice();
		Game.BootToTitle();
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		CheckRegisterModel registered = Request<object, CheckRegisterModel>(CheckRegisterModel.URL, null);
		data.m_Player.info = registered.result.userInfo;
		data.m_Player.status = registered.result.userStatus;
		data.m_Player.addParameter = registered.result.addParameter;
		data.m_Player.stockCards = registered.result.cards;
		data.m_Player.stockWeapons = registered.result.weapons;
		data.m_Player.stockItems = registered.result.items;
		data.m_Player.decks = registered.result.decks;
		data.m_Environment.defaultWeapons = Request<object, DefaultWeaponModel>(DefaultWeaponModel.URL, null).result;
		data.m_Player.RefreshDecks();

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

	// the stage manager is in a state of that type
	public static bool StageIs<T>()
	{
		return StageManager.IsValid() && StageManager.I.StateContext.CurrentState is T;
	}

	static readonly Vector2 TouchStart = new Vector2(400f, 300f);

	// the player drags the virtual stick toward a point of the field (the stick's up is the camera's
	// forward) until the character stands within reach of it, at most maxFrames
	public bool MoveTo(Vector3 point, float reach = 1f, int maxFrames = 300)
	{
		Gesture.RaiseTouchDown(TouchStart);
		bool arrived = Game.Until(() =>
		{
			Character me = Singleton<CharacterManager>.I.myChara;
			Vector3 d = point - me.myTransform.position;
			d.y = 0f;
			if (d.magnitude <= reach) return true;
			Transform cam = Singleton<StageManager>.I.mainCamera.transform;
			Vector3 right = cam.right, forward = cam.forward;
			right.y = 0f;
			forward.y = 0f;
			Vector2 stick = new Vector2(Vector3.Dot(d, right.normalized), Vector3.Dot(d, forward.normalized)).normalized * 200f;
			Gesture.RaiseTouch(TouchStart + stick);
			return false;
		}, maxFrames);
		Gesture.RaiseTouchUp(TouchStart);
		Engine.Run(2);
		return arrived;
	}

	// the player taps the field (an attack), then a few frames
	public void TapField()
	{
		Gesture.RaiseTouchDown(TouchStart);
		Engine.Step();
		Gesture.RaiseTouchUp(TouchStart);
		Engine.Run(2);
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
