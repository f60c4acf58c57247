// The intro and the first quest, the name (the new player's entry in the first story, the
// profile's name and comment later) and the guidance of the tutorial's second quest (the pointing
// finger and the short talks), the tutorial's step kept by the server stand-in.
extern alias server;

using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class TutorialTests
{
	static bool Fingers(GameWorld game)
	{
		return game.Find<UI_Finger>() != null;
	}

	[Fact]
	public void ANewPlayerDreamsThenTheIntroStartsHisFirstQuest()
	{
		using (GameWorld game = new GameWorld())
		{
			game.TapStart();
			Assert.True(game.Until(() => SceneManager.CurrentScene == SceneManager.Scene.InGame, 1500), "the dream quest");

			// the dream's stage event fails it once its enemies are down: the area map, which the
			// tutorial's first quest turns into the intro
			Assert.True(game.Until(() => BattleWorld.StageIs<StageManagerStatePlaying>(), 600));
			foreach (Character enemy in CharacterManager.I.GetEnemies().ToList()) Assert.True(BattleWorld.Defeat(game, enemy));
			Assert.True(game.Until(() => game.Find<UI_Intro>() != null, 1500), "the intro");
			Assert.True(game.Until(() => SceneManager.CurrentScene == SceneManager.Scene.InGame, 1500), "the first quest");
			ServerPlayer player = game.Server.State.Players.Values.Single();
			Assert.Equal(1, player.questId);
			Assert.Equal(1, GlobalDataManager.I.m_CurrentArea.areaId);
			Assert.Equal(1, GlobalDataManager.I.m_CurrentQuest.questId);
			Assert.Equal("Guide", GlobalDataManager.I.m_HelperInfo.userInfo.name);
			Assert.True(GlobalDataManager.I.m_Tutorial.IsInGameFirstQuestTutorial());
		}
	}

	[Fact]
	public void AfterTheFirstQuestThePlayerIsPointedToTheStoryWhereHeNamesHimself()
	{
		using (GameWorld game = new GameWorld(false))
		{
			game.AddResource("Event/talk_quest_0002_before.txt", "TALK,C,Who are you?\nEVENT,InputUserName\nTALK,C,Welcome.\nCLOSE\n");
			ServerPlayer player = game.ToAreaMap(p => { p.tutorial = ServerPlayer.TutorialUpdateUserName; p.Quest(1).status = 4; });
			Assert.True(GlobalDataManager.I.m_Tutorial.IsQuestTutorial());
			Assert.True(Fingers(game), "a finger on the location");
			game.Tap("Location", "UI_AreaLocation.OnButton");
			Assert.True(game.Until(() => game.AreaSettled() && game.Find<UI_QuestListItem>() != null));
			Assert.Contains(Object.FindObjectsOfType<UI_Finger>(), f => f.transform.parent.GetComponent<UI_QuestListItem>() != null);

			game.Tap("Story", "UI_QuestListTalkItem.OnButton");
			Assert.True(game.Until(() => game.Find<UI_Talk>() != null && game.Find<UI_Talk>().gameObject.activeSelf));
			Engine.Run(60);
			game.Tap("Sprite Window BG", "UI_Talk.OnButton");
			Assert.True(game.Until(() => game.Find<UI_InputUserName>() != null), "the name entry");
			UIInput name = game.Find<UI_InputUserName>().transform.Find("m_InputName").GetComponent<UIInput>();
			Assert.NotEqual(string.Empty, name.value);

			name.value = " Ann ";
			game.Tap("Button OK", "UI_InputUserName.OnButton");
			game.ReadDialog("SYS_NAME_WARNING_TERMS");
			game.Tap("Toggle Agreement", "UI_InputUserName.OnButton");
			name.value = "Annabelle Lee";
			game.Tap("Button OK", "UI_InputUserName.OnButton");
			game.ReadDialog("SYS_NAME_WARNING_OVER");
			name.value = " Ann ";
			game.Tap("Button OK", "UI_InputUserName.OnButton");
			Assert.True(game.Until(() => game.Find<UI_InputUserName>() == null));
			Assert.Equal("Ann", player.info.name);
			Assert.Equal("Ann", GlobalDataManager.I.m_Player.info.name);
			Assert.Equal((int)Tutorual.Step.LocationSelect, GlobalDataManager.I.m_Tutorial.step);

			// the story goes on to its end and is reported read
			Engine.Run(60);
			game.Tap("Sprite Window BG", "UI_Talk.OnButton");
			Assert.True(game.Until(() => player.Quest(2).beforeRead == 1));
		}
	}

	[Fact]
	public void TheTutorialsSecondQuestIsGuidedByTalksAndFingersUpToItsStart()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.ToAreaMap(p => { p.tutorial = ServerPlayer.TutorialLocationSelect; p.Quest(1).status = 4; p.info.modiedName = 1; });
			Assert.True(Fingers(game));
			game.Tap("Location", "UI_AreaLocation.OnButton");
			Assert.True(game.Until(() => game.AreaSettled() && game.Find<UI_QuestListItem>() != null));
			// the finger sits on the location's newest quest, 1-2 (its story first), whose quest item is tapped
			Assert.Equal(2, game.Find<UI_Finger>().transform.parent.GetComponent<UI_QuestListItem>().m_Quest.questId);
			game.Press(Object.FindObjectsOfType<UI_QuestListItem>().First(i => i.m_ItemType == UI_QuestListItem.ItemType.Quest), "Quest");

			// the helper list: a talk of two pages tells of the helpers
			Assert.True(game.Until(() => game.Find<UI_SimpleTalk>() != null && Host.Screen().Contains("TUTO_TALK_AREA_HELPER_0")), "the helper talk");
			Engine.Run(30);
			game.Tap("BG Collider", "UI_SimpleTalk.OnButton");
			Assert.True(game.Until(() => Host.Screen().Contains("TUTO_TALK_AREA_HELPER_1")));
			Engine.Run(60);
			game.Tap("BG Collider", "UI_SimpleTalk.OnButton");
			Assert.True(game.Until(() => game.Find<UI_SimpleTalk>() == null));
			Assert.True(GlobalDataManager.I.m_CommonSaveData.read.IsTutorial("quest_helper"));
			Assert.True(Fingers(game), "a finger on the helper list");

			game.Tap("Button", "UI_FriendListItem.OnButton");
			Assert.True(game.Until(() => game.AreaSettled() && game.Find<UI_DeckListItem>() != null));
			Assert.True(Fingers(game), "a finger on the start");
			game.Tap("Button (btn_challenge) Deck", "UI_Area.OnButton");
			Assert.True(game.Until(() => SceneManager.CurrentScene == SceneManager.Scene.InGame));
			Assert.Equal(2, player.questId);
		}
	}
}
