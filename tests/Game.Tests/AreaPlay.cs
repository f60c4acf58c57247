// What the title, account, tutorial and area tests share: the dialogs and the news as a player
// answers them, and a registered player brought from the title to the area map.
extern alias server;

using System;
using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

internal static class AreaPlay
{
	// the common dialog is open and the screen shows text
	public static bool DialogShows(this GameWorld game, string text)
	{
		return UIManager.I.CommonUI.CurrentDialog.IsEnable() && Host.Screen().Contains(text);
	}

	// the player reads the dialog showing text and taps its button (OK, Yes or No)
	public static void ReadDialog(this GameWorld game, string text, string button = "OK")
	{
		Assert.True(game.Until(() => game.DialogShows(text)), "a dialog: " + text);
		game.Answer(button);
	}

	// the title shows its start button; the player taps it
	public static void TapStart(this GameWorld game)
	{
		Assert.True(game.Until(() => game.Find<UI_Title>() != null && game.Find<UI_Title>().transform.Find("m_SpriteButtonStart").gameObject.activeSelf), "the start button");
		game.Tap("Button (btn_start)", "UI_Title.OnClick");
	}

	// the news opens; the player closes it
	public static void CloseNews(this GameWorld game)
	{
		Assert.True(game.Until(() => game.Find<WebViewObject>() != null), "the news");
		game.Tap("Button (btn_back) Notification", "NotificationManager.OnButton");
	}

	// a registered device at the title taps start, takes today's login bonus, closes the news and
	// comes to the area map
	public static ServerPlayer ToAreaMap(this GameWorld game, Action<ServerPlayer> setup = null)
	{
		ServerPlayer player = game.RegisteredDevice();
		if (setup != null) setup(player);
		game.BootToTitle();
		game.TapStart();
		game.ReadDialog("1000 Gold");
		game.CloseNews();
		Assert.True(game.Until(() => game.AtMap()), "the area map");
		return player;
	}

	// the area map is open and still
	public static bool AtMap(this GameWorld game)
	{
		return game.Find<UI_AreaLocation>() != null && game.AreaSettled();
	}

	// the area screen is open and between its pages' animations
	public static bool AreaSettled(this GameWorld game)
	{
		UI_Area area = game.Find<UI_Area>();
		return area != null && !area.transform.Find("m_OverAll").gameObject.activeSelf;
	}

	// the player takes the location on the area map, the (newest) quest, the helper and the deck,
	// and starts the quest
	public static void StartQuest(this GameWorld game)
	{
		game.Tap("Location", "UI_AreaLocation.OnButton");
		game.TakeQuest();
	}

	// on a location's quest list: the (newest) quest, the helper and the deck, and the quest starts
	public static void TakeQuest(this GameWorld game)
	{
		Assert.True(game.Until(() => game.AreaSettled() && game.Find<UI_QuestListItem>() != null), "the quest list");
		game.Tap("Quest", "UI_QuestListItem.OnButton");
		Assert.True(game.Until(() => game.AreaSettled() && game.Find<UI_FriendListItem>() != null), "the helpers");
		game.Tap("Button", "UI_FriendListItem.OnButton");
		Assert.True(game.Until(() => game.AreaSettled() && game.Find<UI_DeckListItem>() != null), "the decks");
		game.Tap("Button (btn_challenge) Deck", "UI_Area.OnButton");
	}
}
