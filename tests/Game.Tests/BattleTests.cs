// The battle on the stand-ins, driven through the engine's frames: entering the battle, the
// player's control and switching, the fighters' state machines and the HUD's extras.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Belongs to xUnit's "Engine" collection, so these tests never run in parallel with the other
/// classes of that collection; each test builds and disposes its own BattleWorld.
/// </summary>
[Collection("Engine")]
public class BattleTests
{
	[Fact]
	public void AGeneratedQuestLoadsTheInGameSceneWithThePartyTheEnemiesTheObjectsAndTheHud()
	{
		using (BattleWorld world = new BattleWorld())
		{
			Assert.Equal(SceneManager.Scene.InGame, SceneManager.CurrentScene);
			Player me = Assert.IsType<Player>(world.Me);
			Assert.Contains("10100000", me.name);
			Assert.IsType<UserController>(me.controller);
			Assert.IsType<FriendAIController>(CharacterManager.I.helper.controller);
			// Flat gives (x, z) rounded to a tenth, so these are the map's enemy spawn points
			// compared on the ground plane.
			Assert.Equal(new Vector3(0f, 6f), Flat(world.Enemy(1)));
			Assert.Equal(new Vector3(3f, 8f), Flat(world.Enemy(2)));
			Assert.All(CharacterManager.I.GetEnemies(), e => Assert.IsType<EnemyAIController>(e.controller));
			// The names are sorted before comparing, so the order of the stage's list does not
			// matter; an extra or missing placement type fails.
			Assert.Equal(new[] { "Door", "PoisonMushroom", "Pot", "StepOnSwitch", "TreasureBox" },
				StageManager.I.stageObjects.OfType<PlacementObject>().Select(o => o.GetType().Name).OrderBy(n => n).ToArray());
			Assert.NotNull(InGameManager.I.InGameUI);
			Assert.Equal("1-1", InGameManager.I.InGameUI.questName.text);
		}
	}

	[Fact]
	public void ThePlayerWalksWithTheStickAttacksWithATapAndSwitchesToAnotherMember()
	{
		using (BattleWorld world = new BattleWorld())
		{
			// The walk's own result is asserted, then the final distance is checked again against
			// the same 0.3 reach.
			Assert.True(world.Walk(-2f, -1f, 0.3f));
			Assert.True((Flat(world.Me) - new Vector3(-2f, -1f)).magnitude <= 0.3f);

			Host.TapField();
			PlayerStateAction action = Assert.IsType<PlayerStateAction>(world.Me.StateContext.CurrentState);
			Assert.Equal(10100, action.SkillId);	// the sword's first combo step

			// a tap on the second member's face in the HUD
			Character first = world.Me;
			// The switch is tapped only once the attacking member is back to idle.
			Assert.True(world.Game.Until(() => first.StateContext.CurrentState is CharacterStateIdle));
			UICamera.Tap(InGameManager.I.InGameUI.playerInfos[1].icon.chara.gameObject);
			// Both must hold at once: the current character is the second party slot and it
			// carries the user's controller.
			Assert.True(world.Game.Until(() => world.Me == InGameManager.I.players[1] && world.Me.controller is UserController));
			Assert.True(world.Me.gameObject.activeInHierarchy);
			// The new member is shown in the hierarchy while the old one's own active flag is
			// cleared.
			Assert.False(first.gameObject.activeSelf);
			Assert.Equal(1, InGameManager.I.CurrentCharacterSlotNo);
		}
	}

	[Fact]
	public void AMonsterHitByThePlayerTakesDamageAndFallsLeavingItsDropForThePicking()
	{
		using (BattleWorld world = new BattleWorld())
		{
			Character enemy = world.Enemy(2);
			Assert.True(world.Walk(3f, 8f, 1.2f));
			int hp = enemy.Hp;
			Host.TapField();
			// The hp was read just before the tap, so any drop within the cap of 60 comes from
			// this attack.
			Assert.True(world.Game.Until(() => enemy.Hp < hp, 60));
			// (attack - defence / 2) / 2, give or take 5 % (a critical hit halves the defence)
			float expected = (world.Me.AttackValue - enemy.defence.DefenseValue / 2f) / 2f;
			// Example: attack 100 and defence 40 give expected (100 - 20) / 2 = 40 and a range of
			// roughly 38 to 52; a critical, halving the defence, adds only defence / 8 = 5, which
			// the extra defence / 4 covers.
			Assert.InRange(hp - enemy.Hp, (int)(expected * 0.95f), (int)(expected * 1.05f + enemy.defence.DefenseValue / 4f));
			// The attacker must now be in the enemy's hate map.
			Assert.Contains(world.Me, enemy.HateMap.Keys);

			// Defeat walks to within 1.2 whenever the enemy is more than 1.6 away, taps, and waits
			// up to 30 for the action to end; it stops after 40 taps or at the enemy's death.
			Assert.True(world.Defeat(2));
			Assert.True(enemy.IsDead());
			// The quest's stage data at index 1 also marks enemy id 2 as no longer alive, not only
			// the character.
			Assert.False(InGameManager.I.stages[1].enemies.First(e => e.data.id == 2).IsAlive);
			// the rune it dropped lies where it fell, for the picking
			Host.Walk(enemy.myTransform.position, 0.2f);
			Assert.True(world.Game.Until(() => InGameManager.I.result.itemIds.Contains(100120), 30));
		}
	}

