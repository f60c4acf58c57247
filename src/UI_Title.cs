/*
 * Runs the title screen. On open it hides the controls, closes the top and bottom menus, tries a
 * Game Center sign-in and asks the server whether this device is registered, retrying or showing a
 * dialog for each error code. That answer and the tutorial state decide m_IsAlreadyRegister.
 * OpenProc stores that value, spawns the title backdrop and waits for its animation to end before
 * it shows the buttons. The start button then either goes straight to the startup download scene
 * or, for registered players, runs the daily bonus flow, fetches default weapons and shows the
 * news before changing scene.
 */
using UnityEngine;
using System;
using System.Collections;
using App;
using App.Network;
using Message;

public class UI_Title : UIController {
    private const string pathTitleBack = "OutGame/Titleback/Titleback";
    [SerializeField]
    private UISprite m_SpriteButtonStart;
    [SerializeField]
    private UIButton m_ButtonAdvanced;
    [SerializeField]
    private UIButton m_ButtonCacheClear;
    [SerializeField]
    private UILabel m_LabelVersion;
    /// <summary>
    /// True only when the server reports the device as registered and the first quest is cleared,
    /// or after a successful advanced login. OnClick uses it to choose the start button's path.
    /// </summary>
    private bool m_IsAlreadyRegister;
    private UI_TitleBack m_TitleBack;
    private UI_DailyBonus m_DailyBonus;
    private UI_BAN m_BAN;
    /// <summary>
    /// Fade-in time for the start button sprite, then the length of each ping-pong leg and the
    /// lowest alpha the pulse reaches; only OpenProc reads these.
    /// </summary>
    public float m_TestButtonInTime = 1f;
    public float m_TestButtonPingPongTime = 0.5f;
    public float m_TestButtonPingPongAlpha = 0.5f;

    /// <summary>
    /// The backdrop, daily bonus and ban objects are instantiated outside this object's hierarchy
    /// (with no parent, or under a CommonUI layer), so they are destroyed here explicitly or they
    /// would outlive the title screen.
    /// </summary>
    void OnDestroy() {
        if(m_TitleBack != null) {
            Destroy(m_TitleBack.gameObject);
            m_TitleBack = null;
        }
        if(null != m_DailyBonus) {
            Destroy(m_DailyBonus.gameObject);
            m_DailyBonus = null;
        }
        if(m_BAN != null) {
            Destroy(m_BAN.gameObject);
            m_BAN = null;
        }
    }

    /// <summary>
    /// onComplete is handed to OpenProc, which reports true once the backdrop is spawned. It is
    /// called only when the register check succeeds or resolves to unregistered; other error paths
    /// retry, leave the scene or show the ban screen.
    /// </summary>
    public override void Open(Action<bool> onComplete) {
        // The controls stay hidden until the backdrop animation ends in OpenProc.
        m_SpriteButtonStart.gameObject.SetActive(false);
        m_ButtonCacheClear.gameObject.SetActive(false);
        m_ButtonAdvanced.gameObject.SetActive(false);
        m_LabelVersion.gameObject.SetActive(false);

        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        SigninToGameCenterIfNeeded();

        // A registered player who has not cleared the first quest is treated like an unregistered
        // one, so the start button sends both to the startup download scene instead of the daily
        // bonus.
        RequestCheckRegister((bool isAlreadyRegisterd) => {
            if(isAlreadyRegisterd) {
                if(!Singleton<GlobalDataManager>.I.m_Tutorial.IsQuest1stCleared()) {
                    OpenProc(false, onComplete);
                }
                else {
                    OpenProc(true, onComplete);
                }
            }
            else {
                OpenProc(false, onComplete);
            }
        });
    }

