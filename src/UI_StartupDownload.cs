/*
 * Runs the startup download screen. Open turns off the sleep timeout and reads a text asset
 * listing startup asset names one per line. If the list has entries, it loads them all while
 * Update animates the caption and shows completed requests against the total. When loading ends,
 * ChangeScene picks the next scene: the dream quest, a restarted quest, or the area screen.
 * Restarting a quest sends a quest generate request, and each error case shows a dialog that
 * retries, moves to another scene or goes to the fatal scene. Every scene change here goes through
 * ValidateSleepMode, so the sleep timeout is turned back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_StartupDownload : UIController
{
    [SerializeField]
    private UILabel caption;
    [SerializeField]
    private UILabel nums;

    private int checkNum;
    private int checkedNum;

    private int dotCount;
    private float timer;

    private string captionMsg = string.Empty;

    private void ValidateSleepMode()
    {
        // Re-enables the sleep timeout with 30f as the value passed, undoing the disable done in
        // Open.
        Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable( true , 30f );
    }

    private void ChangeOutGameScene( OutGameManager.Scene scene )
    {
        ValidateSleepMode();
        Singleton<OutGameManager>.I.ChangeScene( scene );
    }

    private void ChangeFatal()
    {
        ValidateSleepMode();
        Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Fatal );
    }

    public override void Open (System.Action<bool> onComplete)
    {
        base.Open (onComplete);

        Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable( false );
        Singleton<UIManager>.I.CommonUI.IsShowWaiting = true;

        nums.gameObject.SetActive( false );
        captionMsg = "起動時データチェック中";

        Singleton<ResourceManager>.I.LoadAsyncRequest(
            AssetModel.List.BulkDownload.GetStartupAssetPath() ,
            this ,
            ( AssetModel asset ) =>{
                // Any non-zero error on the list asset goes straight to the fatal scene.
                if( asset.error != 0 )
                {
                    ChangeFatal();
                }
                else
                {
                    //ダウンロード対象のアセット名一覧を作成
                    List<string> allassetnames = new List<string>();
                    // Each non-empty line is taken as one asset name. Blank lines, such as the one
                    // after a trailing newline, are skipped.
                    var downloadStageTxtLines = ( asset.asset as TextAsset ).text.Split( '\n' );
                    foreach( var line in downloadStageTxtLines )
                    {
                        if( string.IsNullOrEmpty( line ) )
                        {
                            continue;
                        }
                        string target = line;
                        allassetnames.Add( target );
                    }

                    if( allassetnames.Count > 0 )
                    {
                        captionMsg = "起動時データ構築中";
                        nums.gameObject.SetActive( true );
                        // checkNum is the total that Update shows on the right of the progress
                        // count; for example, 12 names give "n/12".
                        checkNum = allassetnames.Count;

                        Singleton<ResourceManager>.I.LoadAsyncRequest(
                            allassetnames ,
                            Singleton<GlobalDataManager>.I ,
                            ( AssetsModel assets ) =>{
                                if( assets.error != 0 )
                                {
                                    ChangeFatal();
                                }
                                else
                                {
                                    ChangeScene();
                                }
                                
                        } ,
                        false ,
                        false
                        );
                    }
                    else
                    {
                        // An empty list skips the second load and moves on at once, and the count
                        // label stays hidden.
                        ChangeScene();
                    }
                }
        }
        );

    }

    void Update()
    {
        timer += Singleton<TimeManager>.I.DeltaTimeUI;
        // One dot is added per second of UI time. The count goes 1, 2, 3, then drops back to 0 on
        // the fourth second, so the caption shows zero to three dots.
        if( timer >= 1f )
        {
            dotCount++;
            if( dotCount > 3 ) 
            {
                dotCount = 0;
            }
            timer = 0f;
        }

        string text = captionMsg;
        for( int i = 0 ; i < dotCount ; ++i )
        {
            text += ".";
        }

        caption.text = text;
        // The left number comes from NetworkManager's requestCompleteNum, not from a value kept in
        // this class.
        nums.text = Singleton<NetworkManager>.I.requestCompleteNum.ToString() + "/" + checkNum.ToString();
    }

    /// <summary>
    /// 起動時に必要なデータダウンロードUIの処理完了
    /// </summary>
    private void ChangeScene()
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        Singleton<UIManager>.I.CommonUI.IsShowWaiting = false;
        
        // ドリームからのクエスト中断確認
        if( Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestDream() )
        {
            ChangeOutGameScene( OutGameManager.Scene.Dream );
        }
        else
        {
            // クエストからのリターン
            if( Singleton<GlobalDataManager>.I.IsReturnQuest )
            {
                // クエスト再スタート
                Singleton<NetworkManager>.I.m_IsOnlineMode = false;
                
                // バトルデータの生成時に必要になるデータのセットアップ
                QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm();
                // The request is rebuilt from the quest that was being played, the saved deck
                // number and the helper used in that quest.
                sendParam.qt = QuestGenerateModel.CreateQuestToken();
                sendParam.qid  = Singleton<GlobalDataManager>.I.inGame.currentQuest.questId;
                sendParam.did  = Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo;
                // The helper is copied into m_Helper and m_HelperInfo before fid and fcid are set,
                // because those two lines read m_HelperInfo.
                Singleton<GlobalDataManager>.I.m_Helper	          = Singleton<GlobalDataManager>.I.inGame.helper;
                Singleton<GlobalDataManager>.I.m_HelperInfo        = Singleton<GlobalDataManager>.I.inGame.helperInfo;
                sendParam.fid  = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
                sendParam.fcid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
                // The difficulty follows the saved flag for the last played difficulty: true gives
                // HARD, otherwise NORMAL.
                sendParam.hard  = Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard ? QuestModel.DifficultyType.HARD : QuestModel.DifficultyType.NORMAL;

                RequestQuestGenerate( sendParam );
            }
            else
            {
                ChangeOutGameScene( OutGameManager.Scene.Area );
            }
        }

    }

    void RequestQuestGenerate( QuestGenerateModel.RequestSendForm sendParam )
    {
        // ロードUI開始(画面操作禁止がACTIVEでないとロード画面が表示されないのでExceptionがでる部分の対応)
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // クエスト開始リクエスト通信
        Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>( QuestGenerateModel.addres, sendParam, (QuestGenerateModel ret) => {

            // On success, the generated quest is stored in GlobalDataManager before the move to
            // the GoToInGame scene.
            switch (ret.Error) {
                /// サーバーバトルデータの取得が正しく行われた
            case App.Network.Error.None:
                // ロードUI終了
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                
                // 生成したクエスト情報を待避
                Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;

                // インゲームに進む
                Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart);
                Singleton<SoundManager>.I.StopBGM();
                ChangeOutGameScene( OutGameManager.Scene.GoToInGame );
                break;

                /// スタミナ不足
            case App.Network.Error.ERR_QUEST_NOT_ENOUGH_STAMINA:
                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK , "スタミナが足りません" , (Dialog.Result sel)=>{
                    Singleton<GlobalDataManager>.I.m_Player.StaminaRecovery(
                        (bool success) => {
                            if (success) {
                                // The retry resends the same sendParam, including its quest token.
                                // If recovery fails, FrontalCollider is cleared and no scene
                                // change follows.
                                RequestQuestGenerate( sendParam );
                            }
                            else {
                                // ロードUI終了
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            }
                        }
                    );
                } );
                break;
                
                /// 開放されていないクエストがリクエストされた
            case App.Network.Error.ERR_QUEST_NOT_OPEN:
                // Here the server error itself is the dialog message, and closing the dialog
                // returns to the area scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK , ret.Error, (Dialog.Result sel)=>{
                    ChangeOutGameScene( OutGameManager.Scene.Area );
                } );
                break;
                
                /// コストオーバー
                case App.Network.Error.ERR_QUEST_COST_OVER:
                    // Cost errors and weapon count errors both lead to the Inn scene once the
                    // dialog closes.
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK , "デッキコストがオーバーしています。\nデッキ再編成後にクエストを開始してください。" ,  (Dialog.Result sel)=>{
                        ChangeOutGameScene( OutGameManager.Scene.Inn );
                    } );       
                    break;
                
                /// 武器数オーバー
	            case App.Network.Error.ERR_QUEST_WEAPON_OVER:
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK , "武器所持数がオーバーしています。\n売却後にクエストを開始してください。" ,  (Dialog.Result sel)=>{
                        ChangeOutGameScene( OutGameManager.Scene.Inn );
                    } );       
	            break;
				
                /// 何かのエラー発生 
            default:
                // Any other error offers a retry. Yes repeats the same request, and any other
                // answer clears FrontalCollider and goes to the fatal scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo , ret.Error , (Dialog.Result sel)=>{
                if(sel==Dialog.Result.Yes){
                        RequestQuestGenerate( sendParam );
                    }else{
                        // ロードUI終了
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        ChangeFatal();
                    }
                } );
                break;
            }
        }
        ,string.Empty);
    }
}
