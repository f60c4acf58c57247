// Status ailments: the poison mushroom's poison, and each ailment's effect and end as a hit
// of the attack table sets it up (Character.SetupStatus): the ones that stop the character from
// acting, burning, slowing, darkness.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class StatusAilmentTests
{
	[Fact]
	public void ThePoisonMushroomPoisonsThePlayerWhoLosesHpUntilThePoisonWearsOff()
	{
		using (BattleWorld world = new BattleWorld())
		{
			// Walking to (2, -3) brings the player to the mushroom. The poison then shows as a
			// magenta tint.
			Assert.True(world.Walk(2f, -3f, 0.4f));
			Assert.True(world.Game.Until(() => world.Me.GetStatus(Refer.Status.Poison) != null, 30));
			Assert.Equal(Color.magenta, world.Me.StatusColor);
			// The player steps back to the origin before the HP is counted.
			Assert.True(world.Walk(0f, 0f, 0.4f));
			int hp = world.Me.Hp;
			Engine.Run(65);		// a tick of 10 every 2 seconds
			Assert.Equal(hp - 10, world.Me.Hp);
			Assert.True(world.Game.Until(() => world.Me.GetStatus(Refer.Status.Poison) == null, 300));
			Assert.Equal(Color.white, world.Me.StatusColor);
			hp = world.Me.Hp;
			// Once the poison is gone, the same 65 steps leave HP unchanged.
			Engine.Run(65);
			Assert.Equal(hp, world.Me.Hp);
		}
	}

	[Theory]
	[InlineData(Refer.Status.Stun, 5f)]
	[InlineData(Refer.Status.Stickiness, 10f)]
	[InlineData(Refer.Status.Freeze, 10f)]
	[InlineData(Refer.Status.Shock, 3f)]
	public void AnAilmentThatStopsTheCharacterKeepsItFromAttackingForItsTime(Refer.Status status, float seconds)
	{
		using (BattleWorld world = new BattleWorld())
		{
			BattleWorld.Afflict(world.Me, status, 0);
			Host.TapField();
			// A tap while afflicted does not start the action state.
			Assert.False(world.Me.StateContext.CurrentState is PlayerStateAction);
			// The time is converted to steps at 30 per second, plus five to spare. Stun's 5
			// seconds, for example, gives 155 steps.
			Engine.Run((int)(seconds * 30f) + 5);
			Assert.Null(world.Me.GetStatus(status));
			Host.TapField();
			Assert.IsType<PlayerStateAction>(world.Me.StateContext.CurrentState);
		}
	}

	[Fact]
	public void BurningTakesAShareOfTheMaxHpEveryThreeSecondsForFifteen()
	{
		using (BattleWorld world = new BattleWorld())
		{
			BattleWorld.Afflict(world.Me, Refer.Status.Burning, 10);
			int hp = world.Me.Hp;
			// 95 steps is just over three seconds, so one tick has passed. With a value of 10 it
			// takes MaxHp / 10 in integer division; a MaxHp of 250 loses 25.
			Engine.Run(95);
			Assert.Equal(hp - world.Me.MaxHp / 10, world.Me.Hp);
			Assert.True(world.Game.Until(() => world.Me.GetStatus(Refer.Status.Burning) == null, 400));
			Assert.Equal(Color.white, world.Me.StatusColor);
		}
	}

	[Fact]
	public void SlowingLowersTheMoveSpeedUntilItEnds()
	{
		using (BattleWorld world = new BattleWorld())
		{
			// A value of 50 halves the move speed coefficient to 0.5.
			BattleWorld.Afflict(world.Me, Refer.Status.SpeedDown, 50);
			Engine.Run(2);
			Assert.Equal(0.5f, world.Me.MoveSpeedCoefficient);
			Assert.True(world.Game.Until(() => world.Me.GetStatus(Refer.Status.SpeedDown) == null, 400));
			Assert.Equal(1f, world.Me.MoveSpeedCoefficient);
		}
	}

	[Fact]
	public void ADarkenedEnemyLosesItsTargetUntilTheDarknessEnds()
	{
		using (BattleWorld world = new BattleWorld())
		{
			Character enemy = world.Enemy(1);
			CharacterManager.I.helper.gameObject.SetActive(false);	// the helper would fell the wandering enemy
			Assert.True(world.Walk(0f, 3f, 0.5f));
			// The enemy must first take the player as its target, so the darkness has a target to
			// take away.
			Assert.True(world.Game.Until(() => enemy.TargetObject != null, 60));
			BattleWorld.Afflict(enemy, Refer.Status.Darkness, 0);
			Assert.True(world.Game.Until(() => enemy.TargetObject == null, 30));
			Assert.True(world.Game.Until(() => enemy.GetStatus(Refer.Status.Darkness) == null, 400));
			Assert.True(world.Game.Until(() => enemy.TargetObject != null, 60));
		}
	}

}
