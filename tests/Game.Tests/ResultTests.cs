// The quest's result: a quest started from the area screen is played to its clear; its drops
// go to the server with the result, the result screen shows what the complete answer gave, and its
// buttons lead back to the area; another player who helped is offered to be followed.
extern alias server;

using System.Linq;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;
using ServerState = server::GameServer.State;

[Collection("Engine")]
public class ResultTests
{
	[Fact]
	public void AQuestStartedFromTheAreaIsPlayedToAResultShowingWhatTheCompleteAnswerGave()
	{
		using (BattleWorld world = BattleWorld.FromTheArea())
		{
			int money;
			lock (world.Game.Server.State) money = world.Player.status.money;
			Assert.True(world.Defeat(1));
			Assert.True(world.Defeat(2));
			Assert.True(world.Game.Until(() => world.Game.Find<UI_Result>() != null, 600));
			// the enemies' gold and the rune the second one dropped were gathered at the clear
			Assert.Equal(100, InGameManager.I.result.gold);
			Assert.Equal(new[] { 100120 }, InGameManager.I.result.itemIds.ToArray());
			lock (world.Game.Server.State)
			{
				Assert.Equal(money + 400, world.Player.status.money);	// the quest's 300 and the 100 gathered
				Assert.Contains(world.Player.items, i => i.iId == 100120);
			}
			UI_Result result = world.Game.Find<UI_Result>();
			Assert.True(world.Game.Until(() => Host.Screen().Contains("m_LabelGoldAdd: \"400\""), 300));
			Assert.Contains("m_LabelExpAdd: \"(↑50)\"", Host.Screen());

			world.Game.Press(result, "Button Chara Next");
			world.Game.Press(result, "Button Player Next");
			Assert.True(world.Game.Until(() => Host.Screen().Contains("m_ButtonOK"), 120));
			world.Game.Press(world.Game.Find<UI_ResultRewardDialog>(), "Button OK");
			Assert.True(world.Game.Until(() => SceneManager.CurrentScene == SceneManager.Scene.OutGame && OutGameManager.IsValid() && OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Area, 600));
		}
	}

	[Fact]
	public void ABoostedQuestEndsInItsResultWithTheBoostLogoAndTheRankUpItsDoubledExpGives()
	{
		using (BattleWorld world = BattleWorld.FromTheArea())
		{
			// an exp boost running; 60 exp short of the next level (the quest gives 50, doubled 100)
			lock (world.Game.Server.State)
			{
				world.Player.status.boostType = (int)Refer.BoostCategory.Type1_Exp;
				world.Player.boostEnd = world.Game.Server.State.Now().AddHours(1);
				world.Player.status.exp = world.Player.status.expNext - 60;
			}
			Assert.True(world.Defeat(1));
			Assert.True(world.Defeat(2));
			Assert.True(world.Game.Until(() => world.Game.Find<UI_Result>() != null, 600));
			Assert.True(world.Game.Until(() => world.Game.Find<LogoItemBoost>() != null, 300));
			Assert.True(world.Game.Until(() => world.Game.Find<UI_RankUp>() != null, 600));
		}
	}

	[Fact]
	public void AnotherPlayerWhoHelpedIsOfferedToBeFollowedAtTheResult()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer other;
			lock (game.Server.State) other = game.Server.State.CreatePlayer(ServerState.NewToken());
			ServerPlayer player = game.ToAreaMap();
			game.StartQuest();
			Assert.True(game.Until(() => BattleWorld.StageIs<StageManagerStatePlaying>(), 600), "the stage plays");
			Assert.Equal(other.info.id, GlobalDataManager.I.m_HelperInfo.userInfo.id);
			foreach (Character enemy in CharacterManager.I.GetEnemies().ToList()) Assert.True(BattleWorld.Defeat(game, enemy));
			Assert.True(game.Until(() => game.Find<UI_Result>() != null, 600));

			UI_Result result = game.Find<UI_Result>();
			game.Press(result, "Button Chara Next");
			game.Press(result, "Button Player Next");
			game.ReadDialog("をフォローしますか", "Yes");
			game.ReadDialog("をフォローしました");
			lock (game.Server.State) Assert.Contains(other.info.id, player.follows);
		}
	}
}
