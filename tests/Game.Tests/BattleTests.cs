using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("Engine")]
public class BattleTests
{
	[Fact]
	public void Probe()
	{
		var w = new System.IO.StreamWriter("/tmp/jbattle-probe.log"){AutoFlush=true}; Console.SetError(w);
		using (BattleWorld world = new BattleWorld())
		{
			world.Game.Until(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying, 600);
			Console.Error.WriteLine("STATE " + (StageManager.IsValid() ? "" + StageManager.I.StateContext.CurrentState : "none"));
			for (int i = 0; i < 10; i++)
			{
				world.Game.Until(() => false, 30);
				Character me = CharacterManager.I.myChara;
				Console.Error.WriteLine("T" + Time.time + " ME " + (me ? me.name + " " + me.myTransform.position + " hp " + me.Hp + " " + me.StateContext.CurrentState : "null"));
				foreach (Character e in CharacterManager.I.GetEnemies()) Console.Error.WriteLine("  EN " + e.name + " " + e.GetType().Name + " " + e.myTransform.position + " hp " + e.Hp + " " + e.StateContext.CurrentState + " ctrl " + e.controller);
			}
			foreach (MiniMap m in UnityEngine.Object.FindObjectsOfType<MiniMap>()) { Console.Error.Write("MINIMAP " + m.name + " parent " + (m.transform.parent ? m.transform.parent.name : "-") + ":"); foreach (Component c in m.GetComponents<Component>()) Console.Error.Write(" " + c.GetType().Name); Console.Error.WriteLine(); }
		}
	}
}
