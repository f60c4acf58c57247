/*
 * Builds a character face icon from a character texture and a mask, and sets its background by
 * weapon type, a wing for evolved units and a pulsing glow for high rarity.
 */
using UnityEngine;

public class UI_FaceIcon : MonoBehaviour {
	public UISprite bg;
	public UITexture kiraBG;
	public UITexture frame;
	public UITexture chara;
	public UISprite wingObj;
	public Material frameMaterial;
	[HideInInspector]
	public Texture2D charaTex;
	[HideInInspector]
	public Texture2D maskTex;
	private bool isFirstSetup = true;

	// Use this for initialization
	public void Setup (Texture2D chara, Texture2D mask)
	{
		charaTex = chara;
		maskTex = mask;
		if (isFirstSetup)
		{
			// On the first Setup the frame gets its own copy of frameMaterial, so setting _MaskTex
			// later changes only this icon; if frameMaterial is null, the frame's existing
			// material is used.
			if (frameMaterial != null)
			{
				frame.material = (Material) Object.Instantiate(frameMaterial);
			}
			isFirstSetup = false;
		}
		this.chara.mainTexture = chara;
		frame.material.SetTexture("_MaskTex", mask);
	}

	public void SetEvol(int evolNum)
	{
		if (wingObj != null)
			wingObj.gameObject.SetActive(evolNum > 0);
	}

	public void SetRare(int rare)
	{
		// The glow shows for rare 5 and up; an existing TweenAlpha is reused so that repeated
		// calls don't add more components.
		bool isShow = rare >= 5;
		if (kiraBG != null)
		{
			kiraBG.gameObject.SetActive(isShow);
			if (isShow)
			{
				var item = kiraBG.GetComponent<TweenAlpha> ();
				if (item == null)
					item = kiraBG.gameObject.AddComponent<TweenAlpha> ();
				item.from = 0f;
				item.to = 0.5f;
				item.duration = 0.5f;
				item.style = UITweener.Style.PingPong;
			}
		}
	}

	// 武器情報からBGを設定
	public void SetBG(Refer.WeaponType weapon)
	{
		// Weapon types not listed here leave the sprite unchanged.
		switch (weapon) {
		case Refer.WeaponType.Axe:bg.spriteName = "icn_bg_axe";break;
		case Refer.WeaponType.Bow:bg.spriteName = "icn_bg_bow";break;
		case Refer.WeaponType.Glove:bg.spriteName = "icn_bg_glv";break;
		case Refer.WeaponType.Rod:bg.spriteName = "icn_bg_rod";break;
		case Refer.WeaponType.Spear:bg.spriteName = "icn_bg_lnc";break;
		case Refer.WeaponType.Sword:bg.spriteName = "icn_bg_swd";break;
		}
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
