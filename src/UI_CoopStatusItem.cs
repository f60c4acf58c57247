/*
 * Shows one coop player's name and loading state as a status text, a percentage and a fill gauge.
 * Open records the player's access id. Each frame, Update looks the player up again in CoopManager
 * and maps its status to a fixed text and progress step. Once the player has left, Update asks the
 * owning UI_CoopStatus to destroy this row.
 */
using UnityEngine;

public class UI_CoopStatusItem : MonoBehaviour
{
    /// <summary>
    /// Display values for one status; progress stays 0 when a case leaves it out.
    /// </summary>
    private class LoadProgress
    {
        /// <summary>表示用ステータス文言</summary>
        public string status;

        /// <summary>進捗度 0.0 - 1.0</summary>
        public float progress = 0f;
    }

    /// <summary>ステータス文言</summary>
    [SerializeField]
    private UILabel m_LabelStatus = null;

    /// <summary>ロードの進捗度</summary>
    [SerializeField]
    private UILabel m_LabelProgress = null;

    /// <summary>名前</summary>
    [SerializeField]
    private UILabel m_LabelName = null;

    /// <summary>ロードスプライト</summary>
    [SerializeField]
    private UISprite m_SpriteProgressGauge = null;

    /// <summary>クライアント情報</summary>
    private CoopManager.ClientInfo m_ClientInfo;

    /// <summary>アクセスID</summary>
    private string m_AccessId;

    /// <summary>親</summary>
    public UI_CoopStatus Owner { get; set; }

    public void Init()
    {
        this.gameObject.SetActive(false);
    }

    public bool IsEnable()
    {
        return this.gameObject.activeInHierarchy;
    }

    public void Open(CoopManager.ClientInfo info)
    {
        m_AccessId = info.accessId;
        m_LabelName.text = info.userName;
        m_LabelStatus.text = string.Empty;
        // Placeholder until the first Update with a known client replaces it with a percentage
        // string.
        m_LabelProgress.text = "0";
        m_SpriteProgressGauge.fillAmount = 0f;

        this.gameObject.SetActive(true);
    }

    private void Update()
    {
        var info = Singleton<CoopManager>.I.GetClientInfo(m_AccessId);
        // An unknown access id leaves the last shown values in place.
        if (info == null) 
        { 
            return; 
        }

        if (info.status == CoopManager.ClientStatus.LEAVE)
        {
            // RemoveItem destroys this object and re-lays out the remaining rows, and returning
            // here keeps this frame from updating a row that is being removed.
            Owner.RemoveItem(this);
            return;
        }

        // ステータス別情報取得に切り替える
        var statusInfo = this.GetLoadProgress(info.status);
        m_LabelStatus.text = statusInfo.status;
        // Progress is scaled by 100 and truncated to an int, so 0.6 shows as "60%".
        m_LabelProgress.text = string.Format("{0}%", (int)(statusInfo.progress * 100));
        m_SpriteProgressGauge.fillAmount = statusInfo.progress;
    }

    private LoadProgress GetLoadProgress(CoopManager.ClientStatus status)
    {
        LoadProgress result = null;
        // The setup stages advance the gauge in steps of 0.2, from 0 at monster setting to 1 at
        // sync completion; any other status shows a waiting text at 0.
        switch (status)
        {
            case CoopManager.ClientStatus.SETTING_MONSTER:  result = new LoadProgress() { status = "準備中です。", }; break;
            case CoopManager.ClientStatus.SETTING_MAP:      result = new LoadProgress() { status = "準備中です。", progress = 0.2f }; break;
            case CoopManager.ClientStatus.SETTING_OBJECT:   result = new LoadProgress() { status = "準備中です。", progress = 0.4f }; break;
            case CoopManager.ClientStatus.SETTING_FIELD:    result = new LoadProgress() { status = "準備中です。", progress = 0.6f }; break;
            case CoopManager.ClientStatus.SETTING_PLAYER:   result = new LoadProgress() { status = "準備中です。", progress = 0.8f }; break;
            case CoopManager.ClientStatus.SYNC_COMPLETE:    result = new LoadProgress() { status = "準備が完了しました。", progress = 1f }; break;
            default:                                        result = new LoadProgress() { status = "待機中" }; break;
        }
        return result;
    }

    public void Close()
    {
        // UI_CoopStatus で全削除するので、消す必要はない
    }

    private void onDestroy()
    {
        this.Close();
    }
}
