// Placement objects: a pot broken by the player's attack, the treasure box opened and its gold
// picked up, the switch that opens the door while it is stepped on. (The poison mushroom's trap is
// in StatusAilmentTests.)
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PlacementTests
{
	[Fact]
	public void APotBreaksUnderAttackAndTheTreasureBoxOpensItsGoldForThePicking()
	{
		using (BattleWorld world = new BattleWorld())
		{
			Pot pot = world.Placed<Pot>();
			Assert.True(world.Walk(-2f, 2f, 1.1f));
			Host.TapField();
			Assert.True(world.Game.Until(() => pot == null, 90));
			Assert.Contains(1, InGameManager.I.result.destroyObjectIds);
			Assert.True(StageManager.I.dropItems.Count(d => d != null && d.m_Item.type == Refer.ItemType.Hp) >= 3);

			TreasureBox box = world.Placed<TreasureBox>();
			Assert.True(world.Walk(4f, 2f, 1.1f));
			Host.TapField();
			Assert.True(world.Game.Until(() => box == null, 90));
			Assert.Contains(1, InGameManager.I.result.openTreasureIds);
			Assert.Equal(0, InGameManager.I.result.gold);
			Assert.True(world.Walk(4f, 2f, 0.2f));
			Assert.True(world.Game.Until(() => InGameManager.I.result.gold == 100, 30));
		}
	}

	[Fact]
	public void TheDoorOpensWhileTheSwitchIsSteppedOn()
	{
		using (BattleWorld world = new BattleWorld())
		{
			StepOnSwitch step = world.Placed<StepOnSwitch>();
			Door door = world.Placed<Door>();
			Assert.False(door.IsOpen);
			Assert.True(world.Walk(-4f, -4f, 0.2f));
			Assert.True(world.Game.Until(() => step.IsValid && door.IsOpen, 10));
			Assert.True(world.Walk(-2f, -2f, 0.2f));
			Assert.True(world.Game.Until(() => !step.IsValid && !door.IsOpen, 10));
		}
	}
}
