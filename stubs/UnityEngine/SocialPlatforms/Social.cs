// Stands in for the Unity engine's social platform (Game Center / Google Play sign-in): there is no account
// here, so signing in fails and the local user is never authenticated.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	internal sealed class LocalUser : ILocalUser
	{
		public bool authenticated { get { return false; } }
		public void Authenticate(Action<bool> callback)
		{
			if (callback != null) callback(false);
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public static class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value) { }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly SocialPlatforms.ILocalUser s_LocalUser = new SocialPlatforms.LocalUser();

		public static SocialPlatforms.ILocalUser localUser { get { return s_LocalUser; } }

		// no account: nothing to show
		public static void ShowAchievementsUI() { }
	}
}
