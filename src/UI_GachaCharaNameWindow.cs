/*
 * Fills the name window with a card's name labels, its rarity stars and a weapon icon worked out
 * from the character id. It then fades the icon in and shrinks it into place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_GachaCharaNameWindow : MonoBehaviour
{
    public UIPanel panel;
    [SerializeField]
    private UILabel preName;
    [SerializeField]
    private UILabel labelName;
    [SerializeField]
    private List<UISprite> stars = new List<UISprite>();
    [SerializeField]
    private UISprite weapon;

    [SerializeField]
    private UISprite bg;

    /// <summary>
    /// Local x targets that the information panel slides this window to, rightX in 3D mode and
    /// leftX in 2D mode.
    /// </summary>
    [SerializeField]
    public float rightX;
    [SerializeField]
    public float leftX;

    public void Setup(GachaMaster.CardAd card)
    {
        gameObject.SetActive(true);

        preName.text = card.preName;
        labelName.text = card.name;

        // Star i is active when i is less than rar, and every star uses the sprite for that
        // rarity. For rar 3, stars 0 to 2 are shown with icn_raritystar_03.
        foreach (var stv in stars.Select((v, i) => new { v, i }))
        {
            stv.v.gameObject.SetActive(stv.i < card.rar);
            stv.v.spriteName = string.Format("icn_raritystar_{0:D2}", card.rar);
        }

        // The weapon type is the id's digit in the hundred-thousands place. For example, cId
        // 1234567 gives 12 % 10 = 2. A value not listed below keeps the previous sprite.
        Refer.WeaponType wt = (Refer.WeaponType)((card.cId / 100000) % 10);
        switch (wt)
        {
            case Refer.WeaponType.Sword:
                weapon.spriteName = "elm_swd";
                break;
            case Refer.WeaponType.Glove:
                weapon.spriteName = "elm_glv";
                break;
            case Refer.WeaponType.Spear:
                weapon.spriteName = "elm_lnc";
                break;
            case Refer.WeaponType.Axe:
                weapon.spriteName = "elm_axe";
                break;
            case Refer.WeaponType.Bow:
                weapon.spriteName = "elm_bow";
                break;
            case Refer.WeaponType.Rod:
                weapon.spriteName = "elm_rod";
                break;
        }

        // The icon's tween is replaced with a 0.3-second fade from transparent to white. At the
        // same time the icon is scaled from 4 down to 1 with easeInQuad.
        TweenColor tc = weapon.gameObject.GetComponent<TweenColor>();
        if (tc != null)
        {
            Destroy(tc);
        }
        tc = weapon.gameObject.AddComponent<TweenColor>();
        tc.from = new Color(1, 1, 1, 0);
        tc.to = Color.white;
        tc.duration = 0.3f;
        weapon.transform.localScale = Vector3.one * 4;
        iTween.ScaleTo(weapon.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad));
    }

    /// <summary>
    /// Deactivates the window. Setup activates it again.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
