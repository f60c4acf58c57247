/*
 * URLs of the player and the account: registration and the check at the title, asset versions,
 * login bonus, profile (name, comment, birthday, invite code), parental lock and spending stopper,
 * stamina, transferable accounts (mail account; Google accounts are not reachable from here: the
 * device has none, so they always fail validation).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App.Network;

namespace GameServer
{
	public sealed partial class Api
	{
		private const int NameLengthMax = 12;
		private const int CommentLengthMax = 40;
		private const int PasswordLengthMin = 6;
		private const int MailLengthMax = 64;
		private const int SecretAnswerLengthMax = 32;

		//==========================================================================================
		// Registration, start-up
		//==========================================================================================

		/// <summary>
		/// UserRegisterSendParam (d: device id) -> UserRegisterModel: a new player, whose token the
		/// answer sets.
		/// </summary>
		[Url("ajax/regist/create")]
		object RegistCreate(Call call)
		{
			Player player = State.CreatePlayer(State.NewToken());
			player.deviceId = call.OptStr("d");
			call.SessionPlayer = player;
			return PlayerData(player);
		}

		/// <summary>
		/// CheckRegisterModel: the player's data (today's login bonus counted in its status), or
		/// ERR_AUTH_FAILED without a token.
		/// </summary>
		[Url("ajax/regist/check")]
		object RegistCheck(Call call)
		{
			if (!call.HasToken)
			{
				throw new ApiException(Error.ERR_AUTH_FAILED, new Dictionary<string, object> { { "recommendUpdate", false } });
			}
			Player player = call.Player;
			player.info.lastLogin = State.Now().ToString("yyyy-MM-dd HH:mm:ss");
			GiveLoginBonus(player);
			Dictionary<string, object> data = PlayerData(player);
			data["recommendUpdate"] = false;
			data["achievements"] = new List<object>();
			return data;
		}

		/// <summary>
		/// AssetBundleVersionModel: the asset versions (none: this server holds no asset bundles,
		/// the client reads its assets locally), and the caller's info and status; a banned caller
		/// gets ERR_BAN_USER with them, a resigned one ERR_RESIGNED_USER.
		/// </summary>
		[Url("ajax/asset/version")]
		object AssetVersion(Call call)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (call.HasToken)
			{
				result["userInfo"] = call.Player.info;
				result["userStatus"] = call.Player.status;
				if (call.Player.banned || call.Player.resigned)
				{
					throw new ApiException(call.Player.banned ? Error.ERR_BAN_USER : Error.ERR_RESIGNED_USER, result);
				}
			}
			return new Reply { result = result, assetVersion = new List<AssetVersionInfo>() };
		}

		/// <summary>
		/// AssetsModel: the list of the server's asset bundles (none).
		/// </summary>
		[Url("ajax/asset/list")]
		object AssetList(Call call)
		{
			return new Reply { fields = new Dictionary<string, object> { { "assetBundleList", new List<AssetVersionInfo>() } } };
		}

		/// <summary>
		/// On the first sign-in of a day of a player past the first quest (the one the title shows
		/// the bonus), the next day of the 7-day round goes to the present box, to be shown by
		/// ajax/user/loginbonus.
		/// </summary>
		void GiveLoginBonus(Player player)
		{
			DateTime today = State.Now().Date;
			if (player.lastLoginBonus == today || player.tutorial == Player.TutorialQuestDream)
			{
				return;
			}
			player.lastLoginBonus = today;
			player.loginCount++;
			Present bonus = Master.LoginBonus[(player.loginCount - 1) % Master.LoginBonus.Count];
			player.loginBonus = State.AddPresent(player, bonus.type, bonus.val, bonus.name);
		}

		/// <summary>
		/// DailyBonusModel: today's bonus (given at the sign-in, or now on a new day) is shown once
		/// (loginBonus); later calls of the day get no loginBonus.
		/// </summary>
		[Url("ajax/user/loginbonus")]
		object LoginBonus(Call call)
		{
			Player player = call.Player;
			GiveLoginBonus(player);
			Present given = player.loginBonus;
			if (given == null)
			{
				return new Dictionary<string, object>();
			}
			player.loginBonus = null;
			int day = (player.loginCount - 1) % Master.LoginBonus.Count;
			return new Dictionary<string, object>
			{
				{ "loginBonus", new Dictionary<string, object>
					{
						{ "totalLoginCount", player.loginCount },
						{ "lapCount", (player.loginCount - 1) / Master.LoginBonus.Count + 1 },
						{ "dayNumber", day + 1 },
						{ "loginBonusList", Master.LoginBonus },
						{ "getLoginBonus", given },
					}
				},
			};
		}

		//==========================================================================================
		// Profile
		//==========================================================================================

		/// <summary>
		/// UserUpdateNameSendParam -> UserUpdateNameModel (DeckAll + userInfo);
		/// ERR_USER_CHANGE_NAME for an empty or too long name. The name set moves the tutorial on.
		/// </summary>
		[Url("ajax/user/updatename")]
		object UpdateName(Call call)
		{
			Player player = call.Player;
			string name = call.Str("name").Trim();
			if (name.Length == 0 || name.Length > NameLengthMax)
			{
				throw new ApiException(Error.ERR_USER_CHANGE_NAME);
			}
			player.info.name = name;
			player.info.modiedName = 1;
			player.AdvanceTutorial(Player.TutorialUpdateUserName, Player.TutorialLocationSelect);
			Dictionary<string, object> data = DeckAll(player);
			data["userInfo"] = player.info;
			return data;
		}

		/// <summary>
		/// UserUpadateCommentSendParam -> the profile.
		/// </summary>
		[Url("ajax/user/updatecomment")]
		object UpdateComment(Call call)
		{
			Player player = call.Player;
			string comment = call.Str("comment");
			if (comment.Length > CommentLengthMax)
			{
				throw new ApiException(Error.Unknown);
			}
			player.info.comment = comment;
			return player.info;
		}

		/// <summary>
		/// UserRegisterBirthdaySendParam (year, month, day) -> the profile with the birthday.
		/// </summary>
		[Url("ajax/user/birthday")]
		object Birthday(Call call)
		{
			Player player = call.Player;
			DateTime birthday;
			string text = call.Str("year") + "-" + call.Str("month").PadLeft(2, '0') + "-" + call.Str("day").PadLeft(2, '0');
			if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday) || birthday > State.Now())
			{
				throw new ApiException(Error.Unknown);
			}
			player.info.birthday = text;
			return player.info;
		}

		/// <summary>
		/// RequestInputInviteCode (inviteCode) -> the profile (inputInviteFlag set); the code's
		/// owner and the player each get a Rune of Skill in the present box.
		/// </summary>
		[Url("ajax/user/inputinvitecode")]
		object InputInviteCode(Call call)
		{
			Player player = call.Player;
			string code = call.Str("inviteCode");
			if (code.Length < 4) { throw new ApiException(Error.ERR_USER_CODE_IS_TOO_SHORT); }
			if (code.Length > 16) { throw new ApiException(Error.ERR_USER_CODE_IS_TOO_LONG); }
			if (!code.All(char.IsLetterOrDigit)) { throw new ApiException(Error.ERR_USER_CODE_HAS_CANNOT_USE_CHARACTER); }
			if (player.info.inputInviteFlag) { throw new ApiException(Error.ERR_USER_ALREADY_EXIST_INVITE_CODE); }
			Player owner = State.Players.Values.FirstOrDefault(p => p.info.inviteCode == code);
			if (owner == null || owner == player) { throw new ApiException(Error.ERR_USER_CODE_NOT_FOUND); }
			if (owner.status.canInviteCount <= 0) { throw new ApiException(Error.ERR_USER_CODE_ALREADY_USED_CODE); }
			owner.status.canInviteCount--;
			player.info.inputInviteFlag = true;
			player.inputInviteCode = code;
			State.AddPresent(owner, 8, "200020,1", "Rune of Skill");
			State.AddPresent(player, 8, "200020,1", "Rune of Skill");
			return player.info;
		}

		//==========================================================================================
		// Parental lock, stopper, stamina
		//==========================================================================================

		/// <summary>
		/// UserSetPasswordSendParam: turns the parental lock on with password; confirmPassword must
		/// repeat it (or newPassword, when that is given).
		/// </summary>
		[Url("ajax/user/setpassword")]
		object SetPassword(Call call)
		{
			Player player = call.Player;
			string password = call.Str("password");
			string newPassword = call.OptStr("newPassword");
			if (password.Length == 0 || (newPassword.Length > 0 ? newPassword : password) != call.OptStr("confirmPassword"))
			{
				throw new ApiException(Error.ERR_USER_SETPASSWORD_DB_ERROR);
			}
			player.parentPassword = password;
			player.info.parentPass = 1;
			return new Dictionary<string, object> { { "success", 1 } };
		}

		/// <summary>
		/// UserResetParentPassSendParam: turns the parental lock off when password is its password.
		/// </summary>
		[Url("ajax/user/resetparentpass")]
		object ResetParentPass(Call call)
		{
			Player player = call.Player;
			if (player.info.parentPass != 0 && call.Str("password") != player.parentPassword)
			{
				throw new ApiException(Error.ERR_USER_CHECKPASSWORD_DB_ERROR);
			}
			player.parentPassword = string.Empty;
			player.info.parentPass = 0;
			return new Dictionary<string, object> { { "success", 1 } };
		}

		[Url("ajax/user/setstopper")]
		object SetStopper(Call call)
		{
			call.Player.info.stopper = 1;
			return new Dictionary<string, object> { { "success", 1 } };
		}

		[Url("ajax/user/resetstopper")]
		object ResetStopper(Call call)
		{
			call.Player.info.stopper = 0;
			return new Dictionary<string, object> { { "success", 1 } };
		}

		/// <summary>
		/// UserStaminaRecoverySendParam (nowCrystal): fills the stamina for StaminaRecoveryCrystal
		/// crystals -> the status (State.Stamina.cs); ERR_USER_STAMINA_MAX with the status, nothing
		/// spent, when it is full.
		/// </summary>
		[Url("ajax/user/staminarecovery")]
		object StaminaRecovery(Call call)
		{
			Player player = call.Player;
			call.Int("nowCrystal");
			if (player.Stamina(State.Now()) >= Master.StaminaMax(player.status.level))
			{
				return Answer(Error.ERR_USER_STAMINA_MAX, new Dictionary<string, object> { { "userStatus", player.status } });
			}
			Error code = SpendCrystal(call, player, Master.StaminaRecoveryCrystal);
			player.FillStamina(State.Now());
			return Answer(code, new Dictionary<string, object> { { "userStatus", player.status } });
		}

		//==========================================================================================
		// Transferable accounts
		//==========================================================================================

		/// <summary>
		/// RegistCreateWcatAccountSendParam -> the profile: links a mail address and password (and
		/// a secret question) to the player, checked as the ERR_REGISTER_* codes tell.
		/// </summary>
		[Url("ajax/regist/createwcataccount")]
		object CreateWcatAccount(Call call)
		{
			Player player = call.Player;
			string email = call.Str("email").Trim();
			string password = call.Str("password");
			string confirm = call.Str("confirmPassword");
			int question = call.Int("secretQuestionType");
			string answer = call.Str("secretQuestionAnswer");
			if (email.Length == 0) { throw new ApiException(Error.ERR_REGISTER_EMPTY_EMAIL); }
			if (email.Length > MailLengthMax) { throw new ApiException(Error.ERR_REGISTER_TOO_LONG_EMAIL); }
			if (password.Length == 0) { throw new ApiException(Error.ERR_REGISTER_EMPTY_PASSWORD); }
			if (confirm.Length == 0) { throw new ApiException(Error.ERR_REGISTER_EMPTY_PASSWORDCONFIRM); }
			if (password.Length < PasswordLengthMin) { throw new ApiException(Error.ERR_REGISTER_TOO_SHORT_PASSWORD); }
			if (confirm.Length < PasswordLengthMin) { throw new ApiException(Error.ERR_REGISTER_TOO_SHORT_PASSWORD_CONFIRM); }
			if (password != confirm) { throw new ApiException(Error.ERR_REGISTER_DIFFERENT_PASSWORD_CONFIRM_PASSWORD); }
			if (question <= 0) { throw new ApiException(Error.ERR_REGISTER_NOT_SELECTED_SECRET_QUESTION_TYPE); }
			if (answer.Length == 0) { throw new ApiException(Error.ERR_REGISTER_NOT_INPUT_SECRET_QUESTION_ANSWER); }
			if (answer.Length > SecretAnswerLengthMax) { throw new ApiException(Error.ERR_REGISTER_TOO_LONG_SECRET_QUESTION_ANSWER); }
			if (State.Players.Values.Any(p => p != player && p.accountMail == email)) { throw new ApiException(Error.ERR_REGISTER_ALREADY_REGISTERED_EMAIL); }
			player.accountMail = email;
			player.accountPassword = password;
			player.secretQuestionType = question;
			player.secretQuestionAnswer = answer;
			player.info.advanced = 1;
			player.info.isAdvancedUser = true;
			player.info.advancedUserMail = email;
			return player.info;
		}

		/// <summary>
		/// RegistCreateGoogleAccountSendParam: the Google account cannot be validated here.
		/// </summary>
		[Url("ajax/regist/creategoogleaccount")]
		object CreateGoogleAccount(Call call)
		{
			Player player = call.Player;
			throw new ApiException(Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE);
		}

		/// <summary>
		/// RegistAuthWcatSendParam -> RegistAuthWcatModel: takes over the account of the mail
		/// address and password; the answer sets that account's token.
		/// </summary>
		[Url("ajax/regist/authwcat")]
		object AuthWcat(Call call)
		{
			string email = call.Str("email").Trim();
			string password = call.Str("password");
			if (email.Length == 0) { throw new ApiException(Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL); }
			if (password.Length == 0) { throw new ApiException(Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD); }
			Player player = State.Players.Values.FirstOrDefault(p => p.accountMail == email && p.accountPassword == password);
			if (player == null) { throw new ApiException(Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD); }
			player.deviceId = call.OptStr("uniqueId");
			call.SessionPlayer = player;
			GiveLoginBonus(player);
			return PlayerData(player);
		}

		/// <summary>
		/// RegistAuthGoolgeSendParam: the Google account cannot be validated here.
		/// </summary>
		[Url("ajax/regist/authgoogle")]
		object AuthGoogle(Call call)
		{
			throw new ApiException(Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE);
		}

		/// <summary>
		/// RequestWcatChangePassword (currentPassword, newPassword, newPasswordConfirm).
		/// </summary>
		[Url("ajax/regist/changepasswordwcat")]
		object ChangePasswordWcat(Call call)
		{
			Player player = call.Player;
			string current = call.OptStr("currentPassword");
			string next = call.OptStr("newPassword");
			string confirm = call.OptStr("newPasswordConfirm");
			if (current.Length == 0) { throw new ApiException(Error.ERR_WCAT_CHANGE_PASSWORD_NON_CURRENT_PASSWORD); }
			if (next.Length == 0) { throw new ApiException(Error.ERR_WCAT_CHANGE_PASSWORD_NON_NEW_PASSWORD); }
			if (confirm.Length == 0) { throw new ApiException(Error.ERR_WCAT_CHANGE_PASSWORD_NON_NEW_PASSWORD_CONFIRM); }
			if (next.Length < PasswordLengthMin) { throw new ApiException(Error.ERR_WCAT_CHANGE_PASSWORD_TOO_SHORT); }
			if (player.info.advanced == 0 || current != player.accountPassword) { throw new ApiException(Error.ERR_WCAT_CHANGE_PASSWORD_DIFFERENT_PASSWORD); }
			if (next != confirm) { throw new ApiException(Error.ERR_WCAT_CHANGE_PASSWORD_DIFFERENT_NEW_PASSWORD_CONFIRM); }
			if (next == current) { throw new ApiException(Error.ERR_WCAT_CHANGE_PASSWORD_EQUAL_CURRENT_PASSWORD); }
			player.accountPassword = next;
			return new Dictionary<string, object> { { "success", 1 } };
		}

		[Url("ajax/regist/changepasswordgoogle")]
		object ChangePasswordGoogle(Call call)
		{
			Player player = call.Player;
			throw new ApiException(Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE);
		}

		/// <summary>
		/// RequestChangeQuestion (secretQuestionType, secretQuestionAnswer).
		/// </summary>
		[Url("ajax/regist/changesecretquestion")]
		object ChangeSecretQuestion(Call call)
		{
			Player player = call.Player;
			int question = call.Int("secretQuestionType");
			string answer = call.OptStr("secretQuestionAnswer");
			if (question <= 0) { throw new ApiException(Error.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_SELECTED); }
			if (answer.Length == 0) { throw new ApiException(Error.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER); }
			if (answer.Length > SecretAnswerLengthMax) { throw new ApiException(Error.ERR_WCAT_CHANGE_SECRET_QUESTION_TOO_LONG); }
			player.secretQuestionType = question;
			player.secretQuestionAnswer = answer;
			return new Dictionary<string, object> { { "success", 1 } };
		}
	}
}
