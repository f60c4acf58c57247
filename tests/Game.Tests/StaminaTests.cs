// Stamina recovery, as the area screen asks the player's model for it when a quest's
// stamina falls short: a crystal fills it; full stamina is not recovered; without crystals the
// crystal store is offered and nothing is recovered.
extern alias server;

using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class StaminaTests
{
	static Func<bool?> Recover()
	{
		bool? result = null;
		GlobalDataManager.I.m_Player.StaminaRecovery(ok => result = ok);
		return () => result;
	}

	[Fact]
	public void ACrystalFillsTheStamina()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper(setup: p => { p.stamina = 0; p.staminaAt = DateTime.Now; });
			Func<bool?> result = Recover();
			game.Answer("Yes");
			game.Answer("OK");
			Assert.True(result());
			Assert.Equal(server::GameServer.Master.StaminaMax(1), game.On(() => player.Stamina(DateTime.Now)));
			Assert.Equal(99, game.On(() => player.status.crystal));
			Assert.Equal(99, GlobalDataManager.I.m_Player.status.crystal);
		}
	}

	[Fact]
	public void FullStaminaIsNotRecovered()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper();
			Func<bool?> result = Recover();
			game.Answer("Yes");
			Assert.Equal("スタミナは既に最大まで回復しています。", game.Dialog());
			game.Answer("OK");
			Assert.True(result());
			Assert.Equal(100, game.On(() => player.status.crystal));
		}
	}

	[Fact]
	public void WithoutCrystalsTheStoreIsOfferedAndNothingRecovered()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper(crystal: 0, setup: p => { p.stamina = 0; p.staminaAt = DateTime.Now; p.info.birthday = "1990-04-01"; });
			Func<bool?> result = Recover();
			game.Answer("Yes");
			game.Answer("Yes");
			Assert.True(game.Until(() => game.Find<UI_Purchase>() != null), "the crystal store opens");
			game.Press(game.Find<UI_Purchase>(), "Button Close");
			Assert.False(result());
			Assert.Equal(0, game.On(() => player.Stamina(DateTime.Now)));
		}
	}
}
