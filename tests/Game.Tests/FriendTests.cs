// The friend screen (OutGameManager.Scene.Friend, UI_Friend) opened from the common menu:
// the follow and follower lists, following a follower back and unfollowing from a friend's detail.
extern alias server;

using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

/// <summary>
/// The collection keeps these tests from overlapping with other tests that reset the shared Engine.
/// </summary>
[Collection("Engine")]
public class FriendTests
{
	// the friend screen as the common menu opens it, showing the follow list
	static void OpenFriends(GameWorld game)
	{
		game.Tap("Button (Friend) CommonMenu", "UI_Menu.OnButton");
		// The cap of 1500 frames is above Until's default of 900, so the screen has longer to
		// load.
		Assert.True(game.Until(() => game.Find<UI_FriendList>() != null, 1500), "the friend screen");
	}

	// a list of that tab, once loaded
	static UI_FriendList Tab(GameWorld game, string button, UI_FriendList.DispType type)
	{
		game.Tap(button, "UI_Friend.OnButton");
		// The list's m_DispType must also match, so a list of the other tab cannot end the wait.
		Assert.True(game.Until(() => game.Find<UI_FriendList>() != null && game.Find<UI_FriendList>().m_DispType == type));
		return game.Find<UI_FriendList>();
	}

	[Fact]
	public void AFollowerFollowedBackIsOnTheFollowListUntilUnfollowed()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer me = game.Member();
			ServerPlayer alice = game.Other("Alice");
			lock (game.Server.State) alice.follows.Add(me.info.id);
			OpenFriends(game);
			Assert.Equal("まだフォローしているユーザーがいません", FriendWorld.Live("m_LabelNoFriend").GetComponent<UILabel>().text);
			// Alice following the player makes the follower count 1, out of 20.
			Assert.Equal("1/20", FriendWorld.Live("m_LabelFollowerNum").GetComponent<UILabel>().text);

			UI_FriendList followers = Tab(game, "Button Follower List", UI_FriendList.DispType.FOLLOWER);
			Assert.Equal("Alice", Assert.Single(followers.m_ItemList).m_FriendInfo.userInfo.name);
			// Tapping the row's Root opens that friend's detail, whose name label is checked next.
			game.Tap("Root", "UI_FriendListItem.OnButton");
			Assert.Equal("Alice", FriendWorld.Live("m_LabelDetailName").GetComponent<UILabel>().text);
			game.Tap("Button Follow", "UI_Friend.OnButton");
			// The follow count only changes once the server has answered the follow.
			Assert.True(game.Until(() => FriendWorld.Live("m_LabelFollowNum").GetComponent<UILabel>().text == "1/20"));
			lock (game.Server.State) Assert.Contains(alice.info.id, me.follows);

			UI_FriendList follows = Tab(game, "Button Follow List", UI_FriendList.DispType.FOLLOW);
			UI_FriendListItem item = Assert.Single(follows.m_ItemList);
			Assert.True(item.m_FriendInfo.IsFollowMutual);
			game.Tap("Root", "UI_FriendListItem.OnButton");
			game.Tap("Button Unfollow", "UI_Friend.OnButton");
			Assert.True(game.Until(() => FriendWorld.Live("m_LabelFollowNum").GetComponent<UILabel>().text == "0/20"));
			// Unfollowing rebuilds the list, so the wait is for a different UI_FriendList instance
			// that holds no rows.
			Assert.True(game.Until(() => game.Find<UI_FriendList>() != follows && game.Find<UI_FriendList>().m_ItemList.Count == 0));
			lock (game.Server.State) Assert.Empty(me.follows);
		}
	}

	[Fact]
	public void FollowingPastTheLimitOrUnfollowingOneNoLongerFollowedShowsTheServersError()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer me = game.Member();
			ServerPlayer alice = game.Other("Alice");
			lock (game.Server.State)
			{
				alice.follows.Add(me.info.id);
				// With maxFollow at 0, any follow is over the limit, so the server answers with
				// ERR_FRIEND_FOLLOW_MAX.
				me.status.maxFollow = 0;
			}
			OpenFriends(game);
			Tab(game, "Button Follower List", UI_FriendList.DispType.FOLLOWER);
			game.Tap("Root", "UI_FriendListItem.OnButton");
			game.Tap("Button Follow", "UI_Friend.OnButton");
			Assert.StartsWith("ERR_FRIEND_FOLLOW_MAX", game.Dialog());
			game.Answer("OK");
			lock (game.Server.State)
			{
				Assert.Empty(me.follows);
				me.status.maxFollow = 20;
				// The limit goes back to 20 and the follow is written straight into the server, so
				// the follow list loaded next shows Alice.
				me.follows.Add(alice.info.id);
			}

			Tab(game, "Button Follow List", UI_FriendList.DispType.FOLLOW);
			game.Tap("Root", "UI_FriendListItem.OnButton");
			// The follow is cleared on the server after the list has loaded, so the client still
			// shows Alice while the server has no follow to remove.
			lock (game.Server.State) me.follows.Clear();
			game.Tap("Button Unfollow", "UI_Friend.OnButton");
			Assert.StartsWith("ERR_FRIEND_UNFOLLOW_SET_DB_ERROR", game.Dialog());
			// After the error, the row still has its following flag.
			Assert.True(game.Find<UI_FriendList>().m_ItemList[0].m_FriendInfo.following);
		}
	}

	[Fact]
	public void ScrollingDownALongFollowListFetchesItsNextPage()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer me = game.Member();
			lock (game.Server.State)
			{
				// There are 12 follows: the first page holds 10 of them, so m_PageNumMax is 2 and
				// two follows are left for the next page.
				for (int i = 0; i < 12; i++) me.follows.Add(game.Other("Friend" + i).info.id);
			}
			OpenFriends(game);
			UI_FriendList list = game.Find<UI_FriendList>();
			Assert.Equal(10, list.m_ItemList.Count);
			Assert.Equal(2, list.m_PageNumMax);
			// Moving the list up by 1600 stands in for the scroll; the list then fetches page 2
			// and holds all 12, with Friend11 last.
			list.transform.localPosition = Vector3.up * 1600;
			Assert.True(game.Until(() => list.m_ItemList.Count == 12));
			Assert.Equal("Friend11", list.m_ItemList[11].m_FriendInfo.userInfo.name);
		}
	}
}
