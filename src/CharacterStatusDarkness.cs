/*
 * Darkness ailment that tints the owner black and, for a user-controlled owner, puts a
 * DarknessScreenEffect under the UI screen-effect root. Setup and OnEnable both reach
 * SetupScreenEffect, which builds the effect once and tweens its sightDistance from 30 down to 1.5
 * so the visible circle closes in. OnEnable and OnDisable only show and hide that same object.
 * OnDestroy hands the object to a reverse tween that widens the circle and then destroys it, so
 * the effect briefly outlives this component.
 */
using UnityEngine;

// 暗闇
public class CharacterStatusDarkness : CharacterStatus
{

    // 画面効果
    private DarknessScreenEffect screenEffect;

    public CharacterStatusDarkness()
    {
    }
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 232);

        statusId = 17;
        owner.StatusColor = Color.black;

        SetupScreenEffect();
    }
    
    /// <summary>
    /// 画面効果を生成
    /// </summary>
    private void SetupScreenEffect()
    {
        // Returns without creating anything while owner or its controller is missing, so a call
        // that reaches here before Setup has assigned owner does nothing; OnEnable can arrive here
        // that way.
        if (owner == null) { return; }
        if (owner.controller == null) { return; }

        // ２Dプレイヤー以外でユーザーが操作している場合
        if (owner.controller.IsUser() == false) { return; }

        // 生成
        if (screenEffect == null)
        {
            // Only built once per status, because later calls from OnEnable find screenEffect
            // already set and skip this block.
            GameObject prefab = Resources.Load("Common/Prefabs/DarknessScreenEffect") as GameObject;
            screenEffect = (Instantiate(prefab) as GameObject).GetComponent<DarknessScreenEffect>();
            screenEffect.transform.parent = Singleton<UIManager>.I.UIScreenEffect.transform;
            screenEffect.transform.localPosition = Vector3.zero;
            screenEffect.transform.localRotation = Quaternion.identity;
            screenEffect.transform.localScale = Vector3.one;

            // The effect reads this panel's size in its Start and follows owner in every Update,
            // so both fields are set right after Instantiate, before its first frame runs.
            screenEffect.parentPanel = Singleton<InGameManager>.I.InGameUI.panel;
            screenEffect.owner = owner;

            // 開始エフェクト
            iTween.ValueTo(screenEffect.gameObject, iTween.Hash("from", 30f,
                                                                "to", 1.5f,
                                                                "easetype", iTween.EaseType.easeOutQuad,
                                                                "onupdate", "OnUpdateDarkness",
                                                                "onupdatetarget", screenEffect.gameObject));
        }
    }

    /// <summary>
    /// 画面効果をクリーンアップ
    /// </summary>
    private void CleanupScreenEffect()
    {
        if (screenEffect != null)
        {
            screenEffect.gameObject.SetActive(true);
            // 終了エフェクト
            iTween.ValueTo(screenEffect.gameObject, iTween.Hash("from", 1.5f,
                                                                "to", 30f,
                                                                "easetype", iTween.EaseType.easeOutQuad,
                                                                "onupdate", "OnUpdateDarkness",
                                                                "onupdatetarget", screenEffect.gameObject,
                                                                "oncomplete", "OnCompleteRemove",
                                                                "oncompletetarget", screenEffect.gameObject));

            // Cleared right away, so from here the closing tween and OnCompleteRemove own the
            // object and this component no longer touches it.
            screenEffect = null;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Re-enabling shows the existing effect again instead of building a second one.
        if (screenEffect != null) { screenEffect.gameObject.SetActive(true); }
        // ２Dプレイヤー以外が場合想定
        else { SetupScreenEffect(); }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Hiding keeps the object alive so OnEnable can show it again without rebuilding it.
        if (screenEffect != null) { screenEffect.gameObject.SetActive(false); }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        owner.StatusColor = Color.white;
        CleanupScreenEffect();
    }
}
