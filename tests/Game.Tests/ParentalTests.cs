// The parental lock (UI_ParentalLock) set and reset from the options with its password.
extern alias server;

using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class ParentalTests
{
	// the lock's page opened by that option button, the password typed into its input
	static void Type(GameWorld game, string optionButton, string input, string password)
	{
		// Type does not open the options itself; each caller first taps the menu's option button,
		// and this tap then picks the lock's ON or OFF button.
		game.Tap(optionButton, "UI_Option.OnButton");
		Assert.NotNull(game.Find<UI_ParentalLock>());
		FriendWorld.Live(input).GetComponent<UIInput>().value = password;
	}

	[Fact]
	public void TheParentalLockGoesOnWithAPasswordAndOffWithTheSame()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer me = game.Member();
			game.Tap("Button Option", "UI_Menu.OnButtonOption");
			Type(game, "Button Parent ON", "m_InputPasswordRegister", "1234");
			FriendWorld.Live("m_InputPasswordConfirmRegister").GetComponent<UIInput>().value = "1234";
			// The register input and its confirmation both hold "1234" here, and the lock goes on.
			game.Tap("Button OK Register", "UI_ParentalLock.OnButton");
			Assert.StartsWith("ご家族安心設定をONにしました。", game.Dialog());
			game.Answer("OK");
			// The lock page closes after the dialog is answered, and both the client's
			// IsParentPassSet and the server's parentPass report the lock as set.
			Assert.True(game.Until(() => game.Find<UI_ParentalLock>() == null));
			Assert.True(GlobalDataManager.I.m_Player.info.IsParentPassSet);
			lock (game.Server.State) Assert.Equal(1, me.info.parentPass);

			Type(game, "Button Parent OFF", "m_InputPasswordUnregister", "1234");
			game.Tap("Button OK Unregister", "UI_ParentalLock.OnButton");
			Assert.Equal("ご家族安心設定をOFFにしました。", game.Dialog());
			game.Answer("OK");
			Assert.False(GlobalDataManager.I.m_Player.info.IsParentPassSet);
			lock (game.Server.State) Assert.Equal(0, me.info.parentPass);
		}
	}

	[Fact]
	public void AWrongPasswordOrConfirmationLeavesTheLockAsItWas()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer me = game.Member();
			game.Tap("Button Option", "UI_Menu.OnButtonOption");
			Type(game, "Button Parent ON", "m_InputPasswordRegister", "1234");
			FriendWorld.Live("m_InputPasswordConfirmRegister").GetComponent<UIInput>().value = "4321";
			game.Tap("Button OK Register", "UI_ParentalLock.OnButton");
			// A confirmation differing from the password gets a dialog starting with
			// ERR_USER_SETPASSWORD_DB_ERROR, and the page stays open with nothing set.
			Assert.StartsWith("ERR_USER_SETPASSWORD_DB_ERROR", game.Dialog());
			game.Answer("OK");
			Assert.NotNull(game.Find<UI_ParentalLock>());
			Assert.False(GlobalDataManager.I.m_Player.info.IsParentPassSet);
			game.Tap("Button Back", "UI_ParentalLock.OnButton");
			Assert.True(game.Until(() => game.Find<UI_ParentalLock>() == null));

			lock (game.Server.State)
			{
				me.info.parentPass = 1;
				// The lock is set straight on the server with the password "1234", so the OFF
				// attempt below is checked against it.
				me.parentPassword = "1234";
			}
			Type(game, "Button Parent OFF", "m_InputPasswordUnregister", "9999");
			game.Tap("Button OK Unregister", "UI_ParentalLock.OnButton");
			// The wrong "9999" gets a dialog starting with ERR_USER_CHECKPASSWORD_DB_ERROR, the
			// page stays, and the server's parentPass stays 1.
			Assert.StartsWith("ERR_USER_CHECKPASSWORD_DB_ERROR", game.Dialog());
			game.Answer("OK");
			Assert.NotNull(game.Find<UI_ParentalLock>());
			lock (game.Server.State) Assert.Equal(1, me.info.parentPass);
		}
	}
}
