// The battle's test world (jobs 53-64, 59): the game booted to the title (GameWorld), the player
// signed in as the title leaves it, the quest chosen and generated as the area screen does
// (ajax/quest/list, the quest's NPC helper, ajax/quest/generate), then the InGame scene loaded as
// OutGameManager's GoToInGame does.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

internal sealed class BattleWorld : IDisposable
{
	public GameWorld Game { get; private set; }

	public BattleWorld(int questId = 1)
	{
		Game = new GameWorld();
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		UserRegisterModel registered = Request<UserRegisterSendParam, UserRegisterModel>(UserRegisterModel.URL, new UserRegisterSendParam());
		data.m_Player.info = registered.result.userInfo;
		data.m_Player.status = registered.result.userStatus;
		data.m_Player.stockCards = registered.result.cards;
		data.m_Player.stockWeapons = registered.result.weapons;
		data.m_Player.decks = registered.result.decks;
		data.m_Environment.defaultWeapons = Request<object, DefaultWeaponModel>(DefaultWeaponModel.URL, null).result;
		data.m_Player.RefreshDecks();

		QuestListModel list = Request<QuestListSendParam, QuestListModel>(QuestListModel.URL, new QuestListSendParam { wid = 1, aid = 1 });
		data.m_CurrentQuest = list.result.quests.First(q => q.questId == questId);
		data.m_HelperInfo = data.m_CurrentQuest.npc[0];
		QuestGenerateModel.RequestSendForm send = new QuestGenerateModel.RequestSendForm();
		send.qt = QuestGenerateModel.CreateQuestToken();
		send.qid = questId;
		send.fid = data.m_HelperInfo.userInfo.id;
		send.fcid = data.m_HelperInfo.Unit.Card.cId;
		data.m_CurrentGeneratedQuest = Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, send).result;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame);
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
