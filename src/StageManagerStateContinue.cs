/*
 * Continue state: Start hides the virtual stick. Outside coop, the first update with a time scale
 * above zero asks the player whether to spend gold to continue. The dialog stops time, and its
 * callback restores time. A yes makes player 0 the local character again, brings them back and
 * switches to playing; a no switches to stage fail. In coop, the step moves to Dialog without the
 * dialog being opened here.
 */
using UnityEngine;

/// <summary>
/// コンティニュー
/// </summary>
public class StageManagerStateContinue : StageManagerStateBase {
  /// <summary>
  /// 更新のステップ
  /// </summary>
  enum Step {
    Wait,
    Dialog,
    FadeOut,
  }

  /// <summary>
  /// Starts at Wait, the enum default. Once it becomes Dialog, Update does nothing more, so the
  /// question is asked only once.
  /// </summary>
  private Step step;

  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="sm">StageManager</param>
  public StageManagerStateContinue(StageManager sm) : base(sm) {}

  public override void Start() {
    //バーチャルスティック非表示
    Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( false );
}

private void CallRootDialog(){
    step = Step.Dialog;
    const int playerId = 0;
    // The single-continue cost of the current quest fills the first placeholder of the question,
    // and the target text fills the second.
    int difGold = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.continueCostList.one;
    string target = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_TARGET);
    string message =string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_QUESTION), difGold, target);
    string confirmationMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION);
	
		Singleton<TimeManager>.I.StopTimeScale();
    
    // コンティニューするか否か
    Singleton<InGameManager>.I.ShowContinueWithConfirmationDialog(playerId, 
      message,
	  confirmationMessage,
      (bool ret) =>
      {
    	// Undoes the StopTimeScale call made before the dialog opened; it runs before either
    	// transition.
    	Singleton<TimeManager>.I.ResetTimeScaleFromStop();
    	
        if (ret) {
          // コンティニューする
          Singleton<CharacterManager>.I.myChara = Singleton<InGameManager>.I.players[playerId];
          Singleton<InGameManager>.I.AppearPlayer(playerId);
          owner.StateContext.SetState(new StageManagerStatePlaying(owner));
        } else {
          // コンティニューしない
          owner.StateContext.SetState(new StageManagerStateStageFail(owner));
        }
      });
	
}

  public override IState Update() {
    switch (step) {
      case Step.Wait:
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if( isCoop ){
          step = Step.Dialog;
        }else{
          // time scaleが0より大きければダイアログを表示
          if (Singleton<TimeManager>.I.TimeScale > 0.0f) {
            CallRootDialog();
          }
        }
        break;
      case Step.Dialog: break;
      case Step.FadeOut: break;
    }
    return this;
  }
}
