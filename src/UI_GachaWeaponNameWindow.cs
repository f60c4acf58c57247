/*
 * Fills a drawn weapon's name window from a weapon record: it sets the name label, shows as many
 * rarity stars as the rarity value, picks a type icon from the weapon id, and then animates the
 * name and icon in with iTween scale tweens. Close only collapses the name label back to zero
 * height.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_GachaWeaponNameWindow : MonoBehaviour
{
	// _ NAME

	// _ WIDGET

	[SerializeField] private		UILabel										labelName;
	[SerializeField] private		UISprite									weapon;
	[SerializeField] private		List<UISprite>								stars = new List<UISprite>();

	// ~ NAME

	// _ METHOD

	public	void	Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
	{
		labelName.text	= weapon.name;

		// make visual stars
		foreach (var i in stars.Select((v,i)=>new{v,i}))
		{
			// Stars whose index is below rar are shown, so rar 3 shows stars 0 to 2, and every
			// visible star uses the sprite for that rarity level.
			i.v.gameObject.SetActive(i.i < weapon.rar);
			i.v.spriteName = string.Format("icn_raritystar_{0:D2}", weapon.rar);
		}

		// set weapon element icon
		Refer.WeaponType	sword_type	= (Refer.WeaponType)((weapon.wId / 10000) % 10);
		// The type is the fifth digit from the right of wId: 1230456 / 10000 = 123, and 123 % 10 =
		// 3. A type with no case keeps the icon it already had.
		switch (sword_type)
		{
			case Refer.WeaponType.Sword:	this.weapon.spriteName	= "elm_swd";	break;
			case Refer.WeaponType.Glove:	this.weapon.spriteName	= "elm_glv";	break;
			case Refer.WeaponType.Spear:	this.weapon.spriteName	= "elm_lnc";	break;
			case Refer.WeaponType.Axe:		this.weapon.spriteName	= "elm_axe";	break;
			case Refer.WeaponType.Bow:		this.weapon.spriteName	= "elm_bow";	break;
			case Refer.WeaponType.Rod:		this.weapon.spriteName	= "elm_rod";	break;
		}

		// make visual
		labelName.transform.localScale			= new Vector3(1.0f, 0.0f, 1.0f);
		// The name grows from zero height and the icon shrinks from five times its size, both over
		// 0.5 seconds.
		iTween.ScaleTo(labelName.gameObject, iTween.Hash(
			"scale"	, Vector3.one
		,	"time"	, 0.5f
		));

		this.weapon.transform.localScale		= Vector3.one * 5.0f;
		iTween.ScaleTo(this.weapon.gameObject, iTween.Hash(
			"scale"	, Vector3.one
		,	"time"	, 0.5f
		));
	}

	// ~ METHOD
	// ~ UNITY

	private void Start()
	{
	}
	
	private void Update()
	{
	}

	// ~ UNITY

	// _ CALLBACK

	public void Close()
	{
		iTween.ScaleTo(labelName.gameObject, iTween.Hash(
			"scale" , new Vector3(1.0f,0.0f,1.0f)
		,	"time"	, 0.5f
		));
	}

	// ~ CALLBACK
}
