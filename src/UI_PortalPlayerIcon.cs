/*
 * Dresses a player icon from a card: frame, weapon background and weapon icon sprites, one star
 * hidden by rarity, and the card's icon image loaded asynchronously into the texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_PortalPlayerIcon : MonoBehaviour
{
	[SerializeField] UITexture		playerTexture;
	[SerializeField] UISprite		frame;
	[SerializeField] UISprite		weaponBG;
	[SerializeField] UISprite		weaponIcon;
	[SerializeField] List<UISprite>	starIcons;

	// キャラクター情報更新
	public
	void						Setup( CardModel.Param card )
	{
		frame.spriteName	= card.GetFrameSpriteName();

		weaponBG.spriteName	= card.GetWeaponBGSpriteName();
		weaponIcon.spriteName = card.GetWeaponIconSpriteName();

		// リスト店舗で星５以下で表示が異なる
		if( card.rarity < starIcons.Count )
			starIcons[ card.rarity ].gameObject.SetActive( false );

		// プレイヤーキャラ画像よみこみ
		StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				card.GetImagePath( CardModel.Param.ImageKind.Icon ),
				this,
				asset =>
				{
					// A failed load leaves the previous texture in place, and the texture is
					// skipped if playerTexture is null by the time the load finishes.
					if( asset == null )
						return;

					Texture2D texture = asset.asset as Texture2D;

					if( playerTexture != null )
						playerTexture.mainTexture = texture;
				},
				true,
				false
			)
		);
	}
}
