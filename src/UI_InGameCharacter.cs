/*
 * Drives one character's HP and SP gauges and portrait colors each frame from an attached Player.
 * AttachPlayer sets the player that Update reads, and with none attached Update does nothing. Low
 * HP adds a pulsing color tween to the HP background, and at zero HP the portrait, button and
 * frame turn gray. Subclasses extend Start and Update and read hpRateEnd and spRate after the base
 * has set them.
 */
using UnityEngine;

public class UI_InGameCharacter : MonoBehaviour
{
    public UI_FaceIcon icon;
    public UISprite hpGauge1;
    public UISprite hpspFrame;
    public UISprite hpBG;
    public UISprite hpMove;
    public UISprite spGauge1;
    public UISprite spBG;
    public UISprite spNeed;
    public UISprite weaponIcon;

    protected Player player;
    protected UIButton btn;

    /// <summary>
    /// Mid gray, 128 of 255 per channel.
    /// </summary>
    private Color deadColor = new Color(128f / 255f, 128f / 255f, 128f / 255f);

    protected float hpRateEnd = 1f;
    protected float spRate = 1f;


    /// player を返す
    public Player Player
    {
        get { return this.player; }
    }


    private void Awake()
    {

    }


    protected virtual void Start()
    {
        // The button sits on the portrait sprite and Update writes its colors, so icon must be
        // assigned before Start.
        btn = icon.chara.gameObject.GetComponent<UIButton>();
    }


    /// player を設定する
    public void AttachPlayer(Player player)
    {
        this.player = player;
        if (player == null)
        {
            return;
        }

        if (player.EquipWeapon == null)
        {
            return;
        }
    }


    /// アイコンを表示する
    public void SetIconBases(Refer.WeaponType weaponType)
    {
        switch (weaponType)
        {
            // Weapon types not listed leave the current sprite unchanged.
            case Refer.WeaponType.Sword: weaponIcon.spriteName = "elm_swd"; break;
            case Refer.WeaponType.Glove: weaponIcon.spriteName = "elm_glv"; break;
            case Refer.WeaponType.Axe: weaponIcon.spriteName = "elm_axe"; break;
            case Refer.WeaponType.Spear: weaponIcon.spriteName = "elm_lnc"; break;
            case Refer.WeaponType.Bow: weaponIcon.spriteName = "elm_bow"; break;
            case Refer.WeaponType.Rod: weaponIcon.spriteName = "elm_rod"; break;
        }
    }


    protected virtual void Update()
    {
        if (player == null)
        {
            return;
        }

        // Example: Hp 150 of MaxHp 1000 gives 0.15, which fills 15% and is at or under 0.2, so the
        // tween starts.
        hpRateEnd = (float)player.Hp / (float)player.MaxHp;
        hpGauge1.fillAmount = hpRateEnd;

        if (hpRateEnd <= 0.2f)
        {
            // The null check adds the tween only once; it then loops from black to red and back
            // every half second until it is removed.
            if (hpBG.GetComponent<TweenColor>() == null)
            {
                TweenColor tween = hpBG.gameObject.AddComponent<TweenColor>();
                tween.from = Color.black;
                tween.to = Color.red;
                tween.style = UITweener.Style.PingPong;
                tween.duration = 0.5f;
            }
        }
        else
        {
            StopColorLoop(hpBG);
        }

        spRate = (float)player.Sp / (float)player.MaxSp;
        spGauge1.fillAmount = spRate;

        if (player.Hp <= 0)
        {
            // Stops the low-HP pulse so the background goes back to black while dead.
            StopColorLoop(hpBG);
            icon.chara.color = deadColor;
            btn.defaultColor = deadColor;
            btn.hover = deadColor;
            hpspFrame.color = deadColor;
        }
        else
        {
            icon.chara.color = player.StatusColor;
            btn.defaultColor = player.StatusColor;
            btn.hover = Color.white;
            hpspFrame.color = Color.white;
        }
    }

    private void StopColorLoop(UISprite sp)
    {
        // Resets the color only when a tween was present, so a normal background is left as it is.
        if (sp.GetComponent<TweenColor>() != null)
        {
            Destroy(sp.GetComponent<TweenColor>());
            sp.color = Color.black;
        }
    }
}
