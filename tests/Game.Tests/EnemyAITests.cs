// An enemy in the battle acts through its AI, and the rules of whom it goes
// for: the most hated of those it has sensed; a hidden (stealthy) character is not sensed.
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection run one at a time, which these need because every BattleWorld
/// drives the one static Engine that other engine tests also use.
/// </summary>
[Collection("Engine")]
public class EnemyAITests
{
	[Fact]
	public void AnEnemyThatSeesThePlayerComesUpToHimAndAttacksInRange()
	{
		using (BattleWorld world = new BattleWorld())
		{
			Character enemy = world.Enemy(1);
			Assert.NotNull(((EnemyAIController)enemy.controller).aiRuntimeController.controller);
			Assert.True(world.Walk(0f, 1.5f, 0.3f));
			// The distance is measured before the enemy has moved, so that the check below can
			// require it to have closed by more than one unit.
			float distance = (enemy.myTransform.position - world.Me.myTransform.position).magnitude;
			int hp = world.Me.Hp;
			// The enemy must first move and then act; each wait fails if its state has not come
			// within its frame cap of 60 and then 120 frames.
			Assert.True(world.Game.Until(() => enemy.StateContext.CurrentState is CharacterStateMoveToPos, 60));
			Assert.True(world.Game.Until(() => enemy.StateContext.CurrentState is CharacterStateAction, 120));
			Assert.Equal(10000001, ((CharacterStateAction)enemy.StateContext.CurrentState).SkillId);
			Assert.True((enemy.myTransform.position - world.Me.myTransform.position).magnitude < distance - 1f);
			// The player's Hp was read before the approach, so any drop within 60 frames of the
			// action shows that the attack landed.
			Assert.True(world.Game.Until(() => world.Me.Hp < hp, 60));
		}
	}

	[Fact]
	public void TheEnemyGoesForWhomeverItHatesMost()
	{
		using (BattleWorld world = new BattleWorld())
		{
			Character enemy = world.Enemy(1);
			Character helper = CharacterManager.I.helper;
			// The third argument carries the hate here: the player is at 10 and the helper at 20,
			// so the helper leads.
			enemy.AddHate(world.Me, 0f, 10f);
			enemy.AddHate(helper, 0f, 20f);
			Assert.True(world.Game.Until(() => enemy.TargetObject == helper, 30));
			// Whether this adds to the 10 or replaces it, the player's hate is now at least 30,
			// which is above the helper's 20, so the target must switch.
			enemy.AddHate(world.Me, 0f, 30f);
			Assert.True(world.Game.Until(() => enemy.TargetObject == world.Me, 30));
		}
	}

	[Fact]
	public void AStealthyPlayerIsNotNoticed()
	{
		using (BattleWorld world = new BattleWorld())
		{
			Character enemy = world.Enemy(1);
			BattleWorld.Afflict(world.Me, Refer.Status.Stealth, 0);
			Assert.True(world.Walk(0f, 3.5f, 0.3f));
			Engine.Run(20);
			// After the walk and 20 more frames, the player has no key in HateMap, so the enemy
			// never sensed him.
			Assert.DoesNotContain(world.Me, enemy.HateMap.Keys);
		}
	}
}
