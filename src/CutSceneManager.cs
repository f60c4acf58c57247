/*
 * Plays one cutscene object at a time. Play attaches it under the manager, sets the stage shader
 * globals and the lightmap, and picks a camera Animator whose state decides when playback is over.
 * Update polls that end state. Only when auto-destroy was requested does it fire onComplete once,
 * clear the lightmaps and destroy the object.
 */
using UnityEngine;

/// <summary>
/// カットシーンマネージャ
/// </summary>
public class CutSceneManager : Singleton<CutSceneManager>
{
    private GameObject playingGameObject;
    private Animator animator;
    private bool isAutoDestroy = false;
    private bool isForceEnd = false;
    /// <summary>
    /// Invoked at most once per auto-destroyed cutscene, then cleared. It is not called when Play
    /// was given isAutoDestroy false.
    /// </summary>
    public System.Action onComplete = null;

    /// <summary>
    /// 再生中かどうか
    /// </summary>
    public bool IsPlaying
    {
        get { return !IsPlayEnd; }
    }

    /// <summary>
    /// 再生完了しているかどうか
    /// </summary>
    public bool IsPlayEnd
    {
        get
        {
            // A forced end stays set until the next Play resets it.
            if (isForceEnd)
            {
                return true;
            }

            // With no camera Animator found, the cutscene counts as already finished, so an
            // auto-destroy cutscene is removed on the next Update.
            if (animator != null)
            {
                // Only layer 0 is checked. Playback ends when the animator reaches a state named
                // end_CutScene.
                return animator.GetCurrentAnimatorStateInfo(0).IsName("end_CutScene");
            }

            return true;
        }
    }

    /// <summary>
    /// 開始時処理
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update()
    {
        if (isAutoDestroy)
        {
            if (IsPlayEnd)
            {
                if (onComplete != null)
                {
                    onComplete();
                    // Cleared after the call so the callback cannot run again for this cutscene.
                    onComplete = null;
                }

                // Empties the scene's lightmap array before the cutscene object goes away.
                LightmapSettings.lightmaps = new LightmapData[0];

                Destroy(playingGameObject);
                playingGameObject = null;
                animator = null;
                isAutoDestroy = false;
            }
        }
    }

    /// <summary>
    /// カットシーンの再生
    /// </summary>
    /// <param name="cut">カットシーンのゲームオブジェクト</param>
    /// <param name="lightMap">ライトマップテクスチャ</param>
    /// <param name="isAutoDestroy">再生後に自動削除するかどうか</param>
    public void Play(GameObject cut, Texture2D lightMap, bool isAutoDestroy)
    {
        // ステージのデフォルト設定
        Shader.SetGlobalColor("_BackGroundMulColor", new Color(0.2f, 0.6f, 1f, 1f));
        Shader.SetGlobalVector("_FieldSizeInfo", new Vector4(-100f, -100f, 500f, 500f));
        Shader.SetGlobalColor("_HorizontalColor", new Color(0.83137256f, 0.92941177f, 1f, 1f));

        this.playingGameObject = cut;
        this.animator = null;

        // The first child Animator whose name contains _cam becomes the end-of-play source. Other
        // animators are ignored.
        foreach (var ani in playingGameObject.GetComponentsInChildren<Animator>())
        {
            if(ani.name.Contains("_cam"))
            {
                this.animator = ani;
                break;
            }
        }

        this.isAutoDestroy = isAutoDestroy;
        this.isForceEnd = false;

        GraphicsManager.I.SetupLightMapTexture(lightMap, null);

        // Reparenting with identity local values places the cutscene at the manager's origin and
        // orientation.
        cut.transform.parent = this.transform;
        cut.transform.localPosition = Vector3.zero;
        cut.transform.localRotation = Quaternion.identity;
        cut.transform.localScale = Vector3.one;
    }

    public void SetPlayEnd(bool isEnd)
    {
        isForceEnd = isEnd;
    }
}
