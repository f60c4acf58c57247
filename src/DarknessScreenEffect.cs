/*
 * Darkens the screen except for a circle around owner by framing a center sprite with four black
 * bars inside parentPanel. Each Update projects the owner's center, and a point sightDistance
 * ahead of it, from the 3D camera through the 2D camera to get the circle center and size, then
 * sizes and places the bars around that circle. CharacterStatusDarkness drives sightDistance
 * through iTween via OnUpdateDarkness and removes the object with OnCompleteRemove.
 */
using UnityEngine;

// 暗闇画面効果
public class DarknessScreenEffect : MonoBehaviour
{
    public UIPanel parentPanel;
    public Character owner;
    [SerializeField]
    private UISprite blackTop = null;
    [SerializeField]
    private UISprite blackBottom = null;
    [SerializeField]
    private UISprite blackLeft = null;
    [SerializeField]
    private UISprite blackRight = null;
    [SerializeField]
    private UISprite blackCenter = null;
    /// <summary>
    /// World distance ahead of owner used to measure the circle, so larger values give a wider
    /// circle.
    /// </summary>
    public float sightDistance = 1.5f; // 視界距離
    /// <summary>
    /// Recomputed every frame while owner is set; otherwise the last value, 256 at first, is kept.
    /// </summary>
    public float circleSize = 256f;                                 // 見える円のサイズ
    /// <summary>
    /// Fallback sizes until Start reads them from parentPanel; after that they are not read again.
    /// </summary>
    private float panelWidth = 600f;
    private float panelHeight = 800f;

    void Start()
    {
        if (parentPanel != null)
        {
            panelWidth = parentPanel.width;
            panelHeight = parentPanel.height;
        }
    }

    void Update()
    {
        if (parentPanel == null)
        {
            return;
        }

        var circleCenter = Vector3.zero;

        if (owner != null)
        {
            // Without an owner the circle stays at the panel center with the last size.
            var worldPos = owner.GetCenterPosition();
            var distPos = owner.GetCenterPosition() + (Vector3.forward * sightDistance);  // 構え時前方移動で追従カメラがずれるためキャラ前方で計算

            // 円の中心座標
            circleCenter = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.WorldToScreenPoint(worldPos)); // パネルの横・縦把握用
            // The projected center is scaled by half the panel width and height to get panel-local
            // pixels.
            circleCenter.x *= panelWidth * 0.5f;
            circleCenter.y *= panelHeight * 0.5f;

            // 円のサイズ
            var temp = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.WorldToScreenPoint(distPos));
            // The far point is scaled the same way as the center, and twice its distance to the
            // center gives the circle diameter.
            temp.x *= panelWidth * 0.5f;
            temp.y *= panelHeight * 0.5f;
            temp.z = circleCenter.z;    // 中心の算出が補正されているためz情報合わせが必要
            circleSize = Vector3.Distance(circleCenter, temp) * 2f;
        }

        // 中央
        blackCenter.width = (int)(circleSize * 1.05f);
        blackCenter.height = (int)(circleSize * 1.05f);

        blackCenter.transform.localPosition = new Vector3(circleCenter.x,
                                                           circleCenter.y,
                                                           0);

        // 上
        var temp2 = (panelHeight - circleSize) * 0.5f - circleCenter.y;
        // Each bar runs from the circle edge to the panel edge. With an 800 high panel, circleSize
        // 256 and center y 50, the top bar is (800 - 256) / 2 - 50 = 222 high and centered at 400
        // - 222 + 111 = 289, so it spans 178 to 400, where 178 is the circle top at 50 + 128.
        blackTop.width = (int)panelWidth + 2;   // スライド時に未表示部分防止 2px 延長
        blackTop.height = (int)temp2;
        blackTop.transform.localPosition = new Vector3(0,
                                                       panelHeight * 0.5f - temp2 + temp2 * 0.5f,
                                                       0);
        // 下
        var temp3 = (panelHeight - circleSize) * 0.5f + circleCenter.y;
        // The bottom bar adds the center instead: with the same numbers it is 272 + 50 = 322 high
        // and spans -400 to -78.
        blackBottom.width = (int)panelWidth + 2;
        blackBottom.height = (int)temp3;
        blackBottom.transform.localPosition = new Vector3(0,
                                                          -(panelHeight * 0.5f - temp3 + temp3 * 0.5f),
                                                          0);
        // 左
        var temp4 = (panelWidth - circleSize) * 0.5f + circleCenter.x;
        // Side bars take the full panel height and overlap the top and bottom bars at the corners;
        // with a 600 wide panel and center x 0, each is 172 wide plus 2.
        blackLeft.height = (int)panelHeight;
        blackLeft.width = (int)temp4 + 2;
        blackLeft.transform.localPosition = new Vector3(-(panelWidth * 0.5f - temp4 + temp4 * 0.5f),
                                                         0,
                                                         0);
        // 右
        var temp5 = (panelWidth - circleSize) * 0.5f - circleCenter.x;
        blackRight.height = (int)panelHeight;
        blackRight.width = (int)temp5 + 2;
        blackRight.transform.localPosition = new Vector3(panelWidth * 0.5f - temp5 + temp5 * 0.5f,
                                                          0,
                                                          0);
    }

    // キャラのステータス時間からの透過設定
    public void SetAlpha(float alpha)
    {
        // The same alpha goes to all five sprites, so the whole frame fades as one.
        blackTop.alpha = alpha;
        blackBottom.alpha = alpha;
        blackLeft.alpha = alpha;
        blackRight.alpha = alpha;
        blackCenter.alpha = alpha;
    }

    /// <summary>
    /// ２Ｄオブジェクト：暗闇視界演出
    /// </summary>
    /// <description>
    /// 暗闇効果画面生成時に演出用に使用
    /// 画面を暗く → 普通の状態へ
    /// </description>
    private void OnUpdateDarkness(float value)
    {
        // Called by name from the iTween onupdate set up in CharacterStatusDarkness, with values
        // moving between 30 and 1.5.
        sightDistance = value;
    }

    /// <summary>
    /// ２Ｄオブジェクト：暗闇画面削除
    /// </summary>
    private void OnCompleteRemove()
    {
        // Called by the closing tween's oncomplete; it destroys the whole effect object.
        Destroy(gameObject);
    }
}
