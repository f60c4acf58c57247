/*
 * Exposes the connecting lines, joint, weapon image, rarity stars and mask of one weapon creation
 * entry as public fields, with no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_WeaponCreateListItem : MonoBehaviour
{
	[SerializeField]
	public List<UISimpleLine> m_Lines;

	[SerializeField]
	public GameObject m_LineJoint;
	
	[SerializeField]
	public UITexture m_TextureWeapon;
	
	[SerializeField]
	public List<UISprite> m_RaritySters;
	
	[SerializeField]
	public UISprite m_Mask;
}
