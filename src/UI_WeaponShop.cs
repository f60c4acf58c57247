/*
 * Runs the 3D side of a weapon shop: it switches its camera, plays camera clips when the shop
 * enters or leaves a mode, and plays the enhance or evolution sequence for one weapon. PlayEnhance
 * and PlayEvolution both use PlayWeaponEvent. That method loads the old and new weapon models,
 * places them under their parents and starts the intro clips. When the item clip ends it shows the
 * new weapon and opens a result window. That window's button leads to a close step, which plays
 * the outro clips, destroys the placed models and calls onComplete. Every chained step waits on
 * PlayAnimation, which with a callback polls the clip in a coroutine until it stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ==============================================
// <summary>
/// 武器ショップUIクラス
/// </summary>
// ==============================================
public class UI_WeaponShop : MonoBehaviour
{
    // enum ============================
    /// <summary>
    /// アニメーション種類
    /// </summary>
    public enum Anim
    {
        In,             // イン
        Out,            // アウト
        Enhance_In,     // イン：強化
        Enhance_Out,    // アウト：強化
        Evolution_In,   // イン：進化
        Evolution_Out,  // アウト：進化
        Sell_In,        // イン：売却
        Sell_Out,       // アウト：売却
    }

    // private ============================

    [SerializeField]
    private  Camera         m_Camera;
    [SerializeField]
    private  Animation      m_AnimationCamera;
    /// <summary>
    /// The end of this object's IN_enshutu_create clip starts the result stage. The end of its
    /// OUT_enshutu_create clip starts cleanup and onComplete.
    /// </summary>
    [SerializeField]
    private  Animation      m_AnimationItem;
                            
    [SerializeField]        
    private  Animation      m_AnimationWeapon;
    [SerializeField]        
    private  Animation      m_AnimationStaff;

    /// <summary>
    /// Receives the instantiated pre-change model; all of its children are destroyed when the
    /// sequence ends.
    /// </summary>
    [SerializeField]
    private  GameObject         m_ParentInputWeapon;        // インプット武器親
    [SerializeField]
    private  List<GameObject>   m_ObjectInputRunes;         // インプットルーン
    [SerializeField]
    private  Animator           m_AnimatorInputEnhanceEffect;   // インプットエフェクト：強化
    [SerializeField]
    private  Animator           m_AnimatorInputEvolutionEffect;   // インプットエフェクト：進化
                                
    [SerializeField]
    private  Animator       m_AnimatorOutputBackEffect;         // アウトプット背面エフェクト
    [SerializeField]
    private  exSpriteAnimation m_SpriteAnimationOutputBackEffect;     // アウトプット背面エフェクト

    /// <summary>
    /// Indexed by weapon type minus one, so element 0 serves type 1. Only the chosen parent stays
    /// active during a sequence.
    /// </summary>
    [SerializeField]
    private  List<GameObject>   m_ParentOutputWeapons;          // アウトプット武器親

    // public ============================
    
    public WeaponModel.Param m_LastEnhancedWeapon = null;       // 最後に強化した武器

    // function ==========================
   
    /// <summary>
    /// カメラアクティブ設定
    /// </summary>
    public void SetCameraActive(bool active)
    {
        // Only the Camera component is toggled; the GameObject and its Animation components stay
        // as they are.
        m_Camera.enabled = active;
    }
    
    /// <summary>
    /// 強化演出再生
    /// </summary>
    public void PlayEnhance(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete = null, Action<Action> onContinue = null)
    {
        // true selects enhance mode: the enhance input effect, a result window that gets both the
        // old and new weapon, and the onContinue path.
        PlayWeaponEvent(true, weaponOld, weaponNew, onComplete, onContinue);
    }
    
    /// <summary>
    /// 進化演出再生
    /// </summary>
    public void PlayEvolution(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete = null, Action<Action> onContinue = null)
    {
        // false selects evolution mode: the evolution input effect and a single-button result
        // window, where onContinue is never invoked.
        PlayWeaponEvent(false, weaponOld, weaponNew, onComplete, onContinue);
    }
    
    /// <summary>
    /// 強化演出再生
    /// </summary>
    private void PlayWeaponEvent(bool isEnhanceMode, WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete = null, Action<Action> onContinue = null)
    {
        // インプット武器のルーンON
        foreach (var r in m_ObjectInputRunes.Select((v, i) => new { v, i }))
        {
            // Runes are switched on at every call, and nothing in this sequence turns them off
            // again.
            r.v.gameObject.SetActive(true);
        }

        // アウトプット武器のタイプに合った親をON
        var parentOutputWeapon = m_ParentOutputWeapons[(int)weaponNew.WeaponType - 1];
        foreach (var p in m_ParentOutputWeapons)
        {
            // Turning the other parents off means the new model can only show in the slot for its
            // type.
            p.gameObject.SetActive(p == parentOutputWeapon);
        }

        // 強化後武器非表示
        m_AnimationWeapon.gameObject.SetActive(false);

        // アイテムアニメーション再生
        m_AnimationItem.gameObject.SetActive(true);

        // インプットエフェクトOFF
        m_AnimatorInputEnhanceEffect.gameObject.SetActive(false);
        // Both input effects stay off until the assets arrive, and then the one that matches the
        // mode is turned on.
        m_AnimatorInputEvolutionEffect.gameObject.SetActive(false);

        // 結果武器の背面エフェクトOFF
        m_AnimatorOutputBackEffect.gameObject.SetActive(false);
        
        // アセットをロード
        var pathList = new List<string>();
        var weaponOldModelPath = weaponOld.GetModelPath();
        var weaponNewModelPath = weaponNew.GetModelPath();
        pathList.Add(weaponOldModelPath);
        pathList.Add(weaponNewModelPath);
        // Both model paths go in one request, and the callback below runs once with all results.
        // No model or effect appears until it does.
        ResourceManager.I.LoadAsyncRequest(pathList, this, (assets) => 
        {
            // 通信エラーダイアログ
            if (assets.Error != App.Network.Error.NONE)
            {
                // On a load error nothing has been instantiated yet. Yes restarts this whole
                // method with the same arguments, and No moves to the fatal scene; onComplete is
                // not called on either branch.
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) => 
                {
                    // はいの場合はもう一度呼び出す
                    if (sel == Dialog.Result.Yes)
                    {
                        this.PlayWeaponEvent(isEnhanceMode, weaponOld, weaponNew, onComplete, onContinue);
                    }
                    // いいえの場合はエラー画面に変更する
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            // 強化前武器生成            
            var objInputWeapon = assets.results[weaponOldModelPath].asset;
            // A null asset only skips that model, and the animations still play with an empty
            // slot.
            if (objInputWeapon != null)
            {
                var weaponObject = Instantiate(objInputWeapon) as GameObject;
                weaponObject.transform.parent        = m_ParentInputWeapon.transform;
                weaponObject.transform.localScale    = Vector3.one;
                weaponObject.transform.localRotation = Quaternion.identity;
                weaponObject.transform.localPosition = Vector3.zero;
                // Only the root object's layer is set to the parent's layer; the model's children
                // keep their own layers.
                weaponObject.layer                   = m_ParentInputWeapon.layer;
            }

            // 強化後武器生成
            var objOutputWeapon = assets.results[weaponNewModelPath].asset;
            if (objOutputWeapon != null)
            {
                var weaponObject = Instantiate(objOutputWeapon) as GameObject;
                weaponObject.transform.parent        = parentOutputWeapon.transform;
                weaponObject.transform.localScale    = Vector3.one;
                weaponObject.transform.localRotation = Quaternion.identity;
                weaponObject.transform.localPosition = Vector3.zero;
                weaponObject.layer                   = parentOutputWeapon.layer;
            }
            
            // エフェクト再生            
            m_AnimatorInputEnhanceEffect.gameObject.SetActive(isEnhanceMode);
            // From here on exactly one input effect is active, chosen by mode. The camera and
            // weapon clips that follow are not awaited, and only the end of the item clip moves
            // the sequence on.
            m_AnimatorInputEvolutionEffect.gameObject.SetActive(!isEnhanceMode);

            //SEの再生 強化 or 進化
            SoundManager.I.Play(isEnhanceMode ? SoundManager.SE.strengthen : SoundManager.SE.evolution);
            
            // カメラ アニメーション再生
            PlayAnimation(m_AnimationCamera, "IN_enshutu_create");                 
            
            // 装備 アニメーション再生
            PlayAnimation(m_AnimationWeapon, "appear");

            // アイテム アニメーション再生 Main
            PlayAnimation(m_AnimationItem, "IN_enshutu_create", () =>
            {
                // 強化後武器表示
                m_AnimationWeapon.gameObject.SetActive(true);

                // 強化後の背面エフェクト
                m_AnimatorOutputBackEffect.gameObject.SetActive(true);
                // The back effect turns on here and off at the start of the close step, so it
                // shows only while the result window is open.
                m_SpriteAnimationOutputBackEffect.Play("lightsprite_ani");

                // 閉じる処理
                Action CloseProc = () =>
                {
                    // 背面エフェクトOFF
                    m_AnimatorOutputBackEffect.gameObject.SetActive(false);

                    // 装備 アニメーション再生
                    PlayAnimation(m_AnimationWeapon, "disappear", () =>
                    {
                        // 強化後武器非表示
                        m_AnimationWeapon.gameObject.SetActive(false);
                        
                        // カメラ アニメーション再生
                        m_AnimatorInputEnhanceEffect.gameObject.SetActive(false);
                        // The input effects are turned off only after the weapon's disappear clip
                        // ends. The camera OUT clip is not awaited; the end of the item OUT clip
                        // triggers cleanup.
                        m_AnimatorInputEvolutionEffect.gameObject.SetActive(false);
                        PlayAnimation(m_AnimationCamera, "OUT_enshutu_create");

                        // アイテム アニメーション再生 Main
                        PlayAnimation(m_AnimationItem, "OUT_enshutu_create", () =>
                        {
                            // 反映
                            m_AnimationItem.gameObject.SetActive(false);
                            
                            // 強化前装備削除
                            for (int i = 0; i < m_ParentInputWeapon.transform.childCount; ++i)
                            {
                                // Object.Destroy is deferred until the end of the frame, so
                                // childCount does not shrink during the loop and every present
                                // child is removed.
                                Destroy(m_ParentInputWeapon.transform.GetChild(i).gameObject);
                            }
                            
                            // 強化後武器削除
                            for (int i = 0; i < parentOutputWeapon.transform.childCount; ++i)
                            {
                                // The same deferred removal is applied to the new model under the
                                // parent chosen by weapon type.
                                Destroy(parentOutputWeapon.transform.GetChild(i).gameObject);
                            }
                            
                            // 完了時処理
                            if (onComplete != null)
                            {
                                // onComplete fires only after both cleanups, when the item OUT
                                // clip has ended.
                                onComplete();
                            }
                        });
                    });
                };
                
                if (isEnhanceMode)
                {
                    SoundManager.I.Play(SoundManager.SE.evolution);
                }
                else
                {
                    SoundManager.I.Play(SoundManager.SE.strengthen);
                }
                // 解説ウィンドウ表示
                if (isEnhanceMode)
                {
                    // The result window is loaded from Resources and placed under the shared UI
                    // parent at unit scale and the local origin.
                    var objWeaponEnhanceResult = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEnhanceResult")) as GameObject;
                    objWeaponEnhanceResult.transform.parent     = UIManager.I.UIParent.transform;
                    objWeaponEnhanceResult.transform.localScale = Vector3.one;
                    objWeaponEnhanceResult.transform.localPosition = Vector3.zero;
                    var weaponEnhanceResult = objWeaponEnhanceResult.GetComponent<UI_WeaponEnhanceResult>();
                    weaponEnhanceResult.m_WeaponBefore = weaponOld;
                    weaponEnhanceResult.m_WeaponAfter  = weaponNew;
                    // The window is destroyed first in every branch. Only a decide press with
                    // onContinue set hands the close step to the caller; every other press runs it
                    // at once.
                    weaponEnhanceResult.m_OnButton = (bDecide) => 
                    {
                        if (bDecide)
                        {
                            if (onContinue != null)
                            {
                                Destroy(weaponEnhanceResult.gameObject);
                                // The caller must invoke the action it receives. Until it does,
                                // the outro clips, the model cleanup and onComplete do not happen.
                                onContinue(CloseProc);
                            }
                            else 
                            {
                                Destroy(weaponEnhanceResult.gameObject);
                                CloseProc();
                            }
                        }
                        else
                        {
                            Destroy(weaponEnhanceResult.gameObject);
                            CloseProc();
                        }
                    };
                }
                else
                {
                    var objWeaponEvolutionResult = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEvolutionResult")) as GameObject;
                    objWeaponEvolutionResult.transform.parent     = UIManager.I.UIParent.transform;
                    objWeaponEvolutionResult.transform.localScale = Vector3.one;
                    objWeaponEvolutionResult.transform.localPosition = Vector3.zero;
                    var weaponEvolutionResult = objWeaponEvolutionResult.GetComponent<UI_WeaponEvolutionResult>();
                    // Only the post-change weapon is given to the window in this mode.
                    weaponEvolutionResult.m_WeaponAfter = weaponNew;
                    weaponEvolutionResult.m_OnButton = () =>
                    {
                        Destroy(weaponEvolutionResult.gameObject);
                        // The single button always closes directly; onContinue is not consulted in
                        // evolution mode.
                        CloseProc();
                    };
                }
            });
        }, true, false);
    }
    
    /// <summary>
    /// 再生
    /// </summary>
    public void Play(Anim anim, Action onComplete = null)
    {
        // Enhance and evolution share the same camera clips. Each case passes onComplete on, so it
        // fires when the camera clip stops. An Anim value outside these cases does nothing and
        // never calls onComplete.
        switch (anim)
        {
            case Anim.In:
            {
                // カメラ
                PlayAnimation(m_AnimationCamera, "IN", onComplete);
            }
            break;
            case Anim.Out:
            {
                // カメラ
                PlayAnimation(m_AnimationCamera, "OUT", onComplete);
            }
            break;
            case Anim.Enhance_In:
            case Anim.Evolution_In:
            {            
                // カメラ
                PlayAnimation(m_AnimationCamera, "IN_create", onComplete);
            }
            break;
            case Anim.Enhance_Out:
            case Anim.Evolution_Out:
            {
                // カメラ
                PlayAnimation(m_AnimationCamera, "OUT_create", onComplete);
            }
            break;
            case Anim.Sell_In:
            {
                // カメラ
                PlayAnimation(m_AnimationCamera, "IN_kyouka", onComplete);
            }
            break;
            case Anim.Sell_Out:
            {
                // カメラ
                PlayAnimation(m_AnimationCamera, "OUT_kyouka", onComplete);
            }
            break;
        }
    }
                
    /// <summary>
    /// アニメーション再生
    /// </summary>
    private void PlayAnimation(Animation anim, string index, Action onComplete = null)
    {
        if (onComplete != null)
        {
            // With a callback, a coroutine on this component watches the clip. If this object is
            // deactivated or destroyed, the coroutine stops and onComplete is never called.
            StartCoroutine(PlayAnimation_Impl(anim, index, onComplete));
        }
        else
        {
            // Without a callback the clip only starts, and no coroutine is created.
            anim.Play(index);
        }
    }

    /// <summary>
    /// アニメーション再生
    /// </summary>
    private IEnumerator PlayAnimation_Impl(Animation anim, string index, Action onComplete)
    {
        anim.Play(index);
        // The clip is checked once per frame at end of frame. A destroyed Animation compares equal
        // to null under Unity's equality, which ends the wait early.
        while (anim != null && anim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // onComplete also runs when the wait ended because anim became null, so reaching it does
        // not prove the clip played to its end.
        onComplete();
    }

} // class UI_WeaponShop : MonoBehaviour
