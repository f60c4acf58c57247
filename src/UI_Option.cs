/*
 * Options screen. Open copies the saved config and player flags into the sliders and ON/OFF
 * cursors, and button callbacks are dispatched by GameObject name. Handedness, camera and FPS
 * changes are written straight into GlobalDataManager's config, while volume sliders are passed to
 * SoundManager. The overuse stopper changes its local flag only after a server request succeeds,
 * and the parental pass code goes through a parental lock prefab. When opened in game, the
 * account, cache, parental, stopper and handedness controls are hidden and the background is
 * shortened.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using App;
using App.Network;

public class UI_Option : MonoBehaviour
{
    /// <summary>
    /// Sub-panels for sound, camera and quality. All are hidden by Open and toggled by the matching
    /// "Button ..." and "Button Back ..." names.
    /// </summary>
    [SerializeField] private GameObject m_SubOptionSound = null;
    [SerializeField] private GameObject m_SubOptionCamera = null;
    [SerializeField] private GameObject m_SubOptionQuality = null;

    // 右利き左利き
    [SerializeField] private UISprite m_SpriteHandednessR = null;
    [SerializeField] private UISprite m_SpriteHandednessL = null;

    // 使いすぎストッパー
    [SerializeField] private UISprite m_SpriteStopperON	= null;
    [SerializeField] private UISprite m_SpriteStopperOFF = null;

    // 親権パスコード設定
    [SerializeField] private UISprite m_SpriteParentON = null;
    [SerializeField] private UISprite m_SpriteParentOFF = null;
    
    /// <summary>
    /// Each cursor is moved onto the ON or OFF sprite of its group to mark the current state; see
    /// SwitchButton.
    /// </summary>
    [SerializeField] private UISprite m_SpriteHandednessCursor;
    [SerializeField] private UISprite m_SpriteStopperCursor;
    [SerializeField] private UISprite m_SpriteParentCursor;

    [SerializeField] private UISlider m_SliderBGM;
    [SerializeField] private UISlider m_SliderSE;
    [SerializeField] private UISlider m_SliderVoice;
    /// <summary>
    /// Voices played in turn when the voice slider thumb is released, so the player can hear the
    /// new volume.
    /// </summary>
    [SerializeField] private List<AudioClip> m_VolumeCheckVoices;
    /// <summary>
    /// Index of the next check voice to play; it wraps back to 0 after the last clip.
    /// </summary>
    int m_VolumeCheckVoiceIndex;

    [SerializeField] private UISlider m_SliderCameraRotate;
    [SerializeField] private UISlider m_SliderCameraSlide;

    [SerializeField] private UISlider m_SliderQualityFPS;

    /// <summary>
    /// Invoked by Button Back; each call to Open replaces it.
    /// </summary>
    private Action m_OnClose;

    /// <summary>
    /// The fields below are only changed for the in-game layout.
    /// </summary>
    [SerializeField] private UISprite bg;
    [SerializeField] private UISprite buttonAccount;
    [SerializeField] private UISprite buttonCache;
    [SerializeField] private GameObject groupParent;
    [SerializeField] private GameObject groupStopper;
    [SerializeField] private GameObject groupHandedness;

    /// <summary>
    /// Resets the sub-panels and reloads every control from GlobalDataManager, so values changed
    /// elsewhere show up on each Open. isInGame only hides controls; nothing in this class shows
    /// them again, so a later Open(false) on the same instance keeps them hidden.
    /// </summary>
    public void Open(bool isInGame, Action onClose)
    {
        m_OnClose = onClose;
        m_SubOptionSound.gameObject.SetActive(false);
        m_SubOptionCamera.gameObject.SetActive(false);
        m_SubOptionQuality.gameObject.SetActive(false);

        m_SliderBGM.value = GlobalDataManager.I.m_Config.volumeBgm;
        m_SliderSE.value = GlobalDataManager.I.m_Config.volumeSe;
        m_SliderVoice.value = GlobalDataManager.I.m_Config.volumeVoice;

        m_SliderCameraRotate.value = GlobalDataManager.I.m_Config.cameraRotate;
        m_SliderCameraSlide.value = GlobalDataManager.I.m_Config.cameraSlide;

        m_SliderQualityFPS.value = GlobalDataManager.I.m_Config.qualityFPS;

        // The handedness cursor sits on R only when the stored type is R; any other type puts it
        // on L.
        SwitchButton(GlobalDataManager.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R, m_SpriteHandednessR, m_SpriteHandednessL, m_SpriteHandednessCursor);
        SwitchButton(GlobalDataManager.I.m_Player.info.IsStopperSet, m_SpriteStopperON, m_SpriteStopperOFF, m_SpriteStopperCursor);
        SwitchButton(GlobalDataManager.I.m_Player.info.IsParentPassSet, m_SpriteParentON, m_SpriteParentOFF, m_SpriteParentCursor);

        if (isInGame)
        {
            // Shorter background for the reduced set of controls left in game.
            bg.height = 360;
            buttonAccount.gameObject.SetActive(false);
            buttonCache.gameObject.SetActive(false);
            groupParent.SetActive(false);
            groupStopper.SetActive(false);
            groupHandedness.SetActive(false);
        }
    }
    
    /// <summary>
    /// 使いすぎストッパーを設定する
    /// </summary>
    private void RequestSetStopper(System.Action<bool> onSuccess)
    {
        // Blocks input with the frontal collider while the request is in flight. The success and
        // database-error branches clear it before their dialog, while the retry branch leaves it
        // set for the repeated request.
        UIManager.I.CommonUI.FrontalCollider = true;
        // None shows the ON message and calls onSuccess(true) after OK. Either stopper database
        // error shows the error and calls onSuccess(false). Any other error offers a retry, which
        // calls this method again with the same callback; answering No goes to the fatal scene
        // without ever calling onSuccess.
        NetworkManager.I.Request<UserSetStopperModel>(UserSetStopperModel.URL, (UserSetStopperModel ret) =>
        {
            switch (ret.Error)
            {
                case App.Network.Error.None:
                    UIManager.I.CommonUI.FrontalCollider = false;
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, "使いすぎストッパーをONにしました。", (Dialog.Result c) =>
                    {
                        onSuccess(true);
                    });
                    break;
                case App.Network.Error.ERR_USER_SETSTOPPER_DB_ERROR:    // DBエラー
                case App.Network.Error.ERR_USER_RESETSTOPPER_DB_ERROR:    // DBエラー
                    UIManager.I.CommonUI.FrontalCollider = false;
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result c) =>
                    {
                        onSuccess(false);
                    });
                    break;
                default:
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestSetStopper(onSuccess);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

    private void RequestResetStopper(System.Action<bool> onSuccess)
    {
        // Mirrors RequestSetStopper using the reset request and the OFF message, with the same
        // branches, collider handling and retry loop.
        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<UserResetStopperModel>(UserResetStopperModel.URL, (UserResetStopperModel ret) =>
        {
            switch (ret.Error)
            {
                case App.Network.Error.None:
                    UIManager.I.CommonUI.FrontalCollider = false;
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, "使いすぎストッパーをOFFにしました。", (Dialog.Result c) =>
                    {
                        onSuccess(true);
                    });
                    break;
                case App.Network.Error.ERR_USER_SETSTOPPER_DB_ERROR:    // DBエラー
                case App.Network.Error.ERR_USER_RESETSTOPPER_DB_ERROR:    // DBエラー
                    UIManager.I.CommonUI.FrontalCollider = false;
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result c) =>
                    {
                        onSuccess(false);
                    });
                    break;
                default:
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestResetStopper(onSuccess);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// キャッシュ削除
    /// </summary>
    private void ClearCache()
    {
        UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "キャッシュを削除しますか？ \n（タイトル画面に戻ります）", (Dialog.Result sel) =>
        {
            // Any answer other than Yes leaves the cache untouched.
            if (sel != Dialog.Result.Yes)
            {
                return;
            }
            GlobalDataManager.I.ClearCache();
        });
    }

    /// <summary>
    /// ON/OFFボタンのトグル
    /// </summary>
    private void SwitchButton(bool isON, UISprite on, UISprite off, UISprite cursor)
    {
        // Only the cursor moves; the ON and OFF sprites themselves never change, so the cursor
        // position is the only visual record of the state.
        cursor.transform.localPosition = isON ? on.transform.localPosition : off.transform.localPosition;
    }

	private void OnButton(GameObject buttonObj)
	{
        // Buttons are matched by the clicked object's name, so a renamed button stops working, and
        // unknown names do nothing.
        switch (buttonObj.name)
        {
            case "Button Back":
                // Null-checked because Open accepts any callback, including null.
                if (m_OnClose != null)
                {
                    m_OnClose();
                }
                break;
            case "Button Sound":
                m_SubOptionSound.gameObject.SetActive(true);
                break;

            case "Button Back Sound":
                m_SubOptionSound.gameObject.SetActive(false);
                break;
            case "Button Camera":
                m_SubOptionCamera.gameObject.SetActive(true);
                break;

            case "Button Back Camera":
                m_SubOptionCamera.gameObject.SetActive(false);
                break;
            case "Button Quality":
                m_SubOptionQuality.gameObject.SetActive(true);
                break;

            case "Button Back Quality":
                m_SubOptionQuality.gameObject.SetActive(false);
                break;

            case "Button Handedness R":
                // The config changes immediately; the cursor is then redrawn from the stored value
                // rather than from the button that was pressed.
                GlobalDataManager.I.m_Config.handednessType = ConfigModel.Param.HandednessType.R;
                SwitchButton(GlobalDataManager.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R, m_SpriteHandednessR, m_SpriteHandednessL, m_SpriteHandednessCursor);
                break;

            case "Button Handedness L":
                GlobalDataManager.I.m_Config.handednessType = ConfigModel.Param.HandednessType.L;
                SwitchButton(GlobalDataManager.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R, m_SpriteHandednessR, m_SpriteHandednessL, m_SpriteHandednessCursor);
                break;

            case "Button Stopper ON":
                // The local flag and cursor change only after the server confirms; after a
                // database error they stay as they were.
                RequestSetStopper((bool success) =>
                {
                    if (success)
                    {
                        GlobalDataManager.I.m_Player.info.IsStopperSet = true;
                        SwitchButton(GlobalDataManager.I.m_Player.info.IsStopperSet, m_SpriteStopperON, m_SpriteStopperOFF, m_SpriteStopperCursor);
                    }
                });
                break;

            case "Button Stopper OFF":
                RequestResetStopper((bool success) =>
                {
                    if (success)
                    {
                        GlobalDataManager.I.m_Player.info.IsStopperSet = false;
                        SwitchButton(GlobalDataManager.I.m_Player.info.IsStopperSet, m_SpriteStopperON, m_SpriteStopperOFF, m_SpriteStopperCursor);
                    }
                });
                break;

            case "Button Parent ON":
                {
                    // Each press creates a new parental lock, parented under the common UI's
                    // object layer at index 5.
                    var obj_parentLock = Instantiate(Resources.Load("UI/Prefabs/UI_ParentalLock")) as GameObject;
                    obj_parentLock.transform.parent = UIManager.I.CommonUI.m_ObjectLayer[5].transform;
                    obj_parentLock.transform.localScale = Vector3.one;
                    obj_parentLock.transform.localPosition = Vector3.zero;

                    UI_ParentalLock parent_lock = obj_parentLock.GetComponent<UI_ParentalLock>();
                    parent_lock.Open(UI_ParentalLock.Type.Register);
                    // On success only the local flag and cursor are updated here; this class does
                    // not use the password passed back.
                    parent_lock.m_OnClose = (bool success, string password) =>
                    {
                        if(success)
                        {
                            GlobalDataManager.I.m_Player.info.IsParentPassSet = true;
                            SwitchButton(GlobalDataManager.I.m_Player.info.IsParentPassSet, m_SpriteParentON, m_SpriteParentOFF, m_SpriteParentCursor);	
                        }
                    };
                }
                break;

            case "Button Parent OFF":
                {
                    var obj_parentLock = Instantiate(Resources.Load("UI/Prefabs/UI_ParentalLock")) as GameObject;
                    obj_parentLock.transform.parent = UIManager.I.CommonUI.m_ObjectLayer[5].transform;
                    obj_parentLock.transform.localScale = Vector3.one;
                    obj_parentLock.transform.localPosition = Vector3.zero;

                    UI_ParentalLock parent_lock = obj_parentLock.GetComponent<UI_ParentalLock>();
                    // Unregister mode; on success the flag is cleared and the cursor moves to OFF.
                    parent_lock.Open(UI_ParentalLock.Type.Unregister);
                    parent_lock.m_OnClose = (bool success, string password) =>
                    {
                        if(success)
                        {
                            GlobalDataManager.I.m_Player.info.IsParentPassSet = false;
                            SwitchButton(GlobalDataManager.I.m_Player.info.IsParentPassSet, m_SpriteParentON, m_SpriteParentOFF, m_SpriteParentCursor);	
                        }
                    };
                }
                break;

            case "Button Account":
                GameObject accountRegost = Instantiate(Resources.Load ("UI/Prefabs/UI_AccountRegister")) as GameObject;
                accountRegost.transform.parent = transform;
                accountRegost.transform.localScale = Vector3.one;
                // The account registration prefab is parented to this options object, but it is
                // placed by world position rather than local position.
                accountRegost.transform.position = Vector3.zero;
                break;

            case "Button Cache":
                ClearCache();   // キャッシュ全削除
                break;
        }
    }

    public void OnButtonRelease(GameObject buttonObj)
    {
        // Release handler; only the voice slider thumb has an effect.
        switch (buttonObj.name)
        {
            case "Slider Voice Thumb":
                // Plays the current check voice, then advances the index; with 3 clips it runs 0,
                // 1, 2, 0. An empty list throws on the index.
                Singleton<SoundManager>.I.PlayVoice(m_VolumeCheckVoices[m_VolumeCheckVoiceIndex]);
                m_VolumeCheckVoiceIndex = (m_VolumeCheckVoiceIndex + 1) % m_VolumeCheckVoices.Count;
                break;
        }
    }

    public void OnChangeSliderBGM()
    {
        // The volume sliders only forward their value to SoundManager; nothing in this class
        // writes them to m_Config.
        Singleton<SoundManager>.I.ChangeBGMVolume(m_SliderBGM.value);
    }

    public void OnChangeSliderSE()
    {
        Singleton<SoundManager>.I.ChangeSEVolume(m_SliderSE.value);
    }

    public void OnChangeSliderVoice()
    {
        Singleton<SoundManager>.I.ChangeVoiceVolume(m_SliderVoice.value);
    }

    public void OnChangeSliderCameraRotate()
    {
        // The camera sliders store the raw slider value directly in the config.
        GlobalDataManager.I.m_Config.cameraRotate = m_SliderCameraRotate.value;
    }

    public void OnChangeSliderCameraShake()
    {
        // Writes cameraSlide from the slide slider.
        GlobalDataManager.I.m_Config.cameraSlide = m_SliderCameraSlide.value;
    }

    public void OnChangeSliderQualityFPS()
    {
        GlobalDataManager.I.m_Config.qualityFPS = m_SliderQualityFPS.value;
        // The frame rate is applied at once from the config's derived value, so the change takes
        // effect without reopening the screen.
        Application.targetFrameRate = GlobalDataManager.I.m_Config.GetTargetFrameRate();
    }
}
