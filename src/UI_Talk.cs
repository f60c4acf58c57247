/*
 * Runs a scripted conversation screen with three portrait slots, L, C and R. Open resets state,
 * then loads, parses and preloads the script before showing the window and calling Next. Next
 * steps through the command list, chaining straight on while Play returns true and closing once
 * the list is used up. The rest of the class serves the commands: it lays out and masks the talk
 * items, applies emotions, shakes, focus dimming and bounces to portraits, forwards events to the
 * owner object and builds the 3D background.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Talk : MonoBehaviour
{
    private const string m_TweenNameMoveDown = "MoveDownTalkItem";

    /// <summary>
    /// Portrait slide settings used by Command_IN and Command_OUT: the x offsets of the on-screen
    /// and off-screen poses, the duration and the two eases.
    /// </summary>
    public float m_TestCharaOutX = 250;
    public float m_TestCharaInX = 200;
    public float m_TestCharaTime = 0.5f;
    public iTween.EaseType m_TestCharaOutEase = iTween.EaseType.easeOutQuart;
    public iTween.EaseType m_TestCharaInEase = iTween.EaseType.easeOutQuart;

    /// <summary>
    /// Default ease and duration for moving talk items to their aligned positions.
    /// </summary>
    [SerializeField]
    public iTween.EaseType EaseTypeTalkDown = iTween.EaseType.easeOutQuad;
    [SerializeField]
    public float EaseTimeTalkDown = 0.3f;

    [SerializeField]
    private string m_EventFileName = "sample";
    [SerializeField]
    private float m_MessageSpeed = 30f;
    [SerializeField] 
    private UITexture m_TextureBG;
    [SerializeField]
    private UITexture m_TextureFadeBG;
    [SerializeField]
    private UITexture m_TextureWall;
    [SerializeField]
    private UITexture m_TextureWallItem;
    [SerializeField]
    private UITexture m_TextureL;
    [SerializeField]
    private UITexture m_TextureC;
    [SerializeField]
    private UITexture m_TextureR;

    [SerializeField]
    private GameObject m_AdjustTextureL;
    [SerializeField]
    private GameObject m_AdjustTextureC;
    [SerializeField]
    private GameObject m_AdjustTextureR;

    [SerializeField]
    private UI_TalkEmoItem m_EmoItemL;
    [SerializeField]
    private UI_TalkEmoItem m_EmoItemC;
    [SerializeField]
    private UI_TalkEmoItem m_EmoItemR;

    [SerializeField]
    private UI_TalkShake m_ShakeCharaL;
    [SerializeField]
    private UI_TalkShake m_ShakeCharaC;
    [SerializeField]
    private UI_TalkShake m_ShakeCharaR;

    [SerializeField]
    private UI_TalkShake m_ShakeBG;

    private UI_TalkListItem m_TalkHead;
    /// <summary>
    /// Talk items in creation order, oldest first; the last entry is the newest line.
    /// </summary>
    private List<UI_TalkListItem> m_TalkListItems;

    [SerializeField]
    private UIPanel m_TalkList;

	private GameObject m_Owner;

    /// <summary>
    /// BGM playing when the talk opened, used by the "Original" BGM argument.
    /// </summary>
    private SoundManager.BGM m_OriginalBGMIndex;

    /// <summary>
    /// Init before the first Open, Exec while a talk runs, Exit after Close; Close acts only in
    /// Exec.
    /// </summary>
    private State m_State;
    /// <summary>
    /// When set, Close also tears the screen down through Destroy.
    /// </summary>
    public bool m_AutoDestroy;

    // Property
	public string BodyLabelMessageSource { get; set; } // 入力用メッセージ

	/// <summary>
	/// 外部に公開しているメッセージ表示速度
	/// </summary>
	public float MessageSpeed
	{
		get
		{
			return m_MessageSpeed;
		}
	}

    public UI_Talk.Target LastTarget
    {
        get
        {
            return lastTarget;
        }
        private set
        {
            lastTarget = value;
        }
    }

    /// <summary>
    /// Speaker of the previous Focus call; a portrait bounces only when the speaker changes.
    /// </summary>
    private Target lastTarget = Target.NONE;
    public System.Action m_OnComplete;
    public Controller m_Controller = new Controller();

    private List<CommandBase> m_Commands = new List<CommandBase>();
    /// <summary>
    /// Starts at -1 so the first Next plays command 0.
    /// </summary>
    private int m_CommandIndex = -1;

	/// <summary>
	/// Its keys are unloaded and the map emptied by Close.
	/// </summary>
	private Dictionary<string, AssetModel> m_Resource = new Dictionary<string, AssetModel>();

    /// <summary>
    /// Render target for the 3D location's BGCamera, shown through m_TextureBG.
    /// </summary>
    [SerializeField]
    private RenderTexture bgRenderTexture = default(RenderTexture);
    private GameObject locationPrefabObject;

    // テスト・デバッグ
    public bool DebugEventCommandSkip { get; set; }
    public bool DebugAutoTextSkip { get; set; }

    /// <summary>
    /// 会話データをオープンする
    /// </summary>
	public void Open(string fileName, GameObject owner)
    {
        Debug.Log("[Talk] open: " + fileName);
        // A second Open while a talk runs closes the running talk and returns without loading the
        // new file.
        if (m_State == State.Exec)
        {
            Debug.LogError("[Talk] talk manager was already opened." +
                "\n" + m_EventFileName + " -> " + fileName);

            Close();
            if (m_OnComplete != null)
            {
                m_OnComplete();
                m_OnComplete = null;
            }
            return;
        }

        m_Owner = owner;
        m_EventFileName = fileName;
        InitExec();

        // The screen stays inactive, with FrontalCollider set, until the script has been loaded
        // and preloaded.
        gameObject.SetActive(false);
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // Event data読み込み → リソース先読み → オープン
        System.Action onLoadAsyncComplete = () =>
        {
            gameObject.SetActive(true);
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			OpenWindow();
			Next();
        };
        // The callbacks are built in reverse of the order they run: Import → ParseEventData →
        // LoadAsync → show the window and run the first command.
        System.Action onParseEventDataComplete = () =>
        {
            LoadAsync(m_Commands, onLoadAsyncComplete);
        };
        System.Action<string> onParseEventData = (text) =>
        {
            ParseEventData(text, onParseEventDataComplete);
        };
        Import(m_EventFileName, onParseEventData);
    }

    /// <summary>
    /// Resets everything a previous talk may have left behind. This must run before parsing,
    /// because Command_BGM's Setup reads the m_OriginalBGMIndex recorded at the end.
    /// </summary>
    void InitExec()
    {
        m_State = State.Exec;
        iTween.Stop(gameObject);
        m_Commands.Clear();
        m_CommandIndex = -1;
        m_Controller.Init();

        m_TextureBG.gameObject.SetActive(false);
        m_TextureFadeBG.color = new Color(1, 1, 1, 0);

        m_TextureL.transform.localScale = Vector3.one;
        m_TextureC.transform.localScale = Vector3.one;
        m_TextureR.transform.localScale = Vector3.one;
        m_TextureL.transform.localPosition = Vector3.zero;
        m_TextureC.transform.localPosition = Vector3.zero;
        m_TextureR.transform.localPosition = Vector3.zero;

        m_AdjustTextureL.gameObject.SetActive( false );
        m_AdjustTextureC.gameObject.SetActive( false );
        m_AdjustTextureR.gameObject.SetActive( false );

        // Starts a slow, endless linear rotation of the wall item.
        iTween.RotateBy( m_TextureWallItem.gameObject,
            iTween.Hash(
                "z", -1,
                "islocal", true,
                "time", 210f,
                "easetype", iTween.EaseType.linear,
                "looptype", iTween.LoopType.loop
            )
        );

        // The list is created on the first Open and emptied on later ones.
        if (this.m_TalkListItems == null)
        {
            this.m_TalkListItems = new List<UI_TalkListItem>();
        }
        else
        {
            this.m_TalkListItems.Clear();
        }

        ApplyEmotion(Target.ALL, EmoType.NONE);
        ApplyShakeChara(Target.ALL, UI_TalkShake.Mode.NONE);
        m_ShakeBG.SetShakeMode(UI_TalkShake.Mode.NONE);
        m_Controller.m_DoesSupressNextTalkSE = false;
        m_OriginalBGMIndex = Singleton<SoundManager>.I.m_LastBgmIndex;

    }

    // 終了処理
    public void Close()
    {
		// Runs once per talk: the state guard makes repeated calls, for example from both Next and
		// the skip button, do nothing.
		if (m_State != State.Exec)
		{
			return;
		}
		m_State = State.Exit;

        // The teardown happens before the completion callback runs.
        if (this.m_AutoDestroy)
        {
            Destroy();
        }

        if (m_OnComplete != null)
        {
            m_OnComplete();
            m_OnComplete = null;
        }

		// The resources held for this talk are released after the callback.
		Singleton<ResourceManager>.I.Unload(m_Resource.Keys.ToList(), this);
		m_Resource.Clear();
	}

    // 破棄処理
    public void Destroy()
    {
        // Removes the 3D location, stops voice and tweens, drops the owner and commands, resets
        // effects, destructs the talk items and deactivates the object.
        DestroyLocationObject();

        Singleton<SoundManager>.I.StopVoice();
        iTween.Stop(gameObject);

        m_Owner = null;
        m_Commands.Clear();

        ApplyEmotion(Target.ALL, EmoType.NONE);
        ApplyShakeChara(Target.ALL, UI_TalkShake.Mode.NONE);
        m_ShakeBG.SetShakeMode(UI_TalkShake.Mode.NONE);
        m_Controller.m_DoesSupressNextTalkSE = false;

        DestoyTalkItems();

        gameObject.SetActive(false);
    }

    // ウィンドウオープン時的な処理
    public void OpenWindow()
    {
        // Only clears the head item's text; nothing is shown or hidden here.
        if (m_TalkHead != null)
        {
            m_TalkHead.LabelMessage.text = string.Empty;
        }
    }

    // ウィンドウクローズ
    public void CloseWindow()
    {
        ApplyEmotion(Target.ALL, EmoType.NONE);
        ApplyShakeChara(Target.ALL, UI_TalkShake.Mode.NONE);
        m_ShakeBG.SetShakeMode(UI_TalkShake.Mode.NONE);
    }

    // 次のページへ
    public void Next()
    {
        // While Play returns true, this calls itself, so a run of instant commands executes within
        // one call, nested one level per command; for example, NAME, IMG, SCALE then TALK nests
        // four deep. When Play returns false, the command's own completion, the press handler or
        // an outside caller has to call Next. Past the end, it closes.
        ++m_CommandIndex;
        if (m_CommandIndex < m_Commands.Count)
        {
            if (m_Commands[m_CommandIndex].Play())
            {
                Next();
            }
        }
        else
        {
            Close();
        }
    }

    private void AppendTalkListItem(UI_TalkListItem talkListItem)
    {
    }

    /// <summary>
    /// Destructs every item but leaves the entries in the list for InitExec to clear.
    /// </summary>
    private void DestoyTalkItems()
    {
        this.m_TalkHead = null;
        this.m_TalkListItems.ForEach(x=> x.Destruct());
    }

    /// <summary>
    /// Finishes any running move tween on each item and pins it to its aligned position; used when
    /// a press finishes a talk.
    /// </summary>
    private void SkipMoveDown()
    {
        this.m_TalkListItems.ForEach(
            item =>
            {
                iTween.StopAndCompleteByName(item.gameObject, m_TweenNameMoveDown);
                item.transform.localPosition = item.AlignedLocalPosition;
            });
    }

    /// <summary>
    /// Shifts every item down by downSize from where it stands. Only the item at index 0 reports
    /// onComplete, so with an empty list it is never called.
    /// </summary>
    private void MoveDownTalkItems(int downSize, System.Action onComplete)
    {
        System.Action<UI_TalkListItem> MoveDown = item =>
        {
            var p = item.gameObject.transform.localPosition + Vector3.down * downSize;
            iTween.StopByName(item.gameObject, m_TweenNameMoveDown);
            iTween.MoveTo(item.gameObject, iTween.Hash(
                "name", m_TweenNameMoveDown,
                "position", p,
                "islocal", true,
                "time", this.EaseTimeTalkDown,
                "easetype", this.EaseTypeTalkDown,
                "oncomplete", m_TalkListItems.IndexOf(item) == 0 ? onComplete : (System.Action)(() => { })
            ));
        };
        this.m_TalkListItems.ForEach(x => MoveDown(x));
    }

    /// <summary>
    /// Eases every item to its AlignedLocalPosition with the class's default ease and time. Only
    /// the oldest item (index 0) carries onComplete, so with an empty list it is never called.
    /// </summary>
    private void MoveDownAlignPos(System.Action onComplete)
    {
        System.Action<UI_TalkListItem> MoveDown = item =>
        {
            System.Action onAfterComplete = () => { };
            var isHead = m_TalkListItems.IndexOf(item) == 0;

            iTween.StopByName(item.gameObject, m_TweenNameMoveDown);
            iTween.MoveTo(item.gameObject, iTween.Hash(
                "name", m_TweenNameMoveDown,
                "position", item.AlignedLocalPosition,
                "islocal", true,
                "time", this.EaseTimeTalkDown,
                "easetype", this.EaseTypeTalkDown,
                "oncomplete", isHead ? onComplete : onAfterComplete
            ));
        };
        this.m_TalkListItems.ForEach(x => MoveDown(x));
    }

    /// <summary>
    /// Same as the overload above, but with the caller's ease and time; Command_TALK passes the new
    /// item's own settings.
    /// </summary>
    private void MoveDownAlignPos(iTween.EaseType easetype, float easetime, System.Action onComplete)
    {
        System.Action<UI_TalkListItem> MoveDown = item =>
        {
            System.Action onAfterComplete = () => { };
            var isHead = m_TalkListItems.IndexOf(item) == 0;

            iTween.StopByName(item.gameObject, m_TweenNameMoveDown);
            iTween.MoveTo(item.gameObject, iTween.Hash(
                "name", m_TweenNameMoveDown,
                "position", item.AlignedLocalPosition,
                "islocal", true,
                "time", easetime,
                "easetype", easetype,
                "oncomplete", isHead ? onComplete : onAfterComplete
            ));
        };
        this.m_TalkListItems.ForEach(x => MoveDown(x));
    }

    /// <summary>
    /// Keeps the newest item where it is and stacks older ones below it, each lower by the size of
    /// the item just newer than it. For example, with the newest at y 0 and size 100, and the one
    /// before it of size 80, that one goes to y −100 and the next older to y −180. Needs at least
    /// one item.
    /// </summary>
    private void UpdateTalkItemsAlignPos()
    {
        var tailTalkItemIndex = m_TalkListItems.Count - 1;
        var anchorPos = m_TalkListItems[tailTalkItemIndex].transform.localPosition;
        var talkItemSize = m_TalkListItems[tailTalkItemIndex].GetItemSize();
        m_TalkListItems[tailTalkItemIndex].AlignedLocalPosition = anchorPos;

        for (int i = tailTalkItemIndex - 1; 0 <= i; --i)
        {
            var newPos = anchorPos + Vector3.down * talkItemSize;
            m_TalkListItems[i].AlignedLocalPosition = newPos;
            talkItemSize = m_TalkListItems[i].GetItemSize();
            anchorPos = newPos;
        }
    }

    /// <summary>
    /// Masks every item except the newest, passing its index, and restarts the watcher by name so
    /// that only one runs.
    /// </summary>
    private void UpdateTalkItemsMask()
    {
        int tailTalkItemIndex = m_TalkListItems.Count - 1;
        for (int i = tailTalkItemIndex - 1; 0 <= i; --i)
        {
            m_TalkListItems[i].ApplyMaskColor(i);
        }

        StopCoroutine("WatchTalkListScroll");
        StartCoroutine("WatchTalkListScroll");
    }

    private void ClearTalkItemsMask()
    {
        int tailTalkItemIndex = m_TalkListItems.Count - 1;
        for (int i = tailTalkItemIndex; 0 <= i; --i)
        {
            m_TalkListItems[i].ClearMaskColor();
        }
    }

    /// <summary>
    /// Checks at each end of frame until the list has scrolled far enough that clipOffset.y drops
    /// below −20, then unmasks every item, the newest included.
    /// </summary>
    IEnumerator WatchTalkListScroll()
    {
        while (m_TalkList.clipOffset.y >= -20.0f)
        {
            yield return new WaitForEndOfFrame();
        }

        ClearTalkItemsMask();
    }

    private void HideTalkItems()
    {
        this.m_TalkListItems.ForEach(x =>
                                     {
                                         x.SpriteWindowBG.gameObject.SetActive(false);
                                         x.SpriteNameBG.gameObject.SetActive(false);
                                         x.LabelMessage.text = string.Empty;
                                         x.LabelName.text = string.Empty;
                                     });
    }

    /// <summary>
    /// LR affects L and R, and ALL affects all three; NONE, FRONT and Max do nothing.
    /// </summary>
    private void ApplyEmotion(Target target, EmoType emoType)
    {
        switch(target)
        {
            case Target.ALL:
                m_EmoItemC.Emote(emoType);
                m_EmoItemL.Emote(emoType);
                m_EmoItemR.Emote(emoType);
                break;
            case Target.C:
                m_EmoItemC.Emote(emoType);
                break;
            case Target.L:
                m_EmoItemL.Emote(emoType);
                break;
            case Target.LR:
                m_EmoItemL.Emote(emoType);
                m_EmoItemR.Emote(emoType);
                break;
            case Target.R:
                m_EmoItemR.Emote(emoType);
                break;
        }
    }
    /// <summary>
    /// Uses the same target mapping as ApplyEmotion.
    /// </summary>
    private void ApplyShakeChara(Target target, UI_TalkShake.Mode shakeMode)
    {
        switch (target)
        {
            case Target.ALL:
                m_ShakeCharaC.SetShakeMode(shakeMode);
                m_ShakeCharaL.SetShakeMode(shakeMode);
                m_ShakeCharaR.SetShakeMode(shakeMode);
                break;
            case Target.C:
                m_ShakeCharaC.SetShakeMode(shakeMode);
                break;
            case Target.L:
                m_ShakeCharaL.SetShakeMode(shakeMode);
                break;
            case Target.LR:
                m_ShakeCharaL.SetShakeMode(shakeMode);
                m_ShakeCharaR.SetShakeMode(shakeMode);
                break;
            case Target.R:
                m_ShakeCharaR.SetShakeMode(shakeMode);
                break;
        }
    }

    /// <summary>
    /// Brightens the speaker's portrait and dims the others; LR counts as both L and R, while ALL,
    /// NONE or FRONT dim all three. A newly focused portrait bounces only when the speaker differs
    /// from the last call.
    /// </summary>
    public void Focus(Target target)
    {
        FocusDepth(Target.L, target == Target.L || target == Target.LR);
        FocusColor(Target.L, target == Target.L || target == Target.LR);
        if (this.LastTarget != target && (target == Target.L || target == Target.LR))
        {
            FocusFirst(Target.L);
        }


        FocusDepth(Target.C, target == Target.C);
        FocusColor(Target.C, target == Target.C);
        if (this.LastTarget != target && target == Target.C)
        {
            FocusFirst(Target.C);
        }

        FocusDepth(Target.R, target == Target.R || target == Target.LR);
        FocusColor(Target.R, target == Target.R || target == Target.LR);

        if (this.LastTarget != target && (target == Target.R || target == Target.LR))
        {
            FocusFirst(Target.R);
        }

        // Runs after the normal pass so that slots forced by Command_ALWAYSFOCUS end up bright
        // whatever the speaker.
        System.Action<Target> Focus = tgt =>
        {
            if (this.m_Controller.m_ForceFocuses[(int)tgt])
            {
                FocusDepth(tgt, true);
                FocusColor(tgt, true);
            }
        };

        Focus(Target.R);
        Focus(Target.C);
        Focus(Target.L);

        this.LastTarget = target;
    }

    public void ResetForceFocus()
    {
        for (int i = 0; i < this.m_Controller.m_ForceFocuses.Count; ++i)
        {
            this.m_Controller.m_ForceFocuses[i] = false;
        }
    }

    /// <summary>
    /// Bounces a portrait 20 units up and back along a three-point path over 0.3 s, starting and
    /// ending at its current local position. Other targets do nothing.
    /// </summary>
    public void FocusFirst(Target target)
    {
        var path = new Vector3[3];
        switch (target)
        {
            case Target.L:
                path[0] = m_TextureL.gameObject.transform.localPosition;
                path[1] = new Vector3(0, 20, 0) + m_TextureL.gameObject.transform.localPosition;
                path[2] = m_TextureL.gameObject.transform.localPosition;
                iTween.MoveTo(m_TextureL.gameObject, iTween.Hash(
                    "path", path,
                    "islocal", true,
                    "movetopath", false,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeInOutSine
                ));
                break;
            case Target.C:
                path[0] = m_TextureC.gameObject.transform.localPosition;
                path[1] = new Vector3(0, 20, 0) + m_TextureC.gameObject.transform.localPosition;
                path[2] = m_TextureC.gameObject.transform.localPosition;
                iTween.MoveTo(m_TextureC.gameObject, iTween.Hash(
                    "path", path,
                    "islocal", true,
                    "movetopath", false,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeInOutSine
                ));
                break;
            case Target.R:
                path[0] = m_TextureR.gameObject.transform.localPosition;
                path[1] = new Vector3(0, 20, 0) + m_TextureR.gameObject.transform.localPosition;
                path[2] = m_TextureR.gameObject.transform.localPosition;
                iTween.MoveTo(m_TextureR.gameObject, iTween.Hash(
                    "path", path,
                    "islocal", true,
                    "movetopath", false,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeInOutSine
                ));
                break;
        }
    }

    public void FocusDepth(Target target, bool isEnable)
    {
    }

    /// <summary>
    /// Sets the portrait's rgb to 1 when focused or 0.75 when not, keeping alpha. Only L, C and R
    /// are handled, so LR or ALL change nothing.
    /// </summary>
    public void FocusColor(Target target, bool isEnable)
    {
        switch (target)
        {
            case Target.L:
                Color col = m_TextureL.color;
                col.r = col.g = col.b = isEnable ? 1f : 0.75f;
                m_TextureL.color = col;
                break;
            case Target.C:
                Color col2 = m_TextureC.color;
                col2.r = col2.g = col2.b = isEnable ? 1f : 0.75f;
                m_TextureC.color = col2;
                break;
            case Target.R:
                Color col3 = m_TextureR.color;
                col3.r = col3.g = col3.b = isEnable ? 1f : 0.75f;
                m_TextureR.color = col3;
                break;
        }
    }

    // オーナーへイベント通知
    public void SendEvent(string methodName)
    {
        // Any voice is stopped before the owner receives methodName with this UI_Talk as its
        // argument.
        Singleton<SoundManager>.I.StopVoice();

        m_Owner.SendMessage(methodName, this);
    }

    /// <summary>
    /// Public entry for presses coming from outside, routed to OnButton.
    /// </summary>
    public void NotifyOnButton(GameObject buttonObj)
    {
        OnButton(buttonObj);
    }

    // 背景オブジェクトのインスタンス化（Location）
    public void InstantiateLocationObject(GameObject prefab)
    {
        // Replaces any previous location and parents the new one under the in-game manager, or
        // else the out-game manager, or leaves it unparented. It then resets the local transform
        // and points the BGCamera child at bgRenderTexture, which m_TextureBG then shows.
        DestroyLocationObject();
        locationPrefabObject = Instantiate(prefab) as GameObject;
        if (Singleton<InGameManager>.IsValid())
        {
            locationPrefabObject.transform.parent = Singleton<InGameManager>.I.transform;
        }
        else if (Singleton<OutGameManager>.IsValid())
        {
            locationPrefabObject.transform.parent = Singleton<OutGameManager>.I.transform;
        }
        locationPrefabObject.transform.localPosition = Vector3.zero;
        locationPrefabObject.transform.localScale = Vector3.one;
        locationPrefabObject.transform.FindChild("BGCamera").GetComponent<Camera>().targetTexture = bgRenderTexture;
        m_TextureBG.mainTexture = bgRenderTexture;
    }
    public void DestroyLocationObject()
    {
        if( null != locationPrefabObject )
        {
            Destroy(locationPrefabObject);
        }
        locationPrefabObject = null;
        // The background texture is cleared as well as the object.
        m_TextureBG.mainTexture = null;
    }

    public enum State
    {
        Init,
        Exec,
        Exit,
    }

    public enum TalkCharaType
    {
        NORMAL,
        CATORA,
        MAX,
    }

    /// <summary>
    /// The values double as indices into the Controller's lists; Max (7) is their size and has no
    /// slot of its own.
    /// </summary>
    public enum Target
    {
        L,
        C,
        R,
        LR,
        ALL,
        NONE,
        FRONT,
        Max,
    }
}
