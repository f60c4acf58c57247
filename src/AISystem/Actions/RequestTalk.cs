/*
 * Switches the stage manager into a talking state for the named talk set. When the talk completes,
 * its callback switches the stage back to a new playing state.
 */
using System;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Stage")]
	public class RequestTalk : BaseAction
	{
		public string talkName = string.Empty;

		public RequestTalk()
		{
		}
		
		public override void OnEnter()
		{
			// ステートを、会話中にする
			StageManagerStateTalking state = new StageManagerStateTalking( Singleton<StageManager>.I );
			
			// セリフセットを渡す
			state.talkName = talkName;
			
			// デリゲートを設定
			state.OnTalkComplete = delegate () { Singleton<StageManager>.I.StateContext.SetState( new StageManagerStatePlaying( Singleton<StageManager>.I ), false ); };
			Singleton<StageManager>.I.StateContext.SetState( state, true );
			
			// Finishes right away, so the action does not wait for the talk to end.
			Finish();
		}
	}
}
