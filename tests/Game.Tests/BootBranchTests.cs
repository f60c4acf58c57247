// The answers of the asset version request that OutGame's start-up rests on: maintenance,
// a forced update and a banned player, set as the server stand-in's state.
extern alias server;

using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class BootBranchTests
{
	/// <summary>
	/// The null checks let this run during boot, before the UI manager or its common UI exist; it
	/// is true only while a dialog is open and the screen holds the text.
	/// </summary>
	static bool DialogSays(string text)
	{
		return UIManager.I != null && UIManager.I.CommonUI != null && UIManager.I.CommonUI.CurrentDialog.IsEnable() && Host.Screen().Contains(text);
	}

	[Fact]
	public void InMaintenanceTheGameShowsTheNewsAndStartsOnceItIsOver()
	{
		using (GameWorld game = new GameWorld(false))
		{
			// This is set before booting, so the very first asset version answer is maintenance.
			game.Server.State.Maintenance = true;
			Host.Boot();
			Assert.True(game.Until(() => DialogSays("ERR_MAINTENANCE")));
			game.Tap("Button (OK) Dialog", "UI_Common.OnClick");
			Assert.True(game.Until(() => game.Find<WebViewObject>() != null));
			Assert.Equal(NetworkManager.APP_HOST + "news", game.Find<WebViewObject>().url);

			// Maintenance is cleared before backing out of the news page, so the retry reaches the
			// title.
			game.Server.State.Maintenance = false;
			game.Tap("Button (btn_back) Notification", "NotificationManager.OnButton");
			Assert.True(game.Until(() => game.Find<UI_Title>() != null));
			Assert.Null(game.Find<WebViewObject>());
		}
	}

	[Fact]
	public void AForcedUpdateAsksAgainUntilTheServerLetsTheAppIn()
	{
		using (GameWorld game = new GameWorld(false))
		{
			game.Server.State.UpdateForce = true;
			Host.Boot();
			Assert.True(game.Until(() => DialogSays("ERR_UPDATE_FORCE")));
			game.Tap("Button (OK) Dialog", "UI_Common.OnClick");
			Assert.True(game.Until(() => !UIManager.I.CommonUI.CurrentDialog.IsEnable()));
			// After OK the dialog closes and, while the server still forces the update, comes back
			// again.
			Assert.True(game.Until(() => DialogSays("ERR_UPDATE_FORCE")));
			Assert.Null(game.Find<UI_Title>());

			game.Server.State.UpdateForce = false;
			game.Tap("Button (OK) Dialog", "UI_Common.OnClick");
			Assert.True(game.Until(() => game.Find<UI_Title>() != null));
		}
	}

	[Fact]
	public void ABannedPlayerGetsTheBanScreenInsteadOfTheTitle()
	{
		using (GameWorld game = new GameWorld(false))
		{
			ServerPlayer player = game.RegisteredDevice();
			player.banned = true;
			Host.Boot();
			Assert.True(game.Until(() => game.Find<UI_BAN>() != null));
			// The ban screen shows the signed-in player's id, and it matches the server's.
			Assert.Equal(player.info.id, game.Find<UI_BAN>().m_UserId);
			Assert.Equal(player.info.id, GlobalDataManager.I.m_Player.info.id);
			// The predicate is never true, so this is a fixed wait showing that the title does not
			// come later.
			game.Until(() => false, 60);
			Assert.Null(game.Find<UI_Title>());
		}
	}
}
