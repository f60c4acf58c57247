/*
 * Runs a looping showcase of a gacha's advertised characters. A per-frame step machine loads one
 * entry's character, shows its 3D model and its information panel, and turns the model slowly for
 * ten seconds. It then plays an exit action and moves to the next entry, wrapping back to the
 * first after the last. Setup must assign the gacha and reset the index before Update runs,
 * because the Load step reads cardAds at the current index. The exec button calls m_OnButton only
 * while the tutorial reports the character gacha as enabled.
 */
using UnityEngine;

public class UI_GachaCharaCrystal : MonoBehaviour
{
    /// <summary>
    /// Load waits for the asset request, Start builds the display and requests the next entry, Open
    /// resets the timer, and Idle turns the model and counts time. Close only holds until the exit
    /// action's callback sets Load again.
    /// </summary>
    private enum Step
    {
        Load,
        Start,
        Open,
        Idle,
        Close
    }
    private Step step;
    [SerializeField]
    private UISprite m_SpriteBG;
    [SerializeField]
    private UISprite m_SpriteCost;
    [SerializeField]
    private UIButton m_ButtonExec;
	[SerializeField]
	private UISprite m_ButtonExecIconSprite;
	[SerializeField]
	private UISprite m_ButtonExecBaseSprite;
	[SerializeField]
	private UISprite m_ButtonExecTextSprite;
    [SerializeField]
    private UI_GachaCharaInformation information;
    [SerializeField]
    private GameObject modelRoot;
    [SerializeField]
    private Camera modelCamera;

    [SerializeField]
    private UISprite m_SpriteTop;
    [SerializeField]
    private UISprite m_SpriteBottom;

    //  外から設定する内容
    public GachaMaster m_GachaMaster { get; set; }
    public System.Action<UI_GachaCharaCrystal> m_OnButton;

    /// <summary>
    /// The model currently on display, or null. It is destroyed before a new one is popped, at the
    /// end of each cycle and in Close.
    /// </summary>
    private Player player;
    /// <summary>
    /// Seconds spent in Idle, advanced by TimeManager's 3D delta time.
    /// </summary>
    private float timer;
    /// <summary>
    /// Index into m_GachaMaster.cardAds of the entry being shown. It returns to 0 after the last
    /// entry.
    /// </summary>
    private int dispCharaInfoId;

    /// <summary>
    /// Resets the index so the showcase starts again from the first entry. The current step is left
    /// as it is.
    /// </summary>
    public void Setup(GachaMaster gm)
    {
        m_GachaMaster = gm;
        dispCharaInfoId = 0;
    }

    private void SetupCharaInfo(int id)
    {
        if (m_GachaMaster == null)
        {
            return;
        }

		// Each of the three button sprites switches to its disabled variant while the tutorial
		// reports the gacha as locked. OnButton checks the same flag.
		m_ButtonExecBaseSprite.spriteName = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara() ? "btn_gacha" : "btn_gacha_disable";
		m_ButtonExecIconSprite.spriteName = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara() ? "icn_chara" : "icn_chara_disable";
		m_ButtonExecTextSprite.spriteName = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara() ? "txt_gacha" : "txt_gacha_disable";

        // The old model is removed first so that only one instance sits under modelRoot.
        if (player != null)
        {
            Destroy(player.gameObject);
            player = null;
        }

        // An index past the end of the list shows the simple information layout and leaves player
        // null.
        if (id >= m_GachaMaster.cardAds.Count)
        {
            information.SetupSimple();
            return;
        }

        GachaMaster.CardAd card = m_GachaMaster.cardAds[id];

        player = Singleton<CharacterManager>.I.PopGachaPlayer(card.cId, card.motionType);
        player.dispCamera = modelCamera;

        player.transform.parent = modelRoot.transform;
        // The model is scaled by 100 and placed one unit forward in modelRoot's local space.
        player.transform.localScale = Vector3.one * 100;
        player.transform.localPosition = Vector3.forward;

        // The 135-degree Y rotation is also stored as TargetRotate, which is where Idle's sweep
        // starts.
        player.transform.localRotation = player.TargetRotate = Quaternion.Euler(0.0f, 135.0f, 0.0f);
        player.HideWeapon();

        information.Setup(card);


        // The appearance action starts here, and its voice line plays when the action completes.
        // The null check covers a model that was destroyed before completion. ApplyFirstMotion
        // puts the first motion on the model at once.
        CharacterStateAction cs = player.PlayActionPath("act_00000009", Character.ActingActionMode.Normal, false);
        cs.onCompleteAction = () =>
        {
            if (player != null)
            {
                player.PlayVoice(card.cId, SoundManager.VoiceType.Appear);
            }
        };
        cs.ApplyFirstMotion();

        // The bottom sprite is placed below the information panel at the panel's y minus Height.
        // For example, a panel at y 200 with Height 300 puts the sprite at -100.
        Vector3 position = m_SpriteBottom.transform.localPosition;
        position.y = information.transform.localPosition.y - information.Height;
        m_SpriteBottom.transform.localPosition = position;
    }

