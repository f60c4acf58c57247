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
			Console.Error.WriteLine("MOVE " + world.MoveTo(new Vector3(0, 0, 6f), 1.2f));
			for (int k = 0; k < 20; k++) world.TapField();
			Console.Error.WriteLine("MOVE2 " + world.MoveTo(new Vector3(3, 0, 8f), 1.2f));
			for (int i = 0; i < 20; i++)
			{
				for (int k = 0; k < 10; k++) world.TapField();
				Console.Error.WriteLine("STAGE " + StageManager.I.StateContext.CurrentState);
				Character me = CharacterManager.I.myChara;
				Console.Error.WriteLine("T" + Time.time + " ME " + (me ? me.name + " " + me.myTransform.position + " hp " + me.Hp + " " + me.StateContext.CurrentState : "null"));
				foreach (Character e in CharacterManager.I.GetEnemies()) Console.Error.WriteLine("  EN " + e.name + " " + e.GetType().Name + " " + e.myTransform.position + " hp " + e.Hp + " " + e.StateContext.CurrentState + " ctrl " + e.controller);
			}
			world.Game.Until(() => UnityEngine.Object.FindObjectOfType(typeof(UI_Result)) != null, 600);
			world.Game.Until(() => false, 200);
			Console.Error.WriteLine("SCREEN1\n" + Host.Screen());
			foreach (string b in new[] { "Button Chara Next", "Button Player Next" }) { Console.Error.WriteLine("TAP " + b + " " + Host.Tap(b, "UI_Result.OnButton")); world.Game.Until(() => false, 150); Console.Error.WriteLine("SCREEN " + b + "\n" + Host.Screen()); }
			Console.Error.WriteLine("TAP OK " + Host.Tap("Button OK", "UI_ResultRewardDialog.OnButton"));
			for (int f = 0; f < 30; f++) { world.Game.Until(() => false, 10); Console.Error.WriteLine("F" + f + " def=" + OutGameManager.m_DefaultScene + " scene=" + SceneManager.CurrentScene + " ogm=" + (OutGameManager.IsValid() ? OutGameManager.I.GetCurrentScene().ToString() : "-") + " stage=" + (StageManager.IsValid() ? "" + StageManager.I.StateContext.CurrentState : "-")); }
			Console.Error.WriteLine("SCREENEND\n" + Host.Screen());
			Console.Error.WriteLine("END " + SceneManager.CurrentScene + " " + OutGameManager.I);
			foreach (MiniMap m in UnityEngine.Object.FindObjectsOfType<MiniMap>()) { Console.Error.Write("MINIMAP " + m.name + " parent " + (m.transform.parent ? m.transform.parent.name : "-") + ":"); foreach (Component c in m.GetComponents<Component>()) Console.Error.Write(" " + c.GetType().Name); Console.Error.WriteLine(); }
		}
	}
}
