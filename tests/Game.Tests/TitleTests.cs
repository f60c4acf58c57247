// The title and its sign-in, the daily login bonus and the dream (the first quest of a new
// player): the title's start as a new, a registered and a returning player.
extern alias server;

using System.Linq;
using UnityEngine;
using Xunit;
using Master = server::GameServer.Master;
using ServerPlayer = server::GameServer.Player;

/// <summary>
/// The tests in this class read and change process-wide singletons such as GlobalDataManager.I, and
/// xUnit runs classes of the same collection one after another, never in parallel.
/// </summary>
[Collection("Engine")]
public class TitleTests
{
	/// <summary>
	/// Transform.Find returns null when no child has that name, so a renamed button throws here
	/// instead of reading as hidden.
	/// </summary>
	static bool AdvancedShown(GameWorld game)
	{
		return game.Find<UI_Title>().transform.Find("m_ButtonAdvanced").gameObject.activeSelf;
	}

	[Fact]
	public void ANewPlayerTapsStartIsRegisteredAndHisDreamQuestStarts()
	{
		// The using block disposes the world at the end of the test, also when an assert fails.
		using (GameWorld game = new GameWorld())
		{
			// Until's result is asserted, so a wait that ends with its condition still false fails
			// with the message given.
			Assert.True(game.Until(() => AdvancedShown(game)), "a new device may take over an account");
			game.TapStart();
			Assert.True(game.Until(() => game.Find<UI_Dream>() != null));
			// The second argument gives the scene change a longer bound than the other waits,
			// which pass none.
			Assert.True(game.Until(() => SceneManager.CurrentScene == SceneManager.Scene.InGame, 1500), "the dream quest starts");

			ServerPlayer player = game.Server.State.Players.Values.Single();
			// Server and client must agree on the token, the quest, its quest token and the
			// player's id, and the client's tutorial step must sit at the dream quest.
			Assert.Equal(player.token, GlobalDataManager.I.m_Account.token);
			Assert.Equal(Master.DreamQuestId, player.questId);
			Assert.Equal(player.questToken, GlobalDataManager.I.m_CurrentGeneratedQuest.qt);
			Assert.Equal((int)Tutorual.Step.QuestDream, GlobalDataManager.I.m_Tutorial.step);
			Assert.Equal(player.info.id, GlobalDataManager.I.m_Player.info.id);
		}
	}

	[Fact]
	public void ARegisteredPlayerGetsTodaysLoginBonusThenTheNewsAndTheAreaMap()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.ToAreaMap();
			Assert.Equal("1000 Gold", player.presents.Single().name);
			Assert.Equal(1, GlobalDataManager.I.m_CurrentArea.areaId);
			Assert.Equal("Village Road", GlobalDataManager.I.m_CurrentArea.questList.locations.Single().name);

			// the area map asks for today's bonus too: it was given
			Assert.Null(game.Find<UI_DailyBonus>());
			// The present is still the only one after the area map's own request, so the same
			// day's bonus is not granted twice.
			Assert.Single(player.presents);
		}
	}

	[Fact]
	public void AReturningPlayerWhoseFirstQuestIsNotClearedDreamsAgainWithoutABonus()
	{
		using (GameWorld game = new GameWorld(false))
		{
			// The account exists before the title boots, and its tutorial is set back to the
			// dream, so Start signs in a returning player who has not cleared the first quest.
			ServerPlayer player = game.RegisteredDevice();
			player.tutorial = ServerPlayer.TutorialQuestDream;
			game.BootToTitle();
			game.TapStart();
			// This is checked straight after the tap with no wait: the id is expected to be in
			// place once TapStart returns.
			Assert.Equal(player.info.id, GlobalDataManager.I.m_Player.info.id);
			Assert.True(game.Until(() => game.Find<UI_Dream>() != null));
			Assert.True(game.Until(() => SceneManager.CurrentScene == SceneManager.Scene.InGame, 1500));
			// No present means this path gave no login bonus.
			Assert.Empty(player.presents);
			Assert.Equal(Master.DreamQuestId, player.questId);
		}
	}
}
