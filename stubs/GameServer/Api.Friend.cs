/*
 * URLs of friends: follow and unfollow another player (by user id), within the follow limits of
 * the status (maxFollow).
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
	}
}
