/*
 * Receiver of the character gacha cuts' animation events. UI_Gacha adds it to the court model
 * (Rarity, RarityMaterial and the two textures, to recolour the court for the drawn rarity) and to
 * the third cut's character (ObjLogo, ObjBackLight and CId). The clips that call these methods
 * are animation data, which is not part of this project.
 */
using UnityEngine;

public class GachaCharacterEvent : MonoBehaviour
{
	public int Rarity;
	public Material RarityMaterial;
	public Texture SilverTexture;
	public Texture GoldTexture;
	public GameObject ObjBackLight;
	public GameObject ObjLogo;
	public int CId;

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

	// 登場ボイス
	public void OnVoice()
	{
		if (CId > 0)
		{
			Singleton<SoundManager>.I.PlayVoice(CId, SoundManager.VoiceType.Appear);
		}
	}
}
