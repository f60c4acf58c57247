// The birthday entry, which the crystal store opens for a player without a birthday
// before it lists its products; a birthday without a year chosen is refused (nothing is sent).
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BirthdayTests
{
	[Fact]
	public void APlayerWithoutABirthdayEntersItBeforeTheStoreLists()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper();
			PurchaseTests.OpenStore(game, false);
			Assert.True(game.Until(() => game.Find<UI_InputBirthday>() != null), "the birthday entry opens");
			UI_InputBirthday entry = game.Find<UI_InputBirthday>();
			// While the birthday entry is open, no product item exists yet.
			Assert.Null(game.Find<UI_PurchaseListItem>());
			// The popups are set through their private fields by name; no day is chosen.
			GameWorld.Field<UIPopupList>(entry, "m_PopupYear").value = "1990";
			GameWorld.Field<UIPopupList>(entry, "m_PopupMonth").value = "4";

			game.Press(entry, "Button OK");
			// Yes confirms the entered date, and OK then closes the notice that follows.
			game.Answer("Yes");
			game.Answer("OK");
			// entry == null uses Unity's null for a destroyed object, so this waits for the
			// entry's removal.
			Assert.True(game.Until(() => entry == null && game.Find<UI_PurchaseListItem>() != null), "the store lists its products");
			// Year 1990 and month 4 are stored as "1990-04-01", both on the server's player and in
			// the client's copy.
			Assert.Equal("1990-04-01", game.On(() => player.info.birthday));
			Assert.Equal("1990-04-01", GlobalDataManager.I.m_Player.info.birthday);
		}
	}

	[Fact]
	public void ABirthdayWithoutAYearIsRefused()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper();
			PurchaseTests.OpenStore(game, false);
			Assert.True(game.Until(() => game.Find<UI_InputBirthday>() != null));
			UI_InputBirthday entry = game.Find<UI_InputBirthday>();
			GameWorld.Field<UIPopupList>(entry, "m_PopupMonth").value = "4";

			game.Press(entry, "Button OK");
			// Only an OK is answered here, and the entry is still open afterwards.
			game.Answer("OK");
			Assert.NotNull(game.Find<UI_InputBirthday>());
			Assert.Equal("", game.On(() => player.info.birthday));
			Assert.False(NetworkManager.I.IsConnecting());
		}
	}
}
