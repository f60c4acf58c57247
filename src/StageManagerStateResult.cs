/*
 * Result state. Start swaps the jingle for title music and sends the quest result to the server.
 * On success it stores the returned player status, items, cards, weapons and decks, then builds
 * the result UI. The UI setup callback starts a fade-in; once the result screen has opened, a
 * color-out follows, and its completion clears the state. Exiting saves data, then changes to the
 * portal after clearing coop data in coop, or to the area otherwise. A failed request offers a
 * resend, or, after a second confirmation, a change to the fatal scene.
 */
using UnityEngine;

/// <summary>
/// リザルトステート
/// </summary>
public class StageManagerStateResult : StageManagerStateBase {
  /// <summary>
  /// ステップ
  /// </summary>
  private enum Step {
    Send,
    FadeIn,
    Main,
    FadeOut,
  }

  /// <summary>
  /// Starts at Send. The callbacks in Start set FadeIn, Main and FadeOut; Update only branches on
  /// the step and changes nothing.
  /// </summary>
  private Step step;

  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="sm">StageManager</param>
  public StageManagerStateResult(StageManager sm) : base(sm) { }

  public override int GetID() {
    return (int)STAGE_MANAGER_STATE_ID.RESULT;
  }

  public override void Start() {

    Singleton<SoundManager>.I.StopJingle();
    Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true);
	
    RequestQuestComplete((QuestCompleteModel ret) => {
      // リザルト
      GameObject resObj = Object.Instantiate(Resources.Load("UI/Prefabs/UI_Result")) as GameObject;
      resObj.transform.parent = Singleton<UIManager>.I.UIParent.transform;
      resObj.transform.localScale = Vector3.one;
      UI_Result result = resObj.GetComponent<UI_Result>();

      result.Setup(ret.result,
                   () => {
                     // アニメーション完了
                     result.Open(() => {
                       // リザルト表示完了
                       step = Step.FadeOut;

                       // The color-out shows a hint and calls OnCompleteFadeOut when it finishes.
                       var fadeinfo = new TransitionManager.TransitionInfo();
                       fadeinfo.isShowHint = true;
                       fadeinfo.onComplete = OnCompleteFadeOut;
                       // フェードアウト
                       Singleton<TransitionManager>.I.ColorOut(fadeinfo);
                     });
                     step = Step.FadeIn;
                     // リザルト表示してフェードイン
                     Singleton<TransitionManager>.I.FadeIn(0.0f, 1.0f, null, () => {
                       step = Step.Main;
                     });
                   });
    });
  }

  //キャラクター報酬付きサーバへ報酬問い合わせ
  private void RequestQuestComplete(System.Action<QuestCompleteModel> onComplete) {
    QuestCompleteSendParam param = new QuestCompleteSendParam(Singleton<InGameManager>.I.result);
    // The quest's qt from the generated data is sent along with the in-game result.
    param.qt = Singleton<InGameManager>.I.generate.qt;

    Singleton<NetworkManager>.I.Request<QuestCompleteSendParam, QuestCompleteModel>(   //サーバへの送受信として、送信に使用するクラスと受信データをなんに入れるかをクラス化してあります。 
      QuestCompleteModel.URL,
      param,
      delegate (QuestCompleteModel ret) {
        App.Network.Error e = ret.Error;
        if(e == App.Network.Error.None){
          // Server values replace the local player data wholesale, and RefreshDecks runs only
          // after the new decks are set.
          Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus.after;       //レスポンスデータで得た基本ステータス（インゲーム中のステータス）を入れる
          Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
          Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
          Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
          Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
          Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
          // The result UI is built through onComplete before achievements are unlocked.
          onComplete(ret);

          NetworkNative.unlockAchievements(ret.result.achievements);
        }else{
          // Yes calls Start again, which restarts the music and resends. No asks for confirmation:
          // a yes there goes to the fatal scene, and a no resends.
          Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
            if(sel == Dialog.Result.Yes) { //YES 再送信
              Start();
            }
            else{ //NO 確認ダイアログ
              Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION), (Dialog.Result s) => {
                if(s == Dialog.Result.Yes){ 
                  SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }else{         //再送信
                  Start();
                }
              });
            }
          });
        }
      },
      string.Empty
    );
        
  }

  public override IState Update() {
    // リザルトが表示されてユーザー操作待ち
    switch (step) {
      case Step.Send: break;
      case Step.FadeIn: break;
      case Step.Main: break;
      case Step.FadeOut: break;
    }
    return this;
  }

  /// <summary>
  /// フェードアウト完了
  /// </summary>
  public void OnCompleteFadeOut() {
    Singleton<SoundManager>.I.StopBGM(0.0f);
    // ステートを抜ける
    owner.StateContext.SetState(null);
  
    Singleton<TransitionManager>.I.FadeIn(0.0f, 1.0f, null);
  }
  
  /// <summary>
  /// 終了
  /// </summary>
  public override void OnExit(IState next) {
    // HP、ゲームオーバーカウント保存
    SaveData.Save();
    
    // In coop, the coop data is cleared before going to the portal; solo play returns to the area.
    if( Singleton<CoopManager>.I.IsCoop ){
      Singleton<CoopManager>.I.Clear();
      SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
    }else{
      SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
    }
  }
}