    /// <summary>
    /// Calls onComplete(true) for a known user and onComplete(false) for an auth failure with no
    /// stored token. Other errors either re-issue this same request after a dialog, with no retry
    /// limit, switch to the fatal scene, or show the ban screen without calling onComplete.
    /// </summary>
    private void RequestCheckRegister(Action<bool> onComplete) {
        Singleton<NetworkManager>.I.Request(CheckRegisterModel.URL, (CheckRegisterModel ret) => {
            switch(ret.Error) {
                case Error.None:
			        // Copies the user's info, status, parameters, owned cards, weapons, items and
			        // decks into the shared player data for later screens.
			        Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
			        Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
                    Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
			        Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                    Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                    Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                    
                    // The update suggestion holds back onComplete until the dialog is answered;
                    // Yes opens the store page and the flow still continues.
                    if (ret.result.recommendUpdate) {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "新しいバージョンが公開されています。\nアプリケーションを更新しますか？", (Dialog.Result sel) => {
                            if (sel == Dialog.Result.Yes) {
								Native.launchMyselfMarket();
                            }
                            onComplete(true);
                        });
                    } else {
                        onComplete(true);
                    }
                    //Achievement リストを解除する
                    NetworkNative.unlockAchievements(ret.result.achievements);
                    break;
                case Error.ERR_AUTH_FAILED:
                    // With no saved token the failure is reported as false (unregistered). With a
                    // token the error dialog is shown and the check is retried.
                    if (String.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token)) {
                        if (ret.result.recommendUpdate) {
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "新しいバージョンが公開されています。\nアプリケーションを更新しますか？", (Dialog.Result sel) => {
                                if (sel == Dialog.Result.Yes) {
									Native.launchMyselfMarket();
                                }
                                onComplete(false);
                            });
                        } else {
                            onComplete(false);
                        }
                    } else {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) => {
                            RequestCheckRegister(onComplete);
                        });                        
                    }
                    break;
                // Maintenance shows the error, then the news page, and checks again once the news
                // is closed.
                case Error.ERR_MAINTENANCE:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) => {
                        Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_News, (string v) => {
                            RequestCheckRegister(onComplete);
                            
                        });
                    });
                    break;
                // A forced update opens the store and retries at once, so the dialog returns each
                // time the server still rejects this version.
                case Error.ERR_UPDATE_FORCE:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) => {
						Native.launchMyselfMarket();
                        RequestCheckRegister(onComplete);
                    });
                    break;
                // Only info and status are stored. Any earlier ban screen is destroyed before a
                // new one is spawned under CommonUI object layer 6 with the user id.
                case Error.ERR_BAN_USER:
			        Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
			        Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

			        if(m_BAN != null) {
                        Destroy(m_BAN.gameObject);
				        m_BAN = null;
			        }

                    UnityEngine.Object baseObj3 = Resources.Load("UI/Prefabs/UI_BAN") as UnityEngine.Object;
			        GameObject obj3 = Instantiate(baseObj3) as GameObject;
                    obj3.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[6].transform;
                    obj3.transform.localScale = Vector3.one;
                    obj3.transform.localPosition = Vector3.zero;
			        m_BAN = obj3.GetComponent<UI_BAN>();
			        m_BAN.m_UserId = ret.result.userId;
			        break;
                // Shows the error and retries the check once it is acknowledged.
                case Error.ERR_RESIGNED_USER:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) => {
                        RequestCheckRegister(onComplete);
                    });
                    break;
				default:
                    // Yes retries the check; No leaves for the fatal scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
                        if (sel == Dialog.Result.Yes) {
                            RequestCheckRegister(onComplete);
                        } else {
                            // 強制終了
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
					break;
            }
        });
    }

    /// <summary>
    /// Stores the default weapon list, refreshes the player's decks, then calls onComplete. Errors
    /// offer the same retry-or-fatal choice as the register check.
    /// </summary>
    private void RequestDefaultWeapon(Action onComplete) {
        Singleton<NetworkManager>.I.Request(DefaultWeaponModel.URL, (DefaultWeaponModel ret) => {
            switch (ret.Error) {
                case Error.None:
                    Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                    onComplete();
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
                        if (sel == Dialog.Result.Yes) {
                            RequestDefaultWeapon(onComplete);
                        } else {
                            // 強制終了
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// Reports completion right after spawning the backdrop. The buttons appear later, when
    /// UI_TitleBack finds its animations stopped and fires m_OnAnimationEnd.
    /// </summary>
    private void OpenProc(bool isAlreadyRegister, Action<bool> onComplete) {
       
        m_IsAlreadyRegister = isAlreadyRegister;
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Title);

        // Fades the start sprite from 0 to 1 over m_TestButtonInTime, then pulses it between 1 and
        // m_TestButtonPingPongAlpha without end. With the defaults it fades in over 1 s, then
        // swings from 1 to 0.5 and back, 0.5 s per leg.
        Action EndButtonAlphaAnimation = () =>
        {
            Action<float> onupdate = (float v) =>
            {
                m_SpriteButtonStart.alpha = v;
            };
            Action restartAnimation = () =>
            {
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from",
                    1,
                    "to",
                    m_TestButtonPingPongAlpha,
                    "time",
                    m_TestButtonPingPongTime,
                    "looptype",
                    iTween.LoopType.pingPong,
                    "onupdate",
                    onupdate
                ));
            };
            iTween.ValueTo(gameObject, iTween.Hash(
                "from",
                0,
                "to",
                1,
                "time",
                m_TestButtonInTime,
                "onupdate",
                onupdate,
                "oncomplete",
                restartAnimation
            ));
            // Sets alpha to 0 at once so the sprite does not show at full alpha before the tween's
            // first update.
            onupdate(0);
        };

        Action ObjEnable = () =>
        {
            m_SpriteButtonStart.gameObject.SetActive(true);
            m_ButtonCacheClear.gameObject.SetActive(true);
            // The advanced login button is offered only to players not yet counted as registered.
            m_ButtonAdvanced.gameObject.SetActive(!isAlreadyRegister);
            m_LabelVersion.text = String.Format("Version {0}", NetworkNative.getNativeVersionName());
            m_LabelVersion.gameObject.SetActive(true);
        };

        UnityEngine.Object backBase = Resources.Load(pathTitleBack) as UnityEngine.Object;
        GameObject obj = Instantiate(backBase) as GameObject;
        m_TitleBack = obj.GetComponent<UI_TitleBack>();
        // Clears the frontal collider flag, shows the controls with the native version string,
        // then starts the button pulse.
        m_TitleBack.m_OnAnimationEnd = () => {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            ObjEnable();
            EndButtonAlphaAnimation();
        };

        if (onComplete != null)
        {
            onComplete(true);
        }
    }

    private void GotoNext() {
        ShowDailyBonus();
    }

    private void ShowDailyBonus() {
        StartCoroutine(ProcessDailyBonus());
    }

    /// <summary>
    /// Runs after the start button is pressed. It fetches the daily bonus, may show the advanced
    /// recommendation, plays the bonus prefab and then calls GotoArea. The controls and logo are
    /// hidden first so they cannot be tapped during the flow.
    /// </summary>
    private IEnumerator ProcessDailyBonus() {
        m_SpriteButtonStart.gameObject.SetActive(false);
        m_ButtonCacheClear.gameObject.SetActive(false);
        m_ButtonAdvanced.gameObject.SetActive(false);
        m_LabelVersion.gameObject.SetActive(false);
        m_TitleBack.LogoObject.SetActive(false);

        DailyBonusModel ret = null;
        // Yields until the request coroutine finishes; ret is filled by its callback.
        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine(DailyBonusModel.URL, (DailyBonusModel r) => { 
            ret = r;
        }));

        switch (ret.Error) {
            case Error.None:
                break;
            default:
                // Yes starts a fresh coroutine through ShowDailyBonus; this coroutine ends here.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
                    if (sel == Dialog.Result.Yes) {
                        ShowDailyBonus();
                    } else {
                        // 強制終了
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                yield break;
        }

        // With no login bonus, the recommendation and bonus screens are skipped.
        if (ret.result.loginBonus == null) {
            GotoArea(false);
            yield break;
        }

        // Recommends the advanced account only outside the tutorial, and only to players who are
        // not already advanced and have a birthday set.
        if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() 
            && !Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced
            && !String.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Player.info.birthday)) {
            UnityEngine.Object baseObj2 = Resources.Load("UI/Prefabs/UI_AdvancedRecommend") as UnityEngine.Object;
            GameObject adcanceObject = Instantiate(baseObj2) as GameObject;
            adcanceObject.transform.parent = transform;
            adcanceObject.transform.localScale = Vector3.one;
            adcanceObject.transform.position = Vector3.zero;
            UI_AdvancedRecommend uiAdvanced = adcanceObject.GetComponent<UI_AdvancedRecommend>();

            bool isOpen = true;
            uiAdvanced.Open(() => {
                Destroy(adcanceObject);
                isOpen = false;
            });
            // Polls at each end of frame until the recommendation screen's close callback destroys
            // it and clears isOpen.
            while (isOpen) {
                yield return new WaitForEndOfFrame();
            }
        }

        AssetModel asset = null;
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("OutGame/DailyBonus/DailyBonus.prefab", this, (AssetModel a) => {
            asset = a;
        }));

        // The bonus prefab is spawned without a parent, which is why OnDestroy also cleans it up.
        GameObject dailyBonusObj = Instantiate(asset.asset) as GameObject;
        m_DailyBonus = dailyBonusObj.GetComponent<UI_DailyBonus>();

        var isActing = true;        
        m_DailyBonus.Open(ret.result.loginBonus, () => {
            isActing = false;
        });
        // Waits for the bonus screen's close callback before destroying it and moving on.
        while(isActing) {
            yield return new WaitForEndOfFrame();
        }

        if(null != m_DailyBonus) {
            Destroy(m_DailyBonus.gameObject);
            m_DailyBonus = null;
        } 		

		GotoArea(false);
    }

    /// <summary>
    /// Go to Area
    /// </summary>
    private void GotoArea(bool isSkipUpdate = false) {
        // Sets the CommonUI frontal collider flag while the weapon request runs and clears it
        // before opening the news page. The scene changes to StartupDownload only after the news
        // is closed.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Action onComplete = () => {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;            
            Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_News, (string msg) => {
                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.StartupDownload);
            });
        };

        Action requestDefaultWeapon = () => {
            RequestDefaultWeapon(onComplete);
        };

        requestDefaultWeapon();
    }

    /// <summary>
    /// Dispatches on the clicked object's name, so these strings must match the button objects in
    /// the scene; any other name falls through to the start behaviour.
    /// </summary>
    public void OnClick(GameObject buttonObj) {
        switch(buttonObj.name){
            case "Button (btn_advanced)":
                // Spawns the account login screen under this object. On success the device is
                // registered, the advanced button is hidden, and the flow jumps to GotoArea,
                // skipping the daily bonus.
                UnityEngine.Object baseObj = Resources.Load("UI/Prefabs/UI_AccountLogin") as UnityEngine.Object;
                GameObject obj2 = Instantiate(baseObj) as GameObject;
                obj2.transform.parent = transform;
                obj2.transform.localScale = Vector3.one;
                obj2.transform.position = Vector3.zero;
                UI_AccountLogin advancedLogin = obj2.GetComponent<UI_AccountLogin>();
                advancedLogin.Open((bool isSuccess) => {
                    if (isSuccess) {
                        // 端末IDの紐づけに成功したら
                        NetworkNative.createRegistrationId();
                        m_IsAlreadyRegister = true;
                        m_ButtonAdvanced.gameObject.SetActive(false);

                        GotoArea(true);
                    }
                });
                break;
            case "Button Cache Clear":
                // The cache is cleared only when Yes is chosen.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "キャッシュを削除しますか？", (Dialog.Result sel) => {
                    if(sel != Dialog.Result.Yes) { return; }

                    Singleton<GlobalDataManager>.I.ClearCache();
                });
                break;
            case "Button (btn_start)":
            default:
                // Registered players get a registration id and the daily bonus flow; others go
                // straight to the startup download scene.
                if (m_IsAlreadyRegister) {
					// 端末IDを作る
					NetworkNative.createRegistrationId();
                    GotoNext();
                } else {
                    Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.StartupDownload);
                }
                break;
        }
    }

    /// <summary>
    /// GameCenter IDが有効の場合はログインを試みる
    /// </summary>
    private void SigninToGameCenterIfNeeded()
    {
        // Signs in again only if a previous sign-in was saved and the user is not authenticated
        // now; the result is ignored.
        if(Singleton<GlobalDataManager>.I.m_CommonSaveData.isGameCenterSignedin == true && Social.localUser.authenticated == false){
            Social.localUser.Authenticate((bool success) => {});
        }
        // Runs on every open and enables the achievement completion banner whatever the sign-in
        // state.
        UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
    }

    /// <summary>
    /// Quits the application for the back button and ignores any other name.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Back":
                Native.applicationQuit();
                break;
        }
    }
}
