// The character and the weapon gacha, opened from the menu's gacha button: a draw
// spends its crystals, plays its reveal and shows its result page (the screen faded in again),
// and the result's back button returns to the offers; a gacha runs only with crystals enough and
// the player's yes.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests share the static Engine with other collection members, so they must run one at a
/// time.
/// </summary>
[Collection("Engine")]
public class GachaTests
{
	static UI_Gacha OpenGacha(GameWorld game)
	{
		game.Tap("Button (btn_bottom_gacha)", "UI_Menu.OnButton");
		// The gacha opens on the character offers; the UI_Gacha that holds the pages is returned.
		Assert.True(game.Until(() => game.Find<UI_GachaCharaCrystal>() != null), "the character offers");
		return game.Find<UI_Gacha>();
	}

	static bool Shown()
	{
		// A screen counts as shown once the fade texture is inactive and CommonUI has no
		// FrontalCollider set.
		return !UIManager.I.CommonUI.FadeTexture.gameObject.activeSelf && !UIManager.I.CommonUI.FrontalCollider;
	}

	[Fact]
	public void ACharacterDrawShowsTheNewCharacter()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper();
			// The card count is taken before the draw, so exactly one new card can be checked for
			// and found at index cards.
			int cards = GlobalDataManager.I.m_Player.stockCards.Count;
			UI_Gacha gacha = OpenGacha(game);
			game.Press(game.Find<UI_GachaCharaCrystal>(), "Button Exec");
			game.Answer("Yes");
			// The end of the reveal can only be read from the private flag m_bEndCharaGachaEffect.
			Assert.True(game.Until(() => GameWorld.Field<bool>(gacha, "m_bEndCharaGachaEffect")), "the reveal plays to its end");
			// Pressing the acting page moves on from the reveal to the result.
			game.Press(gacha, "Page Acting");
			Assert.True(game.Until(() => game.Find<UI_GachaCharaResult>() != null && Shown()), "the result is shown");

			// The crystals go from 100 (the count that the declined draw below keeps) to 95 on
			// both the server and the client, so this draw costs 5.
			Assert.Equal(95, game.On(() => player.status.crystal));
			Assert.Equal(95, GlobalDataManager.I.m_Player.status.crystal);
			Assert.Equal(cards + 1, GlobalDataManager.I.m_Player.stockCards.Count);
			UI_GachaCharaResult result = game.Find<UI_GachaCharaResult>();
			List<Player> shown = GameWorld.Field<List<Player>>(result, "charaList");
			Assert.Single(shown);
			// The one character shown is the card added at the end of the stock.
			Assert.Equal(GlobalDataManager.I.m_Player.stockCards[cards].cId, shown[0].unit.Card.cId);
			// After the draw, m_Remarked holds no null.
			Assert.DoesNotContain(null, GlobalDataManager.I.m_CommonSaveData.res.Resources.m_Remarked);

			game.Press(result, "Button Back", "OnButtonBack");
			// A destroyed Unity object compares equal to null, so result == null means the result
			// screen has been removed.
			Assert.True(game.Until(() => result == null && game.Find<UI_GachaCharaCrystal>() != null), "back to the offers");
		}
	}

	[Fact]
	public void AWeaponDrawShowsTheNewWeapon()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper();
			UI_Gacha gacha = OpenGacha(game);
			game.Press(gacha, "Button Switch Weapon Gacha");
			Assert.True(game.Until(() => game.Find<UI_GachaWeaponCrystal>() != null), "the weapon offers");
			game.Press(game.Find<UI_GachaWeaponCrystal>(), "Button Exec");
			game.Answer("Yes");
			// The weapon reveal is checked while it plays: first the acting page, then the rarity
			// logo once it exists.
			Assert.True(game.Until(() => GameWorld.Field<GameObject>(gacha, "m_PageActing").activeSelf), "the reveal plays");
			GameObject logo = null;
			Assert.True(game.Until(() => (logo = GameWorld.Field<GameObject>(gacha, "m_ObjGachaEffectRarity")) != null), "the rarity logo");
			// The weapon is new to the player, so the logo's "new" child is active.
			Assert.True(logo.transform.Find("new").gameObject.activeSelf, "the new weapon's mark");
			game.Press(gacha, "Page Acting");
			Assert.True(game.Until(() => game.Find<UI_GachaWeaponResult>() != null && Shown()), "the result is shown");

			Assert.Equal(95, game.On(() => player.status.crystal));
			// The server player now holds exactly one weapon, and the client's stock has a weapon
			// with the same uwId.
			Assert.Single(game.On(() => player.weapons));
			Assert.Contains(GlobalDataManager.I.m_Player.stockWeapons, w => w.uwId == game.On(() => player.weapons[0].uwId));

			UI_GachaWeaponResult result = game.Find<UI_GachaWeaponResult>();
			game.Press(result, "Button Back", "OnButtonBack");
			Assert.True(game.Until(() => result == null && game.Find<UI_GachaWeaponCrystal>() != null), "back to the weapon offers");
		}
	}

	[Fact]
	public void AGachaDearerThanTheCrystalsOffersTheStoreAndDrawsNothing()
	{
		using (GameWorld game = new GameWorld())
		{
			// With 3 crystals, fewer than the 5 that a draw costs, answering Yes opens the crystal
			// store instead of drawing.
			var player = game.Shopper(crystal: 3, setup: p => p.info.birthday = "1990-04-01");
			int cards = GlobalDataManager.I.m_Player.stockCards.Count;
			OpenGacha(game);
			game.Press(game.Find<UI_GachaCharaCrystal>(), "Button Exec");
			game.Answer("Yes");
			Assert.True(game.Until(() => game.Find<UI_Purchase>() != null), "the crystal store opens");
			game.Press(game.Find<UI_Purchase>(), "Button Close");
			Assert.True(game.Until(() => game.Find<UI_Purchase>() == null));
			// Closing the store leaves the crystals, the server cards and the result screen as
			// they were.
			Assert.Equal(3, game.On(() => player.status.crystal));
			Assert.Equal(cards, game.On(() => player.cards.Count));
			Assert.Null(game.Find<UI_GachaCharaResult>());
		}
	}

	[Fact]
	public void DecliningTheGachasConfirmationDrawsNothing()
	{
		using (GameWorld game = new GameWorld())
		{
			var player = game.Shopper();
			int cards = GlobalDataManager.I.m_Player.stockCards.Count;
			UI_Gacha gacha = OpenGacha(game);
			game.Press(game.Find<UI_GachaCharaCrystal>(), "Button Exec");
			game.Answer("No");
			// After the No and 30 frames, the crystals stay at 100, no card is added, and the top
			// page is still active.
			Engine.Run(30);
			Assert.Equal(100, game.On(() => player.status.crystal));
			Assert.Equal(cards, game.On(() => player.cards.Count));
			Assert.True(GameWorld.Field<GameObject>(gacha, "m_PageTop").activeSelf);
		}
	}
}
