// The player's status (UI_UserStatus) from the top menu and the brigade's status
// (UI_BrigadeStatus) from it.
extern alias server;

using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class StatusTests
{
	static string Text(Component screen, string label)
	{
		// Transform.Find looks only at the direct child with that name, or along a path. A missing
		// label gives null, and GetComponent then throws.
		return screen.transform.Find(label).GetComponent<UILabel>().text;
	}

	[Fact]
	public void TheStatusButtonShowsTheRankAndTheBrigadesLimits()
	{
		using (GameWorld game = new GameWorld())
		{
			// This player is signed in under the name the status screen shows, "Me".
			ServerPlayer me = game.Member();
			game.Tap("Button Status", "UI_Menu.OnButton");
			UI_UserStatus status = game.Find<UI_UserStatus>();
			Assert.Equal("Me", Text(status, "m_LabelName"));
			Assert.Equal(me.status.level.ToString(), Text(status, "m_LabelRank"));
			Assert.Equal(me.info.inviteCode, Text(status, "m_LabelInviteCode"));

			game.Tap("Button Brigade Info", "UI_UserStatus.OnButton");
			UI_BrigadeStatus brigade = game.Find<UI_BrigadeStatus>();
			// The follow limit is the server's maxFollow followed by a "(+0)" bonus.
			Assert.Equal(me.status.maxFollow + "(+0)", Text(brigade, "followMaxLabel"));
			game.Tap("Button Sword", "UI_BrigadeStatus.OnButtonSword");
			// The sword button switches the icon sprite and shows a +0% attack bonus.
			Assert.Equal("elm_swd", brigade.transform.Find("iconSprite").GetComponent<UISprite>().spriteName);
			Assert.Equal("+0%", Text(brigade, "atkValueLabel"));
			game.Tap("Button Close", "UI_BrigadeStatus.OnButton");
			Assert.Null(game.Find<UI_BrigadeStatus>());
			game.Tap("Button Back", "UI_UserStatus.OnButton");
			Assert.Null(game.Find<UI_UserStatus>());
		}
	}

	[Fact]
	public void BeforeNamingThemselvesThePlayersStatusAndFriendsAreLocked()
	{
		using (GameWorld game = new GameWorld())
		{
			game.Tap("Button Status", "UI_Menu.OnButton");
			// Without a name, both the status button and the friend button show this dialog, and
			// neither screen opens.
			Assert.Equal("MENU_WARN_LOCKED", game.Dialog());
			game.Answer("OK");
			Assert.Null(game.Find<UI_UserStatus>());
			game.Tap("Button (Friend) CommonMenu", "UI_Menu.OnButton");
			Assert.Equal("MENU_WARN_LOCKED", game.Dialog());
			game.Answer("OK");
			Assert.Null(game.Find<UI_Friend>());
		}
	}
}
