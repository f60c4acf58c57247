/*
 * Extends the character gauges for a helper by showing the helper's name and adding second HP and
 * SP gauges that trail the main ones. The portrait's button, message and scale components are
 * enabled only while the helper is dead.
 */
using UnityEngine;

public class UI_InGameHelper : UI_InGameCharacter
{
    [SerializeField]
    private UILabel nameLabel;

    private UIButtonMessage btnMsg;
    private UIButtonScale btnScale;

    public UISprite hpGauge2;
    public UISprite spGauge2;


    protected override void Start()
    {
        base.Start();

        nameLabel.text = Singleton<GlobalDataManager>.I.m_HelperInfo != null ? Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.name : string.Empty;

        btnMsg = icon.chara.gameObject.GetComponent<UIButtonMessage>();
        btnScale = icon.chara.gameObject.GetComponent<UIButtonScale>();
    }


    protected override void Update()
    {
        base.Update();

        // Lerping by the frame time eases each trailing gauge toward the rate the base just
        // computed; the gauges keep moving toward the last rates even with no player attached.
        hpGauge2.fillAmount = Mathf.Lerp(hpGauge2.fillAmount, hpRateEnd, Singleton<TimeManager>.I.DeltaTime3D);
        spGauge2.fillAmount = Mathf.Lerp(spGauge2.fillAmount, spRate, Singleton<TimeManager>.I.DeltaTime3D);

        if (player == null)
        {
            return;
        }

        // Disabled while the helper is alive, so taps on a living helper do nothing.
        if (player.IsDead())
        {
            btn.enabled = true;
            btnMsg.enabled = true;
            btnScale.enabled = true;
        }
        else
        {
            btn.enabled = false;
            btnMsg.enabled = false;
            btnScale.enabled = false;
        }
    }
}