	[Fact]
	public void TheHudShowsTheMiniMapCursorsTheBossAppearLogsAndTheEventLog()
	{
		// With play: false the world is handed over before the stage plays, so the announcements
		// made at the stage's start can still be caught.
		using (BattleWorld world = new BattleWorld(play: false))
		{
			// the boss map's enemies are announced at the stage's start
			Assert.True(world.Game.Until(() => Object.FindObjectsOfType<UI_BossAppearLog>().Length == 2));
			Assert.True(world.Game.Until(() => BattleWorld.StageIs<StageManagerStatePlaying>()));
			// the party's and the enemies' cursors on the minimap
			CharaPosCursor[] cursors = Object.FindObjectsOfType<CharaPosCursor>();
			Assert.Contains(cursors, c => c.ParentCharacter == world.Me);
			Assert.Contains(cursors, c => c.ParentCharacter == world.Enemy(1));
			Assert.Contains(cursors, c => c.ParentCharacter == world.Enemy(2));

			// opening the treasure box is logged
			Assert.True(world.Walk(4f, 2f, 1.1f));
			Host.TapField();
			// Matches an event log label by its exact text, within a cap of 60.
			Assert.True(world.Game.Until(() => Object.FindObjectsOfType<UI_EventLog>().Any(l => l.label.text == "宝箱を開けた！"), 60));
		}
	}

	[Fact]
	public void AHelperOfEveryWeaponTypeRunsAFriendAIGraphWhoseStatesReadItsOwnParameters()
	{
		using (BattleWorld world = new BattleWorld())
		{
			foreach (Refer.WeaponType type in new[] { Refer.WeaponType.Sword, Refer.WeaponType.Glove, Refer.WeaponType.Axe, Refer.WeaponType.Spear, Refer.WeaponType.Bow, Refer.WeaponType.Rod })
			{
				// loaded as the battle loads its helper's (CharacterManager.LoadAsyncFriendUnit)
				AssetModel asset = ResourceManager.I.LoadAsyncRequest_Immediate("AISystem/Player/FriendAI_" + ((int)type).ToString("0000") + "00.asset", world.Me);
				Assert.True(world.Game.Until(() => asset.isDone));
				// A fresh controller is put on the helper's object for each type and removed again
				// at the end of the round.
				FriendAIController ai = CharacterManager.I.helper.gameObject.AddComponent<FriendAIController>();
				ai.SetupAIController(type, 0);
				AISystem.AIController graph = ai.aiRuntimeController.controller;
				// AttackSkillId is type * 10000 + 100, so a type whose int value is 1 expects
				// 10100.
				Assert.Equal((int)type * 10000 + 100, ((AISystem.IntParameter)graph.GetParameter("AttackSkillId")).Value);
				Assert.IsType<AISystem.GameObjectParameter>(graph.GetParameter("Leader"));
				foreach (AISystem.BaseNode node in graph.GetNodes())
					foreach (System.Reflection.FieldInfo field in node.GetType().GetFields())
					{
						AISystem.StoreParameterAttribute store = (AISystem.StoreParameterAttribute)System.Attribute.GetCustomAttribute(field, typeof(AISystem.StoreParameterAttribute));
						string name = store == null ? null : (string)field.GetValue(node);
						// Empty names and the attribute's default name are skipped; any other name
						// must resolve to a parameter of the attribute's declared type, so a
						// renamed or mistyped parameter fails here.
						if (!string.IsNullOrEmpty(name) && name != store.DefaultName) Assert.IsType(store.ParameterType, graph.GetParameter(name));
					}
				// These are destroyed immediately rather than at the frame's end, so the next
				// round starts without the previous components.
				Object.DestroyImmediate(ai.aiRuntimeController);
				Object.DestroyImmediate(ai);
			}
		}
	}

	[Fact]
	public void TheHelperGoesForAnEnemyThatComesNearAndHitsIt()
	{
		using (BattleWorld world = new BattleWorld())
		{
			Character helper = CharacterManager.I.helper, enemy = world.Enemy(1);
			Vector3 start = helper.myTransform.position;
			// the player lures the enemy over to the helper, then stands still (it hits nothing)
			world.Walk(0f, 2.5f, 0.3f);
			// The predicate is never true, so this is a plain wait that runs to its cap of 40.
			world.Game.Until(() => false, 40);
			// The player walks back next to the helper near the origin, pulling the enemy in
			// behind.
			world.Walk(0f, 0.5f, 0.3f);
			// The player never taps, so the enemy's hp dropping within the cap of 300 is the
			// helper's doing.
			Assert.True(world.Game.Until(() => enemy.Hp < enemy.MaxHp, 300));
			Assert.NotEqual(start, helper.myTransform.position);
		}
	}

	/// <summary>
	/// Returns (x, z, 0) with both rounded to one decimal, so positions that are slightly off still
	/// compare equal to the map's coordinates.
	/// </summary>
	static Vector3 Flat(StageObject o)
	{
		Vector3 p = o.myTransform.position;
		return new Vector3((float)System.Math.Round(p.x, 1), (float)System.Math.Round(p.z, 1));
	}
}
