/*
 * Shows the results of a character draw and then runs its follow-up steps. Open starts a coroutine
 * that stores the draw result and callback, rebuilds the saved resource lists, and swaps in the
 * localized texture and string table. It then builds a 3D Player for each unit under camera3D and
 * collects the units without a Player as rotating item models. Next it fetches card details and
 * chains the dialogs that end in the tutorial hint. Update spins the item models, OnDestroy
 * removes the models, the talk window and the finger, and the two buttons report back through
 * completeCallback.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class UI_GachaCharaResult : MonoBehaviour
{
    public UI_Gacha Owner { get; set; }

    [SerializeField]
    public UIButton m_ButtonBack;   // もどる
    [SerializeField]
    public UIButton m_ButtonOnceMore;   // もう一度

    /// <summary>
    /// Slot roots and count labels used only when exactly two or three items are shown; they are
    /// indexed by item position, so each array needs at least that many entries.
    /// </summary>
    [SerializeField]
    GameObject[] item2Roots = new GameObject[2];
    [SerializeField]
    UILabel[] item2Labels = new UILabel[2];
    [SerializeField]
    GameObject[] item3Roots = new GameObject[3];
    [SerializeField]
    UILabel[] item3Labels = new UILabel[3];

    [SerializeField]
    UIPanel characterPanel;

    /// <summary>
    /// Widget references for one character panel; Open only uses obj, to hide every panel when the
    /// saved character lists are rebuilt.
    /// </summary>
    [Serializable]
    public class CharaInfo
    {
        public GameObject obj;
        public List<UISprite> rarity;
        public UISprite weaponSprite;
        public UILabel nickName;
        public UILabel name;
        public UILabel hp;
        public UILabel sp;
        public UILabel hit;
        public UILabel atk;
        public UILabel def;
        public UILabel agi;
        public UILabel leaderSkill;
        public UILabel attackSkill;
    }
    [SerializeField]
    List<CharaInfo> charaPanelList;

    [SerializeField]
    GameObject itemRoot;
    [SerializeField]
    GameObject item1Root;
    [SerializeField]
    UILabel item1Label;
    [SerializeField]
    GameObject item2Root;
    [SerializeField]
    GameObject item3Root;
    [SerializeField]
    UILabel itemDescLabel;

    [SerializeField]
    UILabel m_LabelCrystalNum;      // 所持人望数

    [SerializeField]
    Camera camera3D;
    
    /// <summary>
    /// One Player per unit param, each parented under camera3D; the item list skips any unit whose
    /// id matches a charaId in this list.
    /// </summary>
    List<Player> charaList = new List<Player>();

    /// <summary>
    /// One non-character reward: resource path, count, the instantiated model (null until its asset
    /// is cached) and the Y angle that Update accumulates.
    /// </summary>
    class GetItem
    {
        public int id;
        public string path;
        public int num;
        public GameObject obj;
        public float rotY;
    }
    List<GetItem> items = new List<GetItem>();

    GachaExeModel.Param gachaResult;
    Action<bool> completeCallback;

    /// <summary>
    /// Both rainbow-rune branches require this flag and the saved hasFirstRainbow flag to be true
    /// at the same time.
    /// </summary>
    bool popRainbowRune = false;


    /// <summary>
    /// 破棄
    /// </summary>
    void OnDestroy()
    {
        // Each cleanup helper skips what was never created, so destroying before Open has finished
        // still works.
        DestroyItems();
        DestroySimpleTalk();
        DestroyFinger();
    }

    /// <summary>
    /// Returns at once; the caller hears back only through onComplete, with false from the back
    /// button and true from the once-more button.
    /// </summary>
    public void Open(GachaExeModel.Param param, Action<bool> onComplete)
    {
        StartCoroutine(OpenImp(param, onComplete));
    }

    IEnumerator OpenImp(GachaExeModel.Param param, Action<bool> onComplete)
    {
        gachaResult = param;    // ガチャ結果
        completeCallback = onComplete;

        // 予めダウンロードしたキャラがいなかったら
        if (gachaResult.isGachaCharaDownloaded || !gachaResult.units.Exists(unit => unit.Card.cId == gachaResult.order[0].cId))
        {
            // Reached when the characters were downloaded beforehand, or when no unit's card is
            // the first order's card (order must hold at least one entry). All character
            // panels are then hidden and the saved skill lists are rebuilt.
            foreach (var l in charaPanelList)
            {
                l.obj.SetActive(false);
            }

            // キャラ(skillGet)更新
            ResourceSaveData res = Singleton<GlobalDataManager>.I.m_CommonSaveData.res;
            // Cleaning up first leaves skillGet holding only this draw's units; skillText is
            // emptied and saved with nothing added.
            res.skillGet.CleanUp();

            foreach (var unit in gachaResult.units)
            {
                res.skillGet.Add(unit.Card.cId);
            }

            res.skillGet.Save();

            // キャラ(テキスト)更新
            res.skillText.CleanUp();
            res.skillText.Save();
        }

        // キャラ(Resources)更新
        ResourceSaveData resources = Singleton<GlobalDataManager>.I.m_CommonSaveData.res;
        foreach (var unit in gachaResult.units)
        {
            // #17253
            if (resources.Resources.GetData(unit.Card.cId) == null)
            { 
                // Each unit that is missing from Resources has its ResourcesTemp entry added to
                // Resources and removed from the temp list when it exists, and both lists are
                // saved per unit.
                ResourceSaveData.ResourceData item = resources.ResourcesTemp.GetData(unit.Card.cId);

                if (item != null) resources.Resources.m_Remarked.Add(item);
                if (item != null) resources.ResourcesTemp.m_Remarked.Remove(item);

                resources.Resources.Save();
                resources.ResourcesTemp.Save();
            }
        }

        // GUIカメラに移動
        camera3D.transform.parent = Singleton<CommonRoot>.I.transform;

        // テキスト、画像差し替え
        string path = GachaExeModel.gachaCharaResultPictPath.Replace("__VALUE1__", gachaResult.gd.wave.ToString()).Replace("__VALUE2__", Singleton<GlobalDataManager>.I.m_Player.info.localCode);
        // The picture path fills __VALUE1__ with the wave and __VALUE2__ with the user's local
        // code. For wave 2 both markers are replaced in the template, and the coroutine polls
        // isDone once per frame until the load finishes.
        AssetModel textureAsset = Singleton<ResourceManager>.I.LoadAsyncRequest_Immediate(path, this, false, false);
        while (textureAsset.isDone == false)
        {
            yield return null;
        }
        Util.ChangeResourcesAllChildren(gameObject, typeof(Texture), textureAsset.asset);

        // The text table path depends only on the wave, not on the local code.
        path = GachaExeModel.gachaCharaResultTextPath.Replace("__VALUE1__", gachaResult.gd.wave.ToString());
        AssetModel textAsset = Singleton<ResourceManager>.I.LoadAsyncRequest_Immediate(path, this, false, false);
        while (textAsset.isDone == false)
        {
            yield return null;
        }
        Util.ChangeTextAllChildren(gameObject, textAsset.asset as string_table.StringTable);

        // テキストノーマルページは空白を潰す
        if (gachaResult.gd.wave < 1)
        {
            // Normal pages (wave below 1) have half-width and full-width spaces and line breaks
            // stripped, so "A B\nC" becomes "ABC".
            itemDescLabel.text = itemDescLabel.text.Replace(" ", "");
            itemDescLabel.text = itemDescLabel.text.Replace("　", "");
            itemDescLabel.text = itemDescLabel.text.Replace("\r\b", "");
            itemDescLabel.text = itemDescLabel.text.Replace("\n", "");
            itemDescLabel.text = itemDescLabel.text.Replace("\r", "");
        }

        // キャラはギャラリーから取得する
        foreach (var unit in gachaResult.units)
        {
            // The coroutine waits for each Player's setup before starting its idle motion, and
            // only then places it at a fixed offset in front of camera3D.
            yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnit(unit));
            Player charaObj = Singleton<CharacterManager>.I.PopOutGameCharacter(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("WCAT_UI (3D)"));
            charaObj.StateContext.SetState(null, true);
            charaObj.PlayMotionIdle();// #151733 所持数0の時にAddFrameEvent を呼ぶとNewMotionClip内でNullReferenceException
            charaObj.transform.parent = camera3D.transform;
            charaObj.transform.localPosition = new Vector3(0.33f, -0.9f, -2.1f);

            // 視線時にパースがかかるのを補正
            Quaternion rot = camera3D.transform.parent.transform.localRotation;
            camera3D.transform.parent.transform.localRotation = Quaternion.identity;
            charaObj.transform.localRotation = Quaternion.Euler(0.0f, Util.ToUnityRotation(90.0f), 0.0f);
            camera3D.transform.parent.transform.localRotation = rot;

            charaList.Add(charaObj);
        }

        // キャラ、アイテムリスト作成
        foreach (var unit in gachaResult.units)
        {
            UnitModel.Param target = unit;
            // Units that already have a Player are skipped; every other unit becomes an item whose
            // path fills __ID__ with the unit's card id; a unit counts one.
            if (charaList.Exists(o => o.unit.Card.cId == target.Card.cId))
            {
                continue;
            }
            items.Add(new GetItem()
            {
                id = unit.Card.cId,
                path = UI_Resources.ResourcesPath.Replace("__ID__", target.Card.cId.ToString()),
                num = 1,
                obj = null
            });
        }

        // キャラ、アイテムリストを照らして、貰ったキャラがいるか見る
        System.Collections.Generic.List<mh<UnitModel.Param, int>> i_list = new List<mh<UnitModel.Param, int>>();
        // getCharaList keeps the unit params whose unit id equals the iId of some present item.
        System.Linq.Enumerable.Range(0, gachaResult.units.Count).Each((int i) => i_list.Add(new mh<UnitModel.Param, int>(gachaResult.units[i], i)));
        List<UnitModel.Param> getCharaList = i_list.FindAll(i => gachaResult.presentItems.Find(item => item.iId == i.v.Card.cId) != null).Map(l => l.v);
        foreach (var unit in getCharaList)
        {
            // Card details are fetched one unit at a time, and only for received units that also
            // appear in order.
            if (gachaResult.order.Find(o => o.cId == unit.Card.cId) != null)
            {
                yield return StartCoroutine(RequestDeckCardDetailCoroutine(unit));
            }
        }

        // ダイアログ表示
        Action<Dialog.Result> func = (Dialog.Result s) =>
        {
            // Last step of the chain: it releases the front collider, then runs the rainbow
            // explanation, which always continues into the tutorial hint.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            OpenDialogDescriptRaibowRune(() =>
            {
                TutorialGachaCharaResult();
            });
        };


        // レアリティ違う
        if (getCharaList.Find(o => o.Card.rarity != gachaResult.order[0].stars) != null)
        {
            // When any received character's rarity differs from the first order's stars, a
            // rarity-change OK dialog is placed in front of the chain.
            Action<Dialog.Result> tmpcall = func;
            func = (Dialog.Result s) =>
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_CHARA_CHANGE_RARITY), tmpcall);
                };
        }

        // ウェポン以外のアイテム
        if (popRainbowRune && Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow)
        {
            // Each wrap runs before the earlier ones. With both wraps present, the items dialog
            // comes first, then the rarity dialog, then the last step.
            Action<Dialog.Result> tmpcall = func;
            func = (Dialog.Result s) =>
                {
                    OpenDialogItems(tmpcall);
                };
        }

        // アイテムモデル読み込み
        List<string> filter = new List<string>();
        foreach (var item in items)
        {
            // The path is rewritten before it goes into the filter, so the cache key and item.path
            // stay equal for the later lookups.
            item.path = item.path.Replace("CharacterView", "Gacha");        // #151618
            filter.Add(item.path);
        }

        // 下記Emitはファイル入れてからでないとダメ #148607
        AssetCache ac = (AssetCache)Resources.Load("AssetCache");
        // The paths are registered before Emit, and a fixed two-second wait follows before polling
        // starts.
        AssetCache.Data entry = ac.Add(this, filter);
        ac.Emit(this);
        yield return new WaitForSeconds(2.0f);      // アセットが溜まるのを少しまつ
        // While loading, the resource manager is pumped each frame, and each cached item is
        // instantiated only once (a non-null obj is skipped) and moved to the 3D UI layer; one
        // more pass follows the end of loading, so items that came in meanwhile are made too.
        bool loading = true;
        while (loading)
        {
            loading = ac.IsLoading(this);
            Singleton<ResourceManager>.I.LoadAsyncRequestUpdate();
            AssetsModel assets = ac.GetAssets(this);
            foreach (var item in items)
            {
                if (assets == null || item.obj != null || entry.assetsLoader.IsCached(item.path) == false)
                {
                    continue;
                }
                item.obj = Instantiate(assets.results[item.path].asset) as GameObject;
                Util.SetLayerInChildren(item.obj.transform, "WCAT_UI (3D)");
            }
            yield return null;
        }

        // The layout depends on how many items there are. One item goes centered with its label
        // only when num is above 1, while two or three are spread over their slots with labels
        // always set. Any other count places nothing.
        int count = 0;
        switch (items.Count)
        {
            case 0:
                break;
            case 1:
                item1Root.SetActive(true);
                item2Root.SetActive(false);
                item3Root.SetActive(false);
                items[0].obj.transform.parent = item1Root.transform;
                items[0].obj.transform.localPosition = Vector3.zero;
                items[0].obj.transform.localRotation = Quaternion.identity;
                items[0].obj.transform.localScale = Vector3.one * 500;
                if (items[0].num > 1)
                {
                    item1Label.gameObject.SetActive(true);
                    item1Label.text = "x" + items[0].num;
                }
                else
                {
                    item1Label.gameObject.SetActive(false);
                }
                break;
            case 2:
                item1Root.SetActive(false);
                item2Root.SetActive(true);
                item3Root.SetActive(false);
                // count is the slot index; each model is reset to the slot origin and scaled by
                // 500.
                foreach (var item in items)
                {
                    item.obj.transform.parent = item2Roots[count].transform;
                    item.obj.transform.localPosition = Vector3.zero;
                    item.obj.transform.localRotation = Quaternion.identity;
                    item.obj.transform.localScale = Vector3.one * 500;
                    item2Labels[count].text = "x" + item.num;
                    count++;
                }
                break;
            case 3:
                item1Root.SetActive(false);
                item2Root.SetActive(false);
                item3Root.SetActive(true);
                foreach (var item in items)
                {
                    item.obj.transform.parent = item3Roots[count].transform;
                    item.obj.transform.localPosition = Vector3.zero;
                    item.obj.transform.localRotation = Quaternion.identity;
                    item.obj.transform.localScale = Vector3.one * 500;
                    item3Labels[count].text = "x" + item.num;
                    count++;
                }
                break;
            default:
                break;
        }

        yield return new WaitForEndOfFrame();

        // ガチャ側で暗転しているので明ける
        Singleton<TransitionManager>.I.FadeIn(0.0f, 0.3f);

        // 臨時施策対応 #5726
        {
            // With these constants, popOtherItems needs GET_ITEM_ETC_POP and 103 < ggId < 105, so
            // only ggId 104 passes.
            const int fixedFirstField = 100;

            // ホールディングしない５～８はあり得ない
            // それとMinを４にしていたが、ホンチャンが３～５だった為
            const int fixedMin = 3;
            const int fixedMax = 5;

            var popOtherItems = 
                GachaExeModel.GET_ITEM_ETC_POP &&
                gachaResult.gd.ggId < fixedFirstField + fixedMax &&    // ホールディングしない可能性のある範囲を除外
                gachaResult.gd.ggId > fixedFirstField + fixedMin;


            // Without the extra item notice the chain starts at once. Otherwise the chain becomes
            // the callback of a second dialog that is opened after the notice is confirmed.
            if (popOtherItems == false)
            {
                func(Dialog.Result.None);
            }
            else
            {
                Action<Dialog.Result> callback = func;

                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_GET_ITEM_ETC),
                    (Dialog.Result r) => {
                        // The count comes from the first present item whose name contains the
                        // fixed marker; its text is used when it parses as an int, otherwise tt.
                        var getItems = gachaResult.presentItems.Find(o => o.name.Contains("ティアーズ"));

                        var r2 = 0;
                        var num = System.Int32.TryParse(getItems.text, out r2) ? r2 : getItems.tt;

                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                        // N0 adds group separators, so 12000 shows as "12,000" in cultures that
                        // use commas.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.OK, 
                            string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_GET_ITEM_ETC_1), num.ToString("N0")), 
                            callback);
                    });
            }
        }
    }

    /// <summary>
    /// The angle advances 45 degrees per unit of 3D delta time even before the model exists, so a
    /// model that loads late starts at the angle already reached.
    /// </summary>
    void Update()
    {
        foreach (var item in items)
        {
            item.rotY += 45 * Singleton<TimeManager>.I.DeltaTime3D;
            if (item.obj == null)
            {
                continue;
            }
            item.obj.transform.localRotation = Quaternion.Euler(0.0f, item.rotY, 0.0f);
        }
    }

    void OpenDialogItems(Action<Dialog.Result> onComplete)
    {

        // Hides the character panel when the draw has no units and shows the item area.
        if(gachaResult.units.Count <= 0)
            characterPanel.gameObject.SetActive(false);

        itemRoot.SetActive(true);

        // With no items or more than three items the chain goes on at once with None; otherwise
        // one message line per order entry is built from its present item's name and text, and the
        // dialog's OK continues the chain.
        if (items.Count == 0 || items.Count > 3)
        {
            if (onComplete != null)
            {
                onComplete(Dialog.Result.None);
            }
        }
        else
        {
            string msg = String.Empty;
            foreach (var i in gachaResult.order)
            {
                var order = i;
                GachaExeModel.PresentItem preItem = gachaResult.presentItems.Find(o => o.iId == order.iId);
                msg += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_GET_ITEM), preItem.name, preItem.text);
            }
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, onComplete);
        }
    }

    /// <summary>
    /// Turns the callback request into a coroutine by polling a flag at each end of frame. The flag
    /// clears only on success, so the wait lasts through retries.
    /// </summary>
    IEnumerator RequestDeckCardDetailCoroutine(UnitModel.Param unit)
    {
        bool isRequest = true;

        RequestDeckCardDetail(unit, () => { isRequest = false; });

        while (isRequest)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// On a network error a Yes/No dialog appears: Yes resends the same request with the same
    /// callback, and No switches to the Fatal scene. On success the card detail is merged into
    /// unit.Card before onComplete runs.
    /// </summary>
    void RequestDeckCardDetail(UnitModel.Param unit, Action onComplete)
    {
        DeckUserCardDetailSendParam sendparam = new DeckUserCardDetailSendParam();
        sendparam.ucId = unit.Card.ucId;
        Singleton<NetworkManager>.I.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel>(DeckUserCardDetailModel.URL, sendparam,
            (DeckUserCardDetailModel ret) =>
            {
                App.Network.Error err = ret.Error;
                if (err != App.Network.Error.NONE)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        (Dialog.Result sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                RequestDeckCardDetail(unit, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        }
                    );
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    unit.Card = unit.Card + ret.result.cardDetail;

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
            }, string.Empty
        );
    }

    /// <summary>
    /// Formats the player's current crystal count into the hold message; Open does not call this.
    /// </summary>
    public void RefreshCrystalNum()
    {
        m_LabelCrystalNum.text =
            string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL),
                Singleton<GlobalDataManager>.I.m_Player.status.crystal);
    }

    UI_SimpleTalk m_SimpleTalk;
    /// <summary>
    /// The previous talk window is destroyed first, so at most one exists, and m_SimpleTalk keeps
    /// it for DestroySimpleTalk.
    /// </summary>
    UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        DestroySimpleTalk();

        GameObject tmp = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        tmp.transform.parent = parent.transform;
        tmp.transform.localScale = Vector3.one;

        m_SimpleTalk = tmp.GetComponent<UI_SimpleTalk>();
        return m_SimpleTalk;
    }

    void DestroyItems()
    {
        foreach (var item in items)
        {
            if (item.obj == null)
            {
                continue;
            }
            Destroy(item.obj);
            item.obj = null;
        }
        items.Clear();
    }

    void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    GameObject m_Finger;    // 指チュートリアル
    /// <summary>
    /// Same single-instance rule as the talk window; the finger is placed at the parent's origin at
    /// unit scale.
    /// </summary>
    GameObject CreateFinger(GameObject parent)
    {
        DestroyFinger();

        m_Finger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        m_Finger.transform.parent = parent.transform;
        m_Finger.transform.localScale = Vector3.one;
        m_Finger.transform.localPosition = Vector3.zero;

        return m_Finger;
    }
    void DestroyFinger()
    {
        if (m_Finger != null)
        {
            Destroy(m_Finger);
            m_Finger = null;
        }
    }

    /// <summary>
    /// チュートリアルでキャラリザルトが来たときの処理
    /// </summary>
    public void TutorialGachaCharaResult()
    {
        // Only during the deck-edit tutorial: the finger points at the back button every time.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial() == true)
        {
            CreateFinger(m_ButtonBack.gameObject);     // 戻るボタンを指示

            // The talk window appears until it has been closed once; closing it saves the
            // "gacha_chara_result" mark and destroys the window.
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_chara_result") == false)
            {
                UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

                UI_SimpleTalk.OpenInfo talkOpenInfo = new UI_SimpleTalk.OpenInfo();
                {
                    UI_SimpleTalk.PageInfo onePage = new UI_SimpleTalk.PageInfo();
                    onePage.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_GOTO_DECK_0);
                    onePage.SetCharacter(10400010);
                    talkOpenInfo.m_PageInfos.Add(onePage);
                }
                simpleTalk.Open(talkOpenInfo, () =>
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_chara_result");
                    DestroySimpleTalk();
                });
            }
        }
    }

    /// <summary>
    /// 初回レインボーのみ、ウェポン武器種説明
    /// </summary>
    public void OpenDialogDescriptRaibowRune(Action onComplete)
    {
        // The first qualifying view clears hasFirstRainbow so it is not shown again, and both
        // branches call onComplete, so the chain always continues.
        if (popRainbowRune && Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow)
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow = false;

            onComplete();
        }
        else
        {
            onComplete();
        }
    }

    /// <summary>
    /// Reports false through the completion callback; nothing happens if Open was never called.
    /// </summary>
    void OnButtonBack()
    {
        if (completeCallback != null)
        {
            completeCallback(false);
        }
    }

    /// <summary>
    /// Reports true, the once-more request, through the completion callback.
    /// </summary>
    void OnButtonGacha()
    {
        if (completeCallback != null)
        {
            completeCallback(true);      // もう一度を表示する
        }
    }
}
