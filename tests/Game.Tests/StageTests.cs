// The stage's course: the stage flow, pause and retire, continue after a wipe-out, and the rules of a stage's end: a boss map is cleared when its enemies are down,
// the goal warp clears the stage, a wiped-out party that does not continue fails the quest.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class StageTests
{
	[Fact]
	public void TheStageGoesFromItsSettingThroughPlayToClearAndResultWhenItsEnemiesAreDown()
	{
		using (BattleWorld world = new BattleWorld(play: false))
		{
			List<string> states = new List<string>();
			// record samples the current state's type name and appends it only when it differs
			// from the last entry. It always returns false, so it never ends an Until; each wait
			// ends on its own condition.
			Func<bool> record = () =>
			{
				// Before StageManager exists, or while it has no state, this gives null, which is
				// not recorded.
				string state = StageManager.IsValid() && StageManager.I.StateContext.CurrentState != null ? StageManager.I.StateContext.CurrentState.GetType().Name : null;
				if (state != null && (states.Count == 0 || states[states.Count - 1] != state)) states.Add(state);
				return false;
			};
			// record comes first in the condition, so it runs on every check before the state
			// test.
			Assert.True(world.Game.Until(() => record() || BattleWorld.StageIs<StageManagerStatePlaying>()));
			// The stage can only clear once both Defeat calls have brought their enemies down.
			Assert.True(world.Defeat(1));
			Assert.True(world.Defeat(2));
			Assert.True(world.Game.Until(() => record() || BattleWorld.StageIs<StageManagerStateResult>(), 600));
			record();
			// Talking states are dropped before the comparison, so talk scenes between the other
			// states do not change the expected order.
			Assert.Equal(new[] { "StageManagerStateFirstSetting", "StageManagerStateSetting", "StageManagerStateStageIn", "StageManagerStatePlaying", "StageManagerStateStageClear", "StageManagerStateResult" },
				states.Where(s => s != "StageManagerStateTalking").ToArray());
		}
	}

	[Fact]
	public void ThePauseButtonStopsTheBattleAndRetiringEndsTheQuestOnTheServer()
	{
		using (BattleWorld world = new BattleWorld())
		{
			Assert.True(Host.Tap("pauseButton"));
			Engine.Run(2);
			Assert.True(InGameManager.I.InGameUI.IsOpenPauseDialog);
			// A time scale of 0 is what stops the battle while the pause dialog is open.
			Assert.Equal(0f, TimeManager.I.TimeScale);

			UI_InGamePauseMenu menu = world.Game.Find<UI_InGamePauseMenu>();
			world.Game.Press(menu, "retireButton", "OnClickRetire");
			world.Game.Tap("Button (Yes) Dialog", "UI_Common.OnClick");
			Assert.True(world.Game.Until(() => BattleWorld.StageIs<StageManagerStateStageFail>()));
			// The quest token is read under the server state's lock. A null token means the server
			// has ended the quest.
			Assert.True(world.Game.Until(() => { lock (world.Game.Server.State) return world.Player.questToken == null; }));
			BackToTheArea(world);
		}
	}

	[Fact]
	public void AWipedOutPartyContinuesForCrystalsAndPlaysOn()
	{
		using (BattleWorld world = new BattleWorld())
		{
			int crystals = world.Player.status.crystal;
			WipeOut();
			// Both the Continue state and its enabled dialog are awaited, so the Yes press reaches
			// a dialog that is ready.
			Assert.True(world.Game.Until(() => BattleWorld.StageIs<StageManagerStateContinue>() && UIManager.I.CommonUI.ContinueDialog.IsEnable()));
			world.Game.Press(UIManager.I.CommonUI.ContinueDialog, "Button Yes");
			Assert.True(world.Game.Until(() => BattleWorld.StageIs<StageManagerStatePlaying>()));
			// The same player object stays in slot 0, now back at full HP.
			Assert.Same(InGameManager.I.players[0], world.Me);
			Assert.Equal(world.Me.MaxHp, world.Me.Hp);
			// The continue cost 5 crystals on the server.
			lock (world.Game.Server.State) Assert.Equal(crystals - 5, world.Player.status.crystal);
		}
	}

	[Fact]
	public void AWipedOutPartyThatDoesNotContinueFailsTheQuest()
	{
		using (BattleWorld world = new BattleWorld())
		{
			WipeOut();
			Assert.True(world.Game.Until(() => UIManager.I.CommonUI.ContinueDialog.IsEnable()));
			world.Game.Press(UIManager.I.CommonUI.ContinueDialog, "Button No");
			// "are you sure?": yes, the quest ends
			string sure = MessageManager.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION);
			// The confirmation reuses ContinueDialog, so the wait also checks that the screen
			// shows its text. The next Yes then answers the confirmation and not the first
			// question.
			Assert.True(world.Game.Until(() => UIManager.I.CommonUI.ContinueDialog.IsEnable() && Host.Screen().Contains(sure)));
			world.Game.Press(UIManager.I.CommonUI.ContinueDialog, "Button Yes");
			Assert.True(world.Game.Until(() => BattleWorld.StageIs<StageManagerStateStageFail>()));
			BackToTheArea(world);
		}
	}

	[Fact]
	public void TheGoalWarpClearsTheStageWithItsEnemiesStillStanding()
	{
		using (BattleWorld world = new BattleWorld())
		{
			// The walk takes the player to the goal warp at z 14 before any enemy is fought.
			Host.Walk(new Vector3(0f, 0f, 14f), 0.2f);
			Assert.True(world.Game.Until(() => !BattleWorld.StageIs<StageManagerStatePlaying>(), 60));
			Assert.True(BattleWorld.StageIs<StageManagerStateStageClear>());
			// An enemy of stages[1] is still alive, so the clear came from the warp and not from a
			// defeat.
			Assert.Contains(InGameManager.I.stages[1].enemies, e => e.IsAlive);
		}
	}

	// the failed quest's hint is read; the game goes back to the area
	static void BackToTheArea(BattleWorld world)
	{
		Assert.True(world.Game.Until(() => UIManager.I.CommonUI.CurrentDialog.IsEnable(), 300));
		world.Game.Tap("Button (OK) Dialog", "UI_Common.OnClick");
		// The failed quest ends in the OutGame scene, on its area screen.
		Assert.True(world.Game.Until(() => SceneManager.CurrentScene == SceneManager.Scene.OutGame && OutGameManager.IsValid() && OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Area, 300));
	}

	// the user's party falls (the helper still stands)
	static void WipeOut()
	{
		// Null entries and the helper are skipped. Every other player's HP is set to 0.
		foreach (Player p in InGameManager.I.players.Where(p => p != null && p != CharacterManager.I.helper)) p.Hp = 0;
	}
}
