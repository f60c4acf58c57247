// The world and area map, quest, helper and deck choice up to the quest's start, a story of the
// quest list and its read reward, and the login bonus of the area map,
// with the area map's own answers to the server's refusals; the event banner's way to an event quest.
extern alias server;

using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Master = server::GameServer.Master;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class AreaTests
{
	/// <summary>
	/// Sets the status of each listed quest on the server's player; after quests 1 to 3 the area
	/// map reads its area as Cleared.
	/// </summary>
	static void Clear(ServerPlayer player, params int[] questIds)
	{
		foreach (int questId in questIds) player.Quest(questId).status = 4;
	}

	[Fact]
	public void APlayerPicksAQuestAHelperAndADeckOnTheAreaMapAndTheQuestStarts()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.ToAreaMap();
			game.StartQuest();
			Assert.True(game.Until(() => SceneManager.CurrentScene == SceneManager.Scene.InGame), "the quest starts");
			// The quest started is quest 1, with the token the server issued and the helper Guide,
			// and location 1 is saved as the last one.
			Assert.Equal(1, player.questId);
			Assert.Equal(player.questToken, GlobalDataManager.I.m_CurrentGeneratedQuest.qt);
			Assert.Equal("Guide", GlobalDataManager.I.m_HelperInfo.userInfo.name);
			Assert.Equal(1, GlobalDataManager.I.m_CommonSaveData.lastLocationId);
		}
	}

	[Fact]
	public void TheEventBannerLeadsThroughTheEventPlaceToAnEventQuest()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.ToAreaMap();
			game.Press(game.Find<UI_EventBanner>(), "Button EventBanner");
			Assert.True(game.Until(() => game.AreaSettled() && game.Find<UI_EventLocationListItem>() != null), "the event place");
			game.Tap("Event", "UI_EventLocationListItem.OnButton");
			game.TakeQuest();
			Assert.True(game.Until(() => SceneManager.CurrentScene == SceneManager.Scene.InGame), "the event quest starts");
			// The quest chosen through the banner belongs to the event location of the master
			// data.
			Assert.Equal(Master.EventLocationId, Master.GetQuest(player.questId).locationId);
		}
	}

	[Fact]
	public void TheWorldMapLeadsToAnOpenAreaOnlyAndItsAreaMapShowsItsOwnLocations()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.ToAreaMap();
			game.Tap("Button (btn_back) Map", "UI_Area.OnButton");
			Assert.True(game.Until(() => GameObject.Find("Button Area 2") != null), "the world map");
			// Area 2 starts locked: its button is disabled, and a tap on it leaves the world map
			// open after 60 frames.
			Assert.False(GameObject.Find("Button Area 2").GetComponent<UIButton>().isEnabled);
			game.Tap("Button Area 2");
			Engine.Run(60);
			Assert.Equal(OutGameManager.Scene.World, OutGameManager.I.GetCurrentScene());

			// area 1 cleared, the world map opens area 2
			Clear(player, 1, 2, 3);
			game.Tap("Button (btn_back) World", "UI_World.OnButton");
			Assert.True(game.Until(() => game.AtMap()));
			Assert.Equal(AreaModel.Param.Status.Cleared, GlobalDataManager.I.m_CurrentArea.AreaStatus);
			game.Tap("Button (btn_back) Map", "UI_Area.OnButton");
			// Once area 1 is cleared, the same button is enabled.
			Assert.True(game.Until(() => GameObject.Find("Button Area 2") != null && GameObject.Find("Button Area 2").GetComponent<UIButton>().isEnabled));
			game.Tap("Button Area 2");
			Assert.True(game.Until(() => game.AtMap() && GlobalDataManager.I.m_CurrentArea.areaId == 2));
			// Area 2's map lists only one location, Deep Woods, and area 2 is saved as the last
			// area.
			Assert.Equal("Deep Woods", GlobalDataManager.I.m_CurrentArea.questList.locations.Single().name);
			Assert.Equal(2, GlobalDataManager.I.m_CommonSaveData.lastAreaId);

			game.StartQuest();
			Assert.True(game.Until(() => SceneManager.CurrentScene == SceneManager.Scene.InGame));
			// The quest started from area 2's location is quest 4.
			Assert.Equal(4, player.questId);
		}
	}

	[Fact]
	public void AStoryOfTheQuestListIsReadOnceForAReward()
	{
		using (GameWorld game = new GameWorld(false))
		{
			// The story file is added before booting; with quest 1 cleared, quest 2's before-story
			// appears on the list, marked new.
			game.AddResource("Event/talk_quest_0002_before.txt", "TALK,C,The bridge is old.\nCLOSE\n");
			ServerPlayer player = game.ToAreaMap(p => Clear(p, 1));
			game.Tap("Location", "UI_AreaLocation.OnButton");
			Assert.True(game.Until(() => game.AreaSettled() && game.Find<UI_QuestListTalkItem>() != null));
			UI_QuestListTalkItem story = game.Find<UI_QuestListTalkItem>();
			Assert.Equal("talk_quest_0002_before", story.TalkName);
			Assert.True(story.IsNew);

			// Held from the menu so the test can read whether it is shown or hidden.
			UI_AreaTalkReadReward reward = OutGameManager.I.Menu.AreaTalkReadReward;
			game.Tap("Story", "UI_QuestListTalkItem.OnButton");
			Read(game);
			Assert.True(game.Until(() => reward.gameObject.activeSelf), "the reward");
			Engine.Run(30);
			// The server's present count is taken with the reward showing. After OK the client's
			// present number must equal it, and the second read must leave it unchanged.
			int presents = player.presents.Count;
			UICamera.Tap(reward.transform.Find("okButton").gameObject);
			Assert.True(game.Until(() => !reward.gameObject.activeSelf));
			// beforeRead 1 records on the server that quest 2's before-story was read.
			Assert.Equal(1, player.Quest(2).beforeRead);
			Assert.Equal(presents, GlobalDataManager.I.m_Player.status.presentNum);
			Assert.True(game.Until(() => game.Find<UI_QuestListTalkItem>() != null && !game.Find<UI_QuestListTalkItem>().IsNew));

			// read again: no second reward
			game.Tap("Story", "UI_QuestListTalkItem.OnButton");
			Read(game);
			// The second read is over once the list is back and the frontal collider is off; 30
			// more frames give a reward time to appear.
			Assert.True(game.Until(() => game.Find<UI_QuestListTalkItem>() != null && !UIManager.I.CommonUI.FrontalCollider));
			Engine.Run(30);
			Assert.False(reward.gameObject.activeSelf);
			Assert.Equal(presents, player.presents.Count);
		}
	}

	/// <summary>
	/// Waits for the story window, lets it run 60 frames, then taps its background once, which ends
	/// the one-line story these tests add.
	/// </summary>
	static void Read(GameWorld game)
	{
		Assert.True(game.Until(() => game.Find<UI_Talk>() != null && game.Find<UI_Talk>().gameObject.activeSelf), "the story");
		Engine.Run(60);
		game.Tap("Sprite Window BG", "UI_Talk.OnButton");
	}

	[Fact]
	public void ThePartyOverTheCostLimitIsSentToTheInnInsteadOfTheQuest()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.ToAreaMap();
			// With a cost limit of 0 any deck is over it, and the quest is refused with no token
			// issued.
			player.status.maxCost = 0;
			game.StartQuest();
			game.ReadDialog("デッキコストがオーバーしています");
			Assert.True(game.Until(() => OutGameManager.I != null && OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Inn));
			Assert.Null(player.questToken);
		}
	}

	[Fact]
	public void TheNextDaysLoginBonusIsShownOnTheAreaMapBeforeTheNews()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.ToAreaMap();
			// The server's clock is a delegate, so replacing it moves the server a day ahead at
			// once.
			game.Server.State.Now = () => DateTime.Now.AddDays(1);
			game.Tap("Button (btn_bottom_quest)", "UI_Menu.OnButton");
			Assert.True(game.Until(() => game.Find<UI_DailyBonus>() != null && game.Find<UI_DailyBonus>().gameObject.activeInHierarchy), "the bonus");
			game.ReadDialog("Rune of Power");
			game.CloseNews();
			Assert.True(game.Until(() => game.AtMap()));
			Assert.Null(game.Find<UI_DailyBonus>());
			// Two presents: the bonus of the first login and the next day's.
			Assert.Equal(2, player.presents.Count);
		}
	}
}
