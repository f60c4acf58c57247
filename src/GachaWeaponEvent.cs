/*
 * Receiver of the weapon gacha effect's animation events, placed in the effect prefab. UI_Gacha
 * gives every one the weapon's rarity, the effect's material with its silver and gold textures,
 * the rarity back light and the logo. The clips that call these methods are animation data,
 * which is not part of this project.
 */
using UnityEngine;

public class GachaWeaponEvent : MonoBehaviour
{
	public int Rarity;
	public Material RarityMaterial;
	public Texture SilverTexture;
	public Texture GoldTexture;
	public GameObject ObjBackLight;
	public GameObject ObjLogo;

	// レアリティの色に: 3 は銀, 4 以上は金, それ以外は元のまま
	public void OnRarity()
	{
		if (RarityMaterial == null)
		{
			return;
		}
		if (Rarity >= 4)
		{
			RarityMaterial.mainTexture = GoldTexture;
		}
		else if (Rarity == 3)
		{
			RarityMaterial.mainTexture = SilverTexture;
		}
	}

	public void OnBackLight()
	{
		if (ObjBackLight != null)
		{
			ObjBackLight.SetActive(true);
		}
	}

	public void OnLogo()
	{
		if (ObjLogo != null)
		{
			ObjLogo.SetActive(true);
		}
	}
}
