using UnityEngine;

public class UI_PortalQuestListItem : MonoBehaviour 
{
    /// <summary>
    /// イベントラベル.
    /// </summary>
    [SerializeField]
    private UILabel eventLabel = null;

    /// <summary>
    /// クエスト名ラベル.
    /// </summary>
    [SerializeField]
    private UILabel titleLabel = null;

    /// <summary>
    /// クリア条件ラベル.
    /// </summary>
    [SerializeField]
    private UILabel requirementLabel = null;

    /// <summary>
    /// スタミナ値ラベル.
    /// </summary>
    [SerializeField]
    private UILabel staminaValueLabel;

    /// <summary>
    /// ビギナーアイコン.
    /// </summary>
    [SerializeField]
    private UISprite beginnerIcon = null;

    /// <summary>
    /// ノーマルアイコン.
    /// </summary>
    [SerializeField]
    private UISprite normalIcon = null;

    /// <summary>
    /// ヘッドアイコン.
    /// </summary>
    [SerializeField]
    private UISprite headIcon = null;

    /// <summary>
    /// アルティメットアイコン.
    /// </summary>
    [SerializeField]
    private UISprite ultimateIcon = null;

    /// <summary>
    /// ボタンメッセージ.
    /// </summary>
    [SerializeField]
    private UIButtonMessage buttonMessage = null;

    /// <summary>
    /// Gets the quest data.
    /// </summary>
    /// <value>The quest data.</value>
    public CoopQuestModel.Quest QuestData { get; private set; }

    /// <summary>
    /// Setup the specified quest.
    /// </summary>
    /// <param name="quest">Quest.</param>
    public void Setup(CoopQuestModel.Quest quest, GameObject target = null)
    {
        QuestData = quest;

        // 名前
        this.titleLabel.text = quest.name;

        // クリア状態
        this.requirementLabel.text = quest.clearRequirement;

        buttonMessage.target = target;
        buttonMessage.functionName = "OnClickQuestItem";
        
    }

}
