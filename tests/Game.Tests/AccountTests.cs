// Taking over an account at the title, registering a transferable account (as the
// title recommends it, and from the options), changing its password and its secret question; the
// screens' own checks of the input, the server's refusals, and Google's sign-in, which finds no
// account on this device.
extern alias server;

using System.Linq;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class AccountTests
{
	/// <summary>
	/// Sets the named child's UIInput value directly, without key presses. Transform.Find gives
	/// null for a name it does not find, and the test then fails with a NullReferenceException.
	/// </summary>
	static void Type(Component screen, string input, string text)
	{
		screen.transform.Find(input).GetComponent<UIInput>().value = text;
	}

	// a player of the server with a mail account (password "secret1")
	static ServerPlayer AccountHolder(GameWorld game, ServerPlayer player = null)
	{
		// All edits happen under the lock on the server's state object, so code locking that
		// object sees them together.
		lock (game.Server.State)
		{
			// With no player given, a new one is created with a fresh Guid in N form, 32 hex
			// digits without hyphens. ToAreaMap passes the device's own player instead.
			if (player == null) player = game.Server.State.CreatePlayer(System.Guid.NewGuid().ToString("N"));
			player.accountMail = "ann@example.com";
			player.accountPassword = "secret1";
			player.secretQuestionType = 1;
			player.secretQuestionAnswer = "Rex";
			// Besides the credentials, the player's info is marked advanced with the same mail;
			// this is the mail the registering test later finds taken.
			player.info.advanced = 1;
			player.info.isAdvancedUser = true;
			player.info.advancedUserMail = player.accountMail;
		}
		return player;
	}

	// the signed-in player opens the options and their account page
	static UI_AccountRegister OpenAccount(GameWorld game)
	{
		// Needs the menu of the area map, so it is called after ToAreaMap.
		game.Tap("Button Option", "UI_Menu.OnButtonOption");
		game.Tap("Button Account", "UI_Option.OnButton");
		return game.Find<UI_AccountRegister>();
	}

	[Fact]
	public void ANewDeviceTakesOverAnAccountWithItsMailAndPassword()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer holder = AccountHolder(game);
			Assert.True(game.Until(() => game.Find<UI_Title>().transform.Find("m_ButtonAdvanced").gameObject.activeSelf));
			game.Tap("Button (btn_advanced)", "UI_Title.OnClick");
			UI_AccountLogin login = game.Find<UI_AccountLogin>();
			game.Tap("Button Menu Wcat", "UI_AccountLogin.OnButton");
			Type(login, "m_InputWcatEmail", "ann@example.com");
			Type(login, "m_InputWcatPassword", "secret1");
			game.Tap("Button Wcat OK", "UI_AccountLogin.OnButton");
			game.ReadDialog("ログインに成功しました。");
			// The login screen closes on success, before the news opens.
			Assert.Null(game.Find<UI_AccountLogin>());

			// the news, then the area map with today's login bonus and the news again
			game.CloseNews();
			game.ReadDialog("1000 Gold");
			game.CloseNews();
			Assert.True(game.Until(() => game.AtMap()), "the area map");
			// The device now holds the holder's token and player id, and the server still has one
			// player, so no new player was made for the device.
			Assert.Equal(holder.token, GlobalDataManager.I.m_Account.token);
			Assert.Equal(holder.info.id, GlobalDataManager.I.m_Player.info.id);
			Assert.Single(game.Server.State.Players);
		}
	}

	[Fact]
	public void TakingOverNeedsTheMailTheRightPasswordAndAGoogleAccountTheServerKnows()
	{
		using (GameWorld game = new GameWorld())
		{
			AccountHolder(game);
			game.Tap("Button (btn_advanced)", "UI_Title.OnClick");
			UI_AccountLogin login = game.Find<UI_AccountLogin>();
			game.Tap("Button Menu Wcat", "UI_AccountLogin.OnButton");
			game.Tap("Button Wcat OK", "UI_AccountLogin.OnButton");
			// With both fields empty the screen answers with its own message rather than an ERR_
			// key from the server.
			game.ReadDialog("メールアドレスを入力してください");

			Type(login, "m_InputWcatEmail", "ann@example.com");
			Type(login, "m_InputWcatPassword", "wrong-password");
			game.Tap("Button Wcat OK", "UI_AccountLogin.OnButton");
			game.ReadDialog("ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD");

			game.Tap("Button Wcat Back", "UI_AccountLogin.OnButton");
			game.Tap("Button Menu Google", "UI_AccountLogin.OnButton");
			Type(login, "m_InputGoogle_iOSEmail", "ann@example.com");
			Type(login, "m_InputGoogle_iOSPassword", "secret1");
			game.Tap("Button Google iOS OK", "UI_AccountLogin.OnButton");
			// The right mail and password are still refused on the Google path: no Google account
			// here is known to the server.
			game.ReadDialog("ERR_REGISTER_GOOGLE_VALIDATION_FALSE");

			game.Tap("Button Google iOS Back", "UI_AccountLogin.OnButton");
			game.Tap("Button Menu Back", "UI_AccountLogin.OnButton");
			Assert.True(game.Until(() => game.Find<UI_AccountLogin>() == null));
			// Backing out leaves no token, so nobody is signed in.
			Assert.True(string.IsNullOrEmpty(GlobalDataManager.I.m_Account.token));
		}
	}

	[Fact]
	public void APlayerRegistersAMailAccountWhenTheTitleRecommendsItThenGetsHisBonus()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.RegisteredDevice();
			player.info.birthday = "2000-01-01";
			game.BootToTitle();
			game.TapStart();
			Assert.True(game.Until(() => game.Find<UI_AdvancedRecommend>() != null), "the recommendation");
			game.Tap("ButtonYes", "UI_AdvancedRecommend.OnButton");
			UI_AccountRegister register = game.Find<UI_AccountRegister>();
			game.Tap("Button Menu Wcat", "UI_AccountRegister.OnButton");
			Type(register, "m_InputWcatEmail", "bob@example.com");
			Type(register, "m_InputWcatPassword", "secret1");
			Type(register, "m_InputWcatPasswordConfirm", "secret1");
			// The popup value SECRET_Q_2 reaches the server as secretQuestionType 2, just as
			// SECRET_Q_3 gives 3 in the question test.
			register.transform.Find("m_PopupListWcatSecretQuestion").GetComponent<UIPopupList>().value = "SECRET_Q_2";
			Type(register, "m_InputWcatSecretAnswer", "Rex");
			game.Tap("Button Wcat OK", "UI_AccountRegister.OnButton");
			game.ReadDialog("REGISTER_COMPLETE");
			Assert.True(game.Until(() => game.Find<UI_AdvancedRecommend>() == null));
			Assert.Equal("bob@example.com", player.accountMail);
			Assert.Equal(2, player.secretQuestionType);
			Assert.True(GlobalDataManager.I.m_Player.info.IsAdvanced);

			// The login bonus and the news come only after registering, with one news screen here
			// against two in the takeover.
			game.ReadDialog("1000 Gold");
			game.CloseNews();
			Assert.True(game.Until(() => game.AtMap()));
		}
	}

	[Fact]
	public void RegisteringChecksThePasswordsLocallyAndATakenMailOnTheServer()
	{
		using (GameWorld game = new GameWorld(false))
		{
			AccountHolder(game);
			ServerPlayer player = game.ToAreaMap();
			UI_AccountRegister register = OpenAccount(game);
			game.Tap("Button Menu Wcat", "UI_AccountRegister.OnButton");
			Type(register, "m_InputWcatEmail", "ann@example.com");
			// short has five characters and is refused locally; secret1, with seven, passes this
			// check.
			Type(register, "m_InputWcatPassword", "short");
			game.Tap("Button Wcat OK", "UI_AccountRegister.OnButton");
			game.ReadDialog("REGISTER_ERR_PASSWORD_SHORTAGE");

			Type(register, "m_InputWcatPassword", "secret1");
			Type(register, "m_InputWcatPasswordConfirm", "secret2");
			game.Tap("Button Wcat OK", "UI_AccountRegister.OnButton");
			// The first tap had an empty confirmation yet got the length error, so length is
			// checked before the two passwords are compared.
			game.ReadDialog("REGISTER_ERR_PASSWORD_MISMATCH");

			Type(register, "m_InputWcatPasswordConfirm", "secret1");
			Type(register, "m_InputWcatSecretAnswer", "Rex");
			game.Tap("Button Wcat OK", "UI_AccountRegister.OnButton");
			// The passwords and the answer now pass the screen's checks, so this refusal comes
			// from the server because the mail is taken; the device's mail stays empty.
			game.ReadDialog("ERR_REGISTER_ALREADY_REGISTERED_EMAIL");
			Assert.Equal(string.Empty, player.accountMail);

			// Google: the device has no account to offer
			game.Tap("Button Wcat Back", "UI_AccountRegister.OnButton");
			game.Tap("Button Menu Google", "UI_AccountRegister.OnButton");
			Type(register, "m_InputGooglePassword", "secret1");
			game.Tap("Button Google OK", "UI_AccountRegister.OnButton");
			// Only a password is typed. With no Google account on the device the screen refuses,
			// and the player stays not advanced.
			game.ReadDialog("REGISTER_ERR_ACCOUNT_INVALID");
			Assert.False(GlobalDataManager.I.m_Player.info.IsAdvanced);
		}
	}

	[Fact]
	public void AnAccountHolderChangesHisPasswordOnceHeGivesTheCurrentOne()
	{
		using (GameWorld game = new GameWorld(false))
		{
			// The setup turns the device's own player into the account holder before the title
			// boots.
			ServerPlayer player = game.ToAreaMap(p => AccountHolder(game, p));
			OpenAccount(game);
			game.Tap("Button Account Password", "UI_AccountRegister.OnButton");
			UI_AccountChangePassword change = game.Find<UI_AccountChangePassword>();
			Assert.True(change.gameObject.activeSelf);

			Type(change, "inputOldPassword", "secret1");
			Type(change, "inputNewPassword", "new");
			game.Tap("ButtonChenge", "UI_AccountChangePassword.OnButton");
			// The current password is right, but the new one, three characters long, fails the
			// length check first.
			game.ReadDialog("REGISTER_ERR_PASSWORD_SHORTAGE");

			Type(change, "inputOldPassword", "secret9");
			Type(change, "inputNewPassword", "secret2");
			Type(change, "inputConfirmPassword", "secret2");
			game.Tap("ButtonChenge", "UI_AccountChangePassword.OnButton");
			// A good new password with a wrong current one is refused by the server, and the
			// stored password stays.
			game.ReadDialog("ERR_WCAT_CHANGE_PASSWORD_DIFFERENT_PASSWORD");
			Assert.Equal("secret1", player.accountPassword);

			Type(change, "inputOldPassword", "secret1");
			// Only the current password is retyped; the new one and its confirmation keep secret2
			// from before.
			game.Tap("ButtonChenge", "UI_AccountChangePassword.OnButton");
			game.ReadDialog("REGISTER_COMPLETE_PASSWORD");
			Assert.Equal("secret2", player.accountPassword);
			// On success the change screen hides itself.
			Assert.False(change.gameObject.activeSelf);
		}
	}

	[Fact]
	public void AnAccountHolderChangesHisSecretQuestionWithAnAnswerOfFittingLength()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.ToAreaMap(p => AccountHolder(game, p));
			OpenAccount(game);
			game.Tap("Button Account Question", "UI_AccountRegister.OnButton");
			UI_AccountChangeQuestion change = game.Find<UI_AccountChangeQuestion>();
			change.transform.Find("popupListSecretQuestion").GetComponent<UIPopupList>().value = "SECRET_Q_3";

			game.Tap("ButtonChenge", "UI_AccountChangeQuestion.OnButton");
			// A question chosen with no answer is refused.
			game.ReadDialog("REGISTER_ERR_QUESTION_INVALID");

			Type(change, "inputSecretAnswer", new string('x', 40));
			game.Tap("ButtonChenge", "UI_AccountChangeQuestion.OnButton");
			// Forty characters are too long for the answer, while Blue, with four, is accepted.
			game.ReadDialog("ERR_WCAT_CHANGE_SECRET_QUESTION_TOO_LONG");

			Type(change, "inputSecretAnswer", "Blue");
			game.Tap("ButtonChenge", "UI_AccountChangeQuestion.OnButton");
			game.ReadDialog("REGISTER_COMPLETE_QUESTION");
			Assert.Equal(3, player.secretQuestionType);
			Assert.Equal("Blue", player.secretQuestionAnswer);
			Assert.False(change.gameObject.activeSelf);
		}
	}

	[Fact]
	public void APlayerWithANameRenamesHimselfAndWritesACommentInHisProfile()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.ToAreaMap(p => p.info.modiedName = 1);
			game.Tap("Button Status", "UI_Menu.OnButton");
			Assert.NotNull(game.Find<UI_UserStatus>());

			game.Tap("Button Name Edit", "UI_UserStatus.OnButton");
			UI_UpdateName rename = game.Find<UI_UpdateName>();
			Type(rename, "m_InputName", "Annabelle Lee");
			game.Tap("Button OK", "UI_UpdateName.OnButton");
			// Annabelle Lee, thirteen characters with its space, is over the name limit; Ann
			// passes and then needs a Yes on the confirmation.
			game.ReadDialog("SYS_NAME_WARNING_OVER");
			Type(rename, "m_InputName", "Ann");
			game.Tap("Button OK", "UI_UpdateName.OnButton");
			game.ReadDialog("SYS_NAME_CONFIRM", "Yes");
			Assert.True(game.Until(() => game.Find<UI_UpdateName>() == null));
			Assert.Equal("Ann", player.info.name);
			Assert.Equal("Ann", game.Find<UI_UserStatus>().transform.Find("m_LabelName").GetComponent<UILabel>().text);

			game.Tap("Button Comment Edit", "UI_UserStatus.OnButton");
			Type(game.Find<UI_UpdateComment>(), "m_InputComment", "Hello\nall");
			game.Tap("Button OK", "UI_UpdateComment.OnButton");
			game.ReadDialog("コメントを編集しました。");
			Assert.True(game.Until(() => game.Find<UI_UpdateComment>() == null));
			// The comment's newline is stored and shown as a space.
			Assert.Equal("Hello all", player.info.comment);
			Assert.Equal("Hello all", game.Find<UI_UserStatus>().transform.Find("m_LabelComment").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void TheMailInputTurnsCharactersThatMailCannotCarryIntoStars()
	{
		// The input is tested on its own GameObject, with no GameWorld; OnSubmit rewrites the
		// value in place.
		UIInputWcatValidation validation = new GameObject("Input").AddComponent<UIInputWcatValidation>();
		UIInput input = validation.gameObject.AddComponent<UIInput>();
		input.value = "ann\u2460@example.com\U0001F600";
		validation.OnSubmit();
		Assert.Equal("ann*@example.com*", input.value);
	}
}
