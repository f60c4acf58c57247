/*
 * Receiver of the character gacha cuts' animation events: those of the weapon effect (rarity
 * colour, back light, logo; GachaWeaponEvent) and the shown character's voice. UI_Gacha adds it
 * to the court model (Rarity, RarityMaterial and the two textures, to recolour the court for the
 * drawn rarity) and to the third cut's character (ObjLogo and CId). The clips that call these
 * methods are animation data, which is not part of this project.
 */
using UnityEngine;

public class GachaCharacterEvent : GachaWeaponEvent
{
	public int CId;

	// 登場ボイス
	public void OnVoice()
	{
		if (CId > 0)
		{
			Singleton<SoundManager>.I.PlayVoice(CId, SoundManager.VoiceType.Appear);
		}
	}
}
