/*
 * Shows one weapon banner window. When the info holds weapon ads, a 3D model spins under
 * rotateNode beside an information panel. Every 10 units of 3D time the window tears down the
 * model and shows the next ad, wrapping to the first. Without ads a compact fixed layout is used
 * and nothing rotates. A click passes WeaponInfo to the callback given to Setup, and Height
 * reports the layout height for stacking.
 */
using UnityEngine;
using System;

public class UI_GachaWeaponCrystal : MonoBehaviour
{
    /// <summary>
    /// Open while a model is being built, Idle while it spins, Close between starting a teardown
    /// and the next setup, which returns the step to Idle.
    /// </summary>
    private enum Step
    {
        Open,
        Idle,
        Close,
    }
    private Step step = Step.Open;

    [SerializeField]
    UISprite bg;

    [SerializeField]
    UIPanel panel;

    [SerializeField]
    private UISprite m_SpriteCost;      // 消費人望数
    [SerializeField]
    private UIButton m_ButtonExec;      // 引く

    [SerializeField]
    UI_GachaWeaponInformation information;

    [SerializeField]
    GameObject modelRoot;

    [SerializeField]
    GameObject buttonRoot;
    [SerializeField]
    GameObject rotateNode;

    [SerializeField]
    Camera modelCamera;

    [SerializeField]
    UISprite m_SpriteTop;
    [SerializeField]
    UISprite m_SpriteBottom;

    public Action<UI_GachaWeaponCrystal> m_OnButton = null;

    public GachaWeaponInfoModel.Param.Info WeaponInfo { get; set; }

    Weapon weapon = null;

    float timer;

    /// <summary>
    /// Index into weaponAds of the ad on display; it wraps to 0 past the last entry.
    /// </summary>
    int dispWeaponInfoId = 0;

    bool isSimple = false;

    /// <summary>
    /// 武器ガチャウィンドウ設定
    /// </summary>
    /// <param name="gm"></param>
    public void Setup(GachaWeaponInfoModel.Param.Info gm, Action<GachaWeaponInfoModel.Param.Info> onComplete)
    {
        WeaponInfo = gm;
        dispWeaponInfoId = 0;

        // Ads present means the model layout; an empty list means the simple layout. Either way
        // the click callback is replaced on each Setup.
        if (WeaponInfo.weaponAds.Count > 0)
        {
            SetupWeaponInfo(dispWeaponInfoId);
        }
        else
        {
            SetupSimple();
        }

        // ウェポンクリックされたときのコールバックを作成
        m_OnButton = (item) =>
            {
                if (onComplete != null)
                {
                    onComplete(WeaponInfo);
                }
            };
    }

    private void SetupWeaponInfo(int id)
    {
        step = Step.Open;

        weapon = new Weapon();
        weapon.SetupModel(WeaponInfo.weaponAds[id].wId);
        weapon.model.transform.parent = rotateNode.transform;
        weapon.model.transform.localScale = Vector3.one * 100;

        // The weapon type is the ten-thousands digit of wId: 123456 / 10000 = 12, and 12 % 10 = 2.
        // Each type gets its own node offset and model pose.
        switch ((Refer.WeaponType)((WeaponInfo.weaponAds[id].wId / 10000) % 10))
        {
        case Refer.WeaponType.Sword:
            rotateNode.transform.localPosition = new Vector3(0f, 65.8f, 5f);
            // Sword, Axe, Bow, Spear, Rod and the default case set the model's world rotation,
            // while Glove sets local rotations.
            weapon.model.transform.rotation = Quaternion.Euler(300f, 0f, 15f);
            weapon.model.transform.localPosition = new Vector3(0f, -43f, 0f);
            break;
        case Refer.WeaponType.Glove:
            rotateNode.transform.localPosition = new Vector3(0f, 0f, -50f);
            weapon.model.transform.localPosition = new Vector3(-18f, 62f, -8f);
            weapon.model.transform.localRotation = Quaternion.Euler(288.0f, 246.5f, 128.6f);

            // Only gloves use a second model, mirrored through the -100 Y scale and placed beside
            // the first.
            weapon.model2.transform.parent = rotateNode.transform;
            weapon.model2.transform.localScale = new Vector3(100.0f, -100.0f, 100.0f);
            weapon.model2.transform.localRotation = Quaternion.Euler(309.0f, 246.7f, 122.8f);
            weapon.model2.transform.localPosition = new Vector3(-13.0f, 44.1f, 9.2f);
            weapon.model2.layer = LayerMask.NameToLayer("Player");
            break;
        case Refer.WeaponType.Axe:
            rotateNode.transform.localPosition = new Vector3(0f, 0f, 5f);
            weapon.model.transform.rotation = Quaternion.Euler(300f, 0f, 15f);
            weapon.model.transform.localPosition = new Vector3(0f, 30f, 0f);
            break;
        case Refer.WeaponType.Bow:
            rotateNode.transform.localPosition = new Vector3(0f, 0f, 5f);
            weapon.model.transform.rotation = Quaternion.Euler(300f, 0f, 15f);
            weapon.model.transform.localPosition = new Vector3(0f, 55f, 0f);
            break;
        case Refer.WeaponType.Spear:
            rotateNode.transform.localPosition = new Vector3(0f, -17.6f, 36f);
            weapon.model.transform.rotation = Quaternion.Euler(281.0f, 185.0f, 350f);
            weapon.model.transform.localPosition = new Vector3(0f, 30f, 0f);
            break;
        case Refer.WeaponType.Rod:
            rotateNode.transform.localPosition = new Vector3(0f, 75f, -23f);
            weapon.model.transform.rotation = Quaternion.Euler(300f, 0f, 15f);
            weapon.model.transform.localPosition = new Vector3(0f, -26f, 0f);
            break;
        default:
            rotateNode.transform.localPosition = new Vector3(0f, 0f, 5f);
            weapon.model.transform.rotation = Quaternion.Euler(300f, 0f, 15f);
            weapon.model.transform.localPosition = new Vector3(0f, 0f, 0f);
            break;
        }

        weapon.model.layer = LayerMask.NameToLayer("Player");

        information.Setup(WeaponInfo.weaponAds[id]);
        step = Step.Idle;
        isSimple = false;

        // 下帯調整
        Vector3 pos = m_SpriteBottom.transform.localPosition;
        // The bottom strip is moved down by the information height, so a height of 300 puts it at
        // y -300.
        pos.y = -information.Height;
        m_SpriteBottom.transform.localPosition = pos;
    }

