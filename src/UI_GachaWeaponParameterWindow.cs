/*
 * Writes a drawn weapon's maximum attack, defence and hit values into labels and fills two effect
 * rows: one for element damage and one for bad status. Each row's icon is hidden when the weapon
 * has no such effect.
 */
using UnityEngine;

public class UI_GachaWeaponParameterWindow : MonoBehaviour
{
	// _ NAME

	// _ WIDGET

	[SerializeField] private	UILabel				atk;
	[SerializeField] private	UILabel				def;
	[SerializeField] private	UILabel				hit;
	[SerializeField] private	UILabel				agi;
	[SerializeField] private	UISprite			effect1Sprite;
	[SerializeField] private	UILabel				effect1;
	[SerializeField] private	UISprite			effect2Sprite;
	[SerializeField] private	UILabel				effect2;

	// ~ NAME

	// _ METHOD

	public	void	Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
	{
		// Each of these three labels is written only when it is assigned in the inspector.
		if (atk             != null){atk.text		= weapon.maxAtk.ToString();}
		if (def             != null){def.text		= weapon.maxDef.ToString();}
		if (hit             != null){hit.text		= weapon.maxHit.ToString();}

		// With element damage, the row shows the element's icon and the element attack value.
		// Without it, the icon is hidden and a fixed no-damage label is shown.
		if (WeaponModel.Param.HasElementDamage(weapon.elem))
		{
			effect1Sprite.gameObject.SetActive(true);
			effect1Sprite.spriteName	= WeaponModel.Param.GetSpriteElementName(weapon.elem);
			effect1.text				= weapon.elemAtk.ToString();
		}
		else
		{
			effect1Sprite.gameObject.SetActive(false);
			effect1.text				= WeaponModel.Param.ElementNoDamageLabel;
		}

		// The bad-status name is used both as the sprite name and as the label text, and the label
		// still receives GetBadStatusName when no bad status exists.
		if (WeaponModel.Param.HasBadStatus(weapon.stat))
		{
			effect2Sprite.gameObject.SetActive(true);
			effect2Sprite.spriteName	= WeaponModel.Param.GetBadStatusName(weapon.stat);
			effect2.text				= WeaponModel.Param.GetBadStatusName(weapon.stat);
		}
		else
		{
			effect2Sprite.gameObject.SetActive(false);
			effect2.text				= WeaponModel.Param.GetBadStatusName(weapon.stat);
		}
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
}
