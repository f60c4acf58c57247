/*
 * Keeps a gauge, an optional icon and a level label over a StageObject, placed in 2D UI space from
 * the object's 3D position. DispOn shows the gauge for a given time; Update counts it down with UI
 * delta time and hides it when the time runs out or when the parent is missing or inactive.
 * UpdatePosition projects a point above the parent through the 3D camera into the 2D camera,
 * clamps it to margins inside the panel size read in Start, and applies the stage's bar scale.
 */
using UnityEngine;

public class UI_Life : MonoBehaviour
{
    // 背景
    [SerializeField] private UISprite bg;
    // ゲージ(赤)
    [SerializeField] private GameObject gaugeRoot;
    [SerializeField] private UISprite gauge;
    // ゲージ上アイコン
    [SerializeField] private UISprite icon;
	// レベル
    [SerializeField] private UILabel levelLabel;

	/// <summary>
	/// ゲージ.
	/// </summary>
	public UISprite Gauge { get { return this.gauge; } }

    /// <summary>
    /// アイコンの種類
    /// </summary>
    public enum IconType
    {
        Boss,    // ボスアイコン
        Warning, // 警告アイコン

        Max,
        /// <summary>
        /// None is -1 so it stays outside the 0-based indices that SetupIcon uses for sprite names.
        /// </summary>
        None = -1,
    };

	/// <summary>
	/// 親
	/// </summary>
	public StageObject parent = null;

    protected float displayTime;
    protected bool isDisplay = false;
    /// <summary>
    /// One unit up, multiplied by the parent's Height in UpdatePosition, so the bar sits above the
    /// object.
    /// </summary>
    protected Vector3 labelOffset = Vector3.up * 1f;
	private float panelWidth = 600.0f;
	private float panelHeight = 800.0f;
	/// <summary>
	/// Taken from the transform in Start and restored whenever the parent is in front of the
	/// camera.
	/// </summary>
	private Vector3 defaultScale = Vector3.one;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		this.panelWidth = UIManager.I.HPBarsPanelWidth;
		this.panelHeight = UIManager.I.HPBarsPanelHeight;
		this.defaultScale = this.transform.localScale;
	}

	/// <summary>
	/// 画面に表示する
	/// </summary>
	/// <param name="time"></param>
	public void DispOn(float time)
    {
        this.isDisplay = true;
        this.gaugeRoot.SetActive(true);
        this.displayTime = time;
    }

    /// <summary>
    /// 画面から非表示にする
    /// </summary>
    public void DispOff()
    {
        this.isDisplay = false;
        this.gaugeRoot.SetActive(false);
    }

    void Update()
    {
        // Also runs when only the icon is shown, so the icon keeps following the parent after the
        // gauge's time has run out.
        if (this.isDisplay || this.icon.gameObject.activeInHierarchy)
        {
			if (this.parent == null || !this.parent.gameObject.activeInHierarchy)
			{
				this.DispOff();
				return;
			}

			this.UpdatePosition();

            // 表示時間を消化
            if(this.displayTime <= 0.0f)
            {
                this.DispOff();
            }
            else
            {
                this.displayTime -= TimeManager.I.DeltaTimeUI;
            }
        }

        // アイコン.
        if (this.icon.gameObject.activeInHierarchy)
        {
            if (this.gaugeRoot.activeInHierarchy)
            {
                // The icon shifts to the left of the gauge when the gauge is shown and centers
                // otherwise.
                this.icon.transform.localPosition = new Vector3(-53, 5, 0);
            }
            else
            {
                this.icon.transform.localPosition = Vector3.zero;
            }
        }
    }

    public void UpdatePosition()
    {
		if (!CameraManager.IsValid())
		{
			return;
		}
		var offset = this.parent.myTransform.position + this.labelOffset * this.parent.Height;
        var worldPos = CameraManager.I.root3D.camera.WorldToViewportPoint(offset);
        // A negative viewport z means the point is behind the camera; scale zero hides the bar
        // without deactivating it, so Update keeps running.
        if (worldPos.z < 0)
        {
            // 後方.
            this.transform.localScale = Vector3.zero;
            return;
        }
        this.gameObject.SetActive(true);
        this.transform.localScale = this.defaultScale;

		if (CameraManager.I.root2D != null)
        {
            // 2Dカメラのビューポートの座標が取れるので.
            // 3Dカメラで取った位置を渡して、Worldの位置を取得.
            worldPos = CameraManager.I.root2D.camera.ViewportToWorldPoint(worldPos);
			// Z軸はUI側
			worldPos.z = 0;
		
			// UIの位置設定.
            this.transform.position = worldPos;

			// ローカル位置を調整する.
			float localX = this.transform.localPosition.x;
			float localY = this.transform.localPosition.y;

			// With the initial 600 by 800 panel the limits are top 360, bottom -150, right 260 and
			// left -220; Start replaces the size with the values from UIManager.
			float top = this.panelHeight / 2 - 40;
			float bottom = -this.panelHeight / 2 + 250;
			float right = this.panelWidth / 2 - 40;
			float left = -this.panelWidth / 2 + 80;

			if (localY > top)
			{
				localY = top;
			}
			else if (localY < bottom)
			{
				localY = bottom;
			}

			if (localX > right)
			{
				localX = right;
			}
			else if (localX < left)
			{
				localX = left;
			}
			this.transform.localPosition = new Vector3(localX, localY, this.transform.localPosition.z);
		}

		if (StageManager.IsValid())
		{
			// When a stage exists its bar scale replaces the default scale set above, with z kept
			// at 1.
			this.transform.localScale = new Vector3(StageManager.I.HpBarScale, StageManager.I.HpBarScale, 1);
		}
    }

    /// <summary>
    /// 色を変える
    /// </summary>
    /// <param name="col">設定色</param>
    public void SetGaugeColor(Color col)
    {
        this.gauge.color = col;
    }

    /// <summary>
    /// ゲージを表示するかどうかを設定する
    /// </summary>
    /// <param name="isVisible">表示するかのフラグ</param>
    public void SetVisibleGauge(bool isVisible)
    {
        this.gaugeRoot.SetActive(isVisible);
    }

    /// <summary>
    /// アイコン表示を切り替える
    /// </summary>
    /// <param name="iconType">設定する種類</param>
    public void SetupIcon(IconType iconType)
    {
        // 非表示タイプなら非表示だけして抜ける
        if (iconType == IconType.None)
        {
            this.icon.gameObject.SetActive(false);
            return;
        }

        this.icon.gameObject.SetActive(true);

        string[] iconName = 
        {
            "icn_boss",     // ボス
            "icn_danger",   // 警告
        };

        // The icon type is the index into the names, so Boss gives icn_boss and Warning gives
        // icn_danger.
        this.icon.spriteName = iconName[(int)iconType];
    }

    /// <summary>
    /// レベルを表示する
    /// </summary>
    /// <param name="level"></param>
    public void SetupLevel(bool isVisible, int level)
    {
        // The text is written even when the label is hidden, so showing it later displays the
        // latest level.
        this.levelLabel.text = "LV." + level.ToString();
        this.levelLabel.gameObject.SetActive(isVisible);
    }
}
