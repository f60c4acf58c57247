// The messages with a mutual follow: the friend screen's message list (UI_FriendList of
// DispType.MESSAGE) and a friend's message page (UI_FriendMessageList).
extern alias server;

using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class MessageTests
{
	// me and Alice follow each other, Bob is followed by me only; the friend screen's message list
	static UI_FriendList OpenMessageList(GameWorld game, out ServerPlayer me, out ServerPlayer alice)
	{
		me = game.Member();
		alice = game.Other("Alice");
		ServerPlayer bob = game.Other("Bob");
		// Follows are edited under a lock on the server state, as the other server-state accesses
		// in these tests are.
		lock (game.Server.State)
		{
			alice.follows.Add(me.info.id);
			me.follows.Add(alice.info.id);
			me.follows.Add(bob.info.id);
		}
		game.Tap("Button (Friend) CommonMenu", "UI_Menu.OnButton");
		// Reaching the friend screen gets an explicit limit of 1500 in Until.
		Assert.True(game.Until(() => game.Find<UI_FriendList>() != null, 1500), "the friend screen");
		game.Tap("Button Message List", "UI_Friend.OnButton");
		// The list is ready once its m_DispType has switched to MESSAGE.
		Assert.True(game.Until(() => game.Find<UI_FriendList>().m_DispType == UI_FriendList.DispType.MESSAGE));
		return game.Find<UI_FriendList>();
	}

	[Fact]
	public void AMutualFollowsMessagesShowOnTheirPageAndAreRead()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer me, alice;
			UI_FriendList list = OpenMessageList(game, out me, out alice);
			lock (game.Server.State)
			{
				game.Server.State.SendMessage(alice, me, "Hello!");
				game.Server.State.SendMessage(me, alice, "Hi, Alice.");
			}
			// Bob is left out of the list, so its single item is Alice.
			Assert.Equal("Alice", Assert.Single(list.m_ItemList).m_FriendInfo.userInfo.name);
			game.Tap("Root", "UI_FriendListItem.OnButton");
			Assert.True(game.Until(() => game.Find<UI_FriendMessageList>() != null && game.Find<UI_FriendMessageList>().m_ItemList.Count == 2));
			UI_FriendMessageList page = game.Find<UI_FriendMessageList>();
			Assert.Equal("Hi, Alice.", page.m_ItemList[0].m_MessageInfo.message);
			// The page holds the message sent second at index 0 and Alice's earlier "Hello!" after
			// it, tagged with her id.
			Assert.Equal("Hello!", page.m_ItemList[1].m_MessageInfo.message);
			Assert.Equal(alice.info.id, page.m_ItemList[1].m_MessageInfo.userId);
			Assert.False(list.gameObject.activeSelf);
			// Opening the page hides the list and leaves me with no unread messages on the server.
			lock (game.Server.State) Assert.Equal(0, me.status.noReadNum);

			game.Tap("Button Back", "UI_Friend.OnButton");
			Assert.True(game.Until(() => game.Find<UI_FriendMessageList>() == null && game.Find<UI_FriendList>() != null));
		}
	}

	[Fact]
	public void WithNoMutualFollowTheMessageListSaysSo()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer me, alice;
			UI_FriendList list = OpenMessageList(game, out me, out alice);
			// Clearing Alice's follows makes the follow one-way; tapping Message List again builds
			// a new UI_FriendList, which the wait tells apart from the old instance.
			lock (game.Server.State) alice.follows.Clear();
			game.Tap("Button Message List", "UI_Friend.OnButton");
			Assert.True(game.Until(() => game.Find<UI_FriendList>() != list && game.Find<UI_FriendList>() != null));
			Assert.Empty(game.Find<UI_FriendList>().m_ItemList);
			Assert.Equal("まだ相互フォローのユーザーがいません", FriendWorld.Live("m_LabelNoFriend").GetComponent<UILabel>().text);
		}
	}
}
