/*
 * Fills a weapon's name and parameter windows and plays a 0.5-second easeInQuad tween from 0 to 1.
 * Each tween step reveals the model view and changes its color. Close calls its callback at once,
 * and Height is the panel height that the banner uses for layout.
 */
using UnityEngine;
using System;

public class UI_GachaWeaponInformation : MonoBehaviour
{
    [SerializeField]
    private UISprite bg;

    [SerializeField]
    private UISprite footerBg;

    public GameObject button;
    public UIPanel panel;

    public UITexture modelView;

    public UI_GachaWeaponNameWindow nameWindow;
    public UI_GachaWeaponParameterWindow parameter;

    public void Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
    {
        nameWindow.Setup(weapon);
        parameter.Setup(weapon);

        // アニメーション
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.5f, "onupdate", "OnUpdateOpen", "easetype", iTween.EaseType.easeInQuad));
    }

    private void OnUpdateOpen(float value)
    {
        // The UV height grows from 0.00001 to 1 and the color goes from clear white to opaque
        // white, so at 0.5 the UV height is about 0.5 and the color is (1, 1, 1, 0.5).
        modelView.uvRect = new Rect(0f, 0f, 1f, Mathf.Lerp(0.00001f, 1.0f, value));
        modelView.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), value);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Close(Action onComplete)
    {
        if (onComplete != null)
        {
            onComplete();
        }
    }

    public float Height
    {
        get
        {
            return panel.height;
        }
    }
}
