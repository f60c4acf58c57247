// The main menu (the bottom tabs, the top bar, the common menu) and its lock for a player
// who has no name yet.
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MenuTests
{
	/// <summary>
	/// Menu reads the menu from OutGameManager's singleton on each access, so it follows whatever
	/// menu the current scene holds.
	/// </summary>
	static UI_Menu Menu { get { return Singleton<OutGameManager>.I.Menu; } }

	[Fact]
	public void TheInnTabOfTheBottomMenuOpensTheInnUnderTheTopBar()
	{
		using (GameWorld game = new GameWorld())
		{
			InnWorld.Guest(game);
			// The bottom button named for the deck is the one that opens the inn here, landing on
			// the inn's top state.
			game.Tap("Button (btn_bottom_deck)", "UI_Menu.OnButton");

			Assert.True(game.Until(() => InnWorld.At(game, UI_Inn.State.InnTop)), "the inn's top");
			Assert.Equal(OutGameManager.Scene.Inn, Singleton<OutGameManager>.I.GetCurrentScene());
			Assert.True(Menu.IsActiveBottomMenu());
			Assert.True(GameWorld.Field<UITexture>(Menu, "m_SpriteBottomInnSelectingLight").gameObject.activeSelf);
			Assert.True(Menu.IsActiveTopMenu());
			// The top bar's gold label shows the amount with a thousands separator, "5,000".
			Assert.Equal("5,000", GameWorld.Field<UILabel>(GameWorld.Field<UI_TopMenu>(Menu, "m_TopMenu"), "m_LabelGold").text);
		}
	}

	[Fact]
	public void TheMenuButtonOpensTheCommonMenuAndBackClosesIt()
	{
		using (GameWorld game = new GameWorld())
		{
			InnWorld.Guest(game);
			InnWorld.OpenInn(game);
			GameObject common = GameWorld.Field<GameObject>(Menu, "m_CommonMenu");
			// The common menu starts hidden and is toggled by activating or deactivating its
			// GameObject.
			Assert.False(common.activeSelf);

			game.Press(Menu, "Button Menu");
			Assert.True(common.activeSelf);
			game.Press(Menu, "Button (Back) CommonMenu");
			Assert.False(common.activeSelf);
		}
	}

	[Fact]
	public void APlayerWithoutANameFindsTheStatusAndTheFriendsLocked()
	{
		using (GameWorld game = new GameWorld())
		{
			InnWorld.Guest(game);
			InnWorld.OpenInn(game);

			game.Press(Menu, "Button Status");
			// With no name set, Status and Friend each answer with the MENU_WARN_LOCKED dialog
			// instead of opening their screens, and the scene stays the inn.
			Assert.Equal("MENU_WARN_LOCKED", game.Dialog());
			game.Answer("OK");
			game.Press(Menu, "Button (Friend) CommonMenu");
			Assert.Equal("MENU_WARN_LOCKED", game.Dialog());
			Assert.Equal(OutGameManager.Scene.Inn, Singleton<OutGameManager>.I.GetCurrentScene());
		}
	}
}