    /// <summary>
    /// Wraps information.Close and calls onComplete only when it is not null.
    /// </summary>
    private void CloseCharaInfo(System.Action onComplete)
    {
        information.Close(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    private void Update()
    {
        switch (step)
        {
            case Step.Load:

                //  最初の表示はまず読み込み
                information.Hide();
                // The step stays on Load until this request's callback sets Start.
                Singleton<CharacterManager>.I.RequestLoadGachaChara(m_GachaMaster.cardAds[dispCharaInfoId].cId, (assets) =>
                {
                    step = Step.Start;
                });

                break;

            case Step.Start:

                SetupCharaInfo(dispCharaInfoId);

                //	次用の読み込み
                if (dispCharaInfoId < m_GachaMaster.cardAds.Count - 1)
                {
                    Singleton<CharacterManager>.I.RequestLoadGachaChara(m_GachaMaster.cardAds[dispCharaInfoId + 1].cId, (assets) =>
                    {
                    });
                }

                step = Step.Open;
                break;

            case Step.Open:
                step = Step.Idle;
                timer = 0.0f;
                break;

            case Step.Idle:

                //  10秒ごと
                if (timer > 10.0f)
                {
                    step = Step.Close;

                    //  演技終了
                    if (null != player)
                    {
                        CharacterStateAction cs = player.PlayActionPath("act_00000010", Character.ActingActionMode.Normal, false);
                        cs.onCompleteAction = () =>
                        {
                            step = Step.Load;
                            dispCharaInfoId++;
                            if (dispCharaInfoId >= m_GachaMaster.cardAds.Count)
                            {
                                dispCharaInfoId = 0;
                            }

                            if (player != null)
                            {
                                Destroy(player.gameObject);
                                player = null;
                            }
                        };

                        CloseCharaInfo(() =>
                        {
                        });
                    }
                }
                else
                {
                    //  回転してあげるm
                    if (null != player)
                    {
                        // The angle sweeps from 135 to 225 degrees over ten seconds. At timer 5 it
                        // is 135 + 0.5 × 90 = 180.
                        player.TargetRotate = Quaternion.Euler(0.0f, 135.0f + (timer / 10.0f) * 90.0f, 0.0f);
                    }
                }
                // The timer advances after the check, so it keeps growing in both branches.
                timer += Singleton<TimeManager>.I.DeltaTime3D;
                break;
        }
    }

    /// <summary>
    /// Destroys the displayed model without changing the step.
    /// </summary>
    public void Close()
    {
        if (player != null)
        {
            Destroy(player.gameObject);
            player = null;
        }
    }

    /// <summary>
    /// When the gacha is locked, an OK dialog with the locked message appears and nothing else
    /// happens. Otherwise every button name falls into the default case and calls m_OnButton.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara())
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED), null);
            return;
        }

        switch (buttonObj.name)
        {
            default:
                if (m_OnButton != null)
                {
                    m_OnButton(this);
                }
                break;
        }
    }

    /// <summary>
    /// Passes the mode-change click to the information panel, which toggles between its 3D and 2D
    /// emphasis.
    /// </summary>
    private void OnClickModeChange(GameObject buttonObj)
    {
        if (information != null)
        {
            information.ChangeDispMode();
        }
    }

    /// <summary>
    /// The cost sprite is hidden when the gacha is free.
    /// </summary>
    public void SetFreeGacha(bool isFree)
    {
        m_SpriteCost.gameObject.SetActive(!isFree);
    }

    /// <summary>
    /// Loads the finger prefab and parents it to the exec button at zero offset and unit scale.
    /// </summary>
    public void CreateFinger()
    {
        GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        go.transform.parent = m_ButtonExec.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Returns the information panel's current height.
    /// </summary>
    public float Height
    {
        get
        {
            return information.Height;
        }
    }
}