    /// <summary>
    /// Builds no model and hides the information panel. Fixed positions and a background height of
    /// 141 make up the layout, and isSimple stops the rotation and makes Height use bg.
    /// </summary>
    private void SetupSimple()
    {
        weapon = null;
        step = Step.Idle;

        information.gameObject.SetActive(false);
        isSimple = true;

        // 下帯調整
        buttonRoot.transform.localPosition = new Vector3(0f, -110f, 0f);
        m_SpriteBottom.transform.localPosition = new Vector3(0f, -200f, 0f);
        bg.height = 141;
    }

    /// <summary>
    /// The model is freed before information.Close, and that Close calls back at once, so the next
    /// setup runs in the same frame.
    /// </summary>
    private void CloseCharaInfo(Action onComplete)
    {
        if (weapon != null)
        {
            weapon.CleanupModel();
            weapon = null;
        }

        information.Close(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    void Update()
    {
        switch (step)
        {
            case Step.Open:
                break;
            case Step.Idle:
                if (isSimple)
                {
                    break;
                }
                // The angle is timer times 90 degrees, one full turn every 4 units. After 10 units
                // (two and a half turns) the step moves to Close, so the switch starts only once.
                rotateNode.transform.localRotation = Quaternion.Euler(0.0f, timer * 90.0f, 0.0f);
                if (timer > 10.0f)
                {
                    step = Step.Close;
                    dispWeaponInfoId++;
                    if (dispWeaponInfoId >= WeaponInfo.weaponAds.Count)
                    {
                        dispWeaponInfoId = 0;
                    }

                    // The callback runs at once, so SetupWeaponInfo sets Idle and the timer resets
                    // before the delta is added below. With a single ad the same weapon is
                    // rebuilt.
                    CloseCharaInfo(() =>
                    {
                        SetupWeaponInfo(dispWeaponInfoId);
                        timer = 0.0f;
                    });
                }
                timer += Singleton<TimeManager>.I.DeltaTime3D;
                break;
            case Step.Close:
                break;
        }
    }

    /// <summary>
    /// Frees the model without changing step.
    /// </summary>
    public void Close()
    {
        if (weapon != null)
        {
            weapon.CleanupModel();
            weapon = null;
        }
    }

    /// <summary>
    /// Every button name reaches the default branch, so any button in the window fires the click
    /// callback.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            default:
                // ウェポンクリックされたとき
                if (m_OnButton != null)
                {
                    m_OnButton(this);
                }
                break;
        }
    }

    /// <summary>
    /// The cost sprite is hidden for a free draw.
    /// </summary>
    public void SetFreeGacha(bool isFree)
    {
        m_SpriteCost.gameObject.SetActive(isFree == false);
    }

    /// <summary>
    /// Adds a finger on the draw button each call; the instance is not tracked, so repeated calls
    /// add more fingers.
    /// </summary>
    public void CreateFinger()
    {
        GameObject tmp = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        tmp.transform.parent = m_ButtonExec.transform;
        tmp.transform.localScale = Vector3.one;
        tmp.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// The simple layout uses the background height, the model layout the information panel height,
    /// plus the bottom strip in both.
    /// </summary>
    public float Height
    {
        get
        {
            return (isSimple ? bg.height : information.Height) + m_SpriteBottom.height;
        }
    }
}
