// Serial and invite codes, entered in the list the menu's serial button opens: a serial
// campaign's code sends its present to the box, a friend's invite code gives both a present, a
// wrong code leaves the list open. The profile's invite button opens the invitation box
// with the player's invite code (no share app on this device: its buttons are hidden).
extern alias server;

using System;
using UnityEngine;
using Xunit;
using Master = server::GameServer.Master;
using Object = UnityEngine.Object;

/// <summary>
/// The shared "Engine" collection keeps xUnit from running these tests in parallel with the other
/// tests that use the same collection name.
/// </summary>
[Collection("Engine")]
public class SerialTests
{
	/// <summary>
	/// Taps the menu's serial button and waits until exactly the given number of rows exist, so a
	/// caller expecting the wrong count fails here. It then returns the rows found. Callers never
	/// rely on their order; they pick a row by its labels.
	/// </summary>
	static UI_SerialCodeListItem[] OpenSerials(GameWorld game, int rows)
	{
		game.Tap("Button (Serial) CommonMenu", "UI_Menu.OnButton");
		Assert.True(game.Until(() => Object.FindObjectsOfType<UI_SerialCodeListItem>().Length == rows), "the code rows");
		return Object.FindObjectsOfType<UI_SerialCodeListItem>();
	}

	/// <summary>
	/// Writes the code straight into that row's private input field and presses the same row's send
	/// button, so the code is sent with the row it was typed into.
	/// </summary>
	static void Send(GameWorld game, UI_SerialCodeListItem row, string code)
	{
		GameWorld.Field<UIInput>(row, "m_SerialInput").value = code;
		game.Press(row, "Button (Send) Serial");
	}

	/// <summary>
	/// Array.Find returns null when no row's title matches, and the caller's press then fails.
	/// </summary>
	static UI_SerialCodeListItem Row(UI_SerialCodeListItem[] rows, string title)
	{
		return Array.Find(rows, r => GameWorld.Field<UILabel>(r, "m_TitleLabel").text == title);
	}

	[Fact]
	public void ASerialCodeSendsItsPresentToTheBox()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper();
			// There is one row for each serial campaign in the master data, plus one more row that
			// the invite test picks out by its empty date label.
			UI_SerialCodeListItem[] rows = OpenSerials(game, 1 + Master.Serials.Count);
			Send(game, Row(rows, Master.Serials[0].name), Master.Serials[0].code);
			Assert.Equal(Master.Serials[0].present.name + " was sent to the present box.", game.Dialog());
			game.Answer("OK");
			// A campaign code leaves the invite flag unset. Only the invite test expects it set.
			Assert.False(GlobalDataManager.I.m_Player.info.inputInviteFlag);
			Assert.Single(game.On(() => player.presents));
			Assert.False(GameWorld.Field<UI_InputSerial>(game.Find<UI_Menu>(), "m_SerialInput").gameObject.activeSelf, "the list closes");
		}
	}

	[Fact]
	public void AFriendsInviteCodeGivesBothAPresent()
	{
		using (GameWorld game = new GameWorld())
		{
			var friend = game.On(() => game.Server.State.CreatePlayer("friend"));
			var player = game.Shopper();
			UI_SerialCodeListItem[] rows = OpenSerials(game, 1 + Master.Serials.Count);
			// Array.Find takes the first row whose date label is empty.
			Send(game, Array.Find(rows, r => GameWorld.Field<UILabel>(r, "m_DateLabel").text == ""), friend.info.inviteCode);
			game.Answer("OK");
			Assert.True(GlobalDataManager.I.m_Player.info.inputInviteFlag);
			Assert.Single(game.On(() => player.presents));
			Assert.Single(game.On(() => friend.presents));

			// The count is now one lower: once the invite code has been used, its row is gone, and
			// this wait fails if it still shows.
			OpenSerials(game, Master.Serials.Count);
		}
	}

	[Fact]
	public void AWrongCodeLeavesTheListOpen()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper();
			UI_SerialCodeListItem[] rows = OpenSerials(game, 1 + Master.Serials.Count);
			Send(game, Row(rows, Master.Serials[0].name), "NOT-A-CODE");
			// "D8" pads the error number with leading zeros to eight digits, so 42 would read
			// "00000042".
			Assert.Contains(((int)App.Network.Error.ERR_SERIAL_CODE_IS_INVALID).ToString("D8"), game.Dialog());
			game.Answer("OK");
			Assert.Empty(game.On(() => player.presents));
			Assert.True(game.Find<UI_SerialCodeListItem>() != null, "the list stays open");
		}
	}

	[Fact]
	public void TheProfilesInviteButtonOpensTheInvitationBox()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper();
			game.Tap("Button Status", "UI_Menu.OnButton");
			UI_UserStatus profile = game.Find<UI_UserStatus>();
			game.Press(profile, "Button Invite");
			UI_InvitationBox box = game.Find<UI_InvitationBox>();
			Assert.NotNull(box);
			Assert.Equal(player.info.inviteCode, GameWorld.Field<UILabel>(box, "m_LabelInviteCode").text);
			Assert.False(GameWorld.Field<UIButton>(box, "m_ButtonMail").gameObject.activeSelf);

			game.Press(box, "Button Close");
			Assert.True(game.Until(() => game.Find<UI_InvitationBox>() == null), "the box closes");
			Assert.NotNull(game.Find<UI_UserStatus>());
		}
	}
}
