/*
 * URLs of friends: follow and unfollow another player (by user id), within the follow limits of
 * the status (maxFollow); the numbers of follows and followers; the lists (a page at a time) of
 * the players followed, the followers and the mutual follows; the messages between the player and
 * a mutual follow (the player state's follows and messages).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;

namespace GameServer
{
	public sealed partial class Api
	{
		/// <summary>
		/// FriendFollowSendParam (friendUserId): ERR_FRIEND_FOLLOW_MAX when the player follows as
		/// many as it may, ERR_FRIEND_FOLLOWER_MAX when the other has as many followers as it may.
		/// </summary>
		[Url("ajax/friend/follow")]
		object FriendFollow(Call call)
		{
			Player player = call.Player;
			Player other = State.FindByUserId(call.Int("friendUserId"));
			if (other == null || other == player) { throw new ApiException(Error.Unknown); }
			if (!player.follows.Contains(other.info.id))
			{
				if (player.follows.Count >= player.status.maxFollow + player.addParameter.followUp) { throw new ApiException(Error.ERR_FRIEND_FOLLOW_MAX); }
				int followers = State.Players.Values.Count(p => p.follows.Contains(other.info.id));
				if (followers >= other.status.maxFollow + other.addParameter.followUp) { throw new ApiException(Error.ERR_FRIEND_FOLLOWER_MAX); }
				player.follows.Add(other.info.id);
			}
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// FriendUnfollowSendParam (friendUserId): ERR_FRIEND_UNFOLLOW_SET_DB_ERROR when the player
		/// does not follow that user.
		/// </summary>
		[Url("ajax/friend/unfollow")]
		object FriendUnfollow(Call call)
		{
			Player player = call.Player;
			if (!player.follows.Remove(call.Int("friendUserId"))) { throw new ApiException(Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR); }
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// FriendTopSendParam -> FriendTopModel: how many the player follows and is followed by, and
		/// the limit of each.
		/// </summary>
		[Url("ajax/friend/top")]
		object FriendTop(Call call)
		{
			Player player = call.Player;
			int max = player.status.maxFollow + player.addParameter.followUp;
			return new Dictionary<string, object>
			{
				{ "followNum", player.follows.Count },
				{ "followMaxNum", max },
				{ "followerNum", Followers(player).Count },
				{ "followerMaxNum", max },
			};
		}

		/// <summary>
		/// FriendModel.RequestFriendList (page, from 0) -> a page of the players followed, and the
		/// number of pages; the town's visit asks the same (TownFriendModel.RequestFriendList).
		/// </summary>
		[Url("ajax/friend/followlist")]
		[Url("ajax/city/friendlist")]
		object FriendFollowList(Call call)
		{
			Player player = call.Player;
			return FriendPage(player, player.follows.Select(id => State.FindByUserId(id)).Where(p => p != null).ToList(), call.Int("page"));
		}

		/// <summary>
		/// FriendModel.RequestFriendList (page) -> a page of the player's followers.
		/// </summary>
		[Url("ajax/friend/followerlist")]
		object FriendFollowerList(Call call)
		{
			Player player = call.Player;
			return FriendPage(player, Followers(player), call.Int("page"));
		}

		/// <summary>
		/// FriendModel.RequestFriendList (page) -> a page of the mutual follows, whom the player
		/// may message.
		/// </summary>
		[Url("ajax/friend/messagelist")]
		object FriendMessageList(Call call)
		{
			Player player = call.Player;
			return FriendPage(player, Followers(player).Where(p => player.follows.Contains(p.info.id)).ToList(), call.Int("page"));
		}

		/// <summary>
		/// MessageSendParam (friendUserId, page) -> MessageModel: a page of the messages between the
		/// player and that mutual follow, the newest first; the friend's messages are read now.
		/// </summary>
		[Url("ajax/friend/messagedetaillist")]
		object FriendMessageDetailList(Call call)
		{
			Player player = call.Player;
			Player other = State.FindByUserId(call.Int("friendUserId"));
			int page = call.Int("page");
			if (other == null || page < 0) { throw new ApiException(Error.Unknown); }
			List<FriendMessage> messages = State.Messages.Where(m => (m.from == player && m.to == other) || (m.from == other && m.to == player)).Reverse().ToList();
			foreach (FriendMessage m in messages.Where(m => m.to == player)) { m.read = true; }
			player.status.noReadNum = State.Messages.Count(m => m.to == player && !m.read);
			return new Dictionary<string, object>
			{
				{ "pageNumMax", Math.Max(1, (messages.Count + FriendPageSize - 1) / FriendPageSize) },
				{ "messageInfoList", messages.Skip(page * FriendPageSize).Take(FriendPageSize).Select(m => new Dictionary<string, object>
					{
						{ "userId", m.from.info.id },
						{ "name", m.from.info.name },
						{ "level", m.from.status.level },
						{ "message", m.message },
						{ "createdAt", m.createdAt.ToString("yyyy-MM-dd HH:mm:ss") },
					}).ToList() },
			};
		}

		// a list page holds as many as UI_FriendList.m_PageItemNumMax
		const int FriendPageSize = 10;

		List<Player> Followers(Player player)
		{
			return State.Players.Values.Where(p => p.follows.Contains(player.info.id)).ToList();
		}

		Dictionary<string, object> FriendPage(Player player, List<Player> friends, int page)
		{
			if (page < 0) { throw new ApiException(Error.Unknown); }
			return new Dictionary<string, object>
			{
				{ "pageNumMax", Math.Max(1, (friends.Count + FriendPageSize - 1) / FriendPageSize) },
				{ "friendInfoList", friends.Skip(page * FriendPageSize).Take(FriendPageSize).Select(p => FriendInfo(player, p)).ToList() },
			};
		}
	}

	/// <summary>
	/// A message from one player to another (nothing in the client sends one; tests and GAME_SERVER_MESSAGES put them here).
	/// </summary>
	public sealed class FriendMessage
	{
		public Player from;
		public Player to;
		public string message = string.Empty;
		public DateTime createdAt;
		public bool read;
	}

	public partial class State
	{
		public readonly List<FriendMessage> Messages = new List<FriendMessage>();

		/// <summary>
		/// from sends to a message, unread until to reads the messages with from.
		/// </summary>
		public FriendMessage SendMessage(Player from, Player to, string message)
		{
			FriendMessage sent = new FriendMessage { from = from, to = to, message = message, createdAt = Now() };
			Messages.Add(sent);
			to.status.noReadNum = Messages.Count(m => m.to == to && !m.read);
			return sent;
		}
	}
}
