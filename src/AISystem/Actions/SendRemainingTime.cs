/*
 * Reads a float parameter from the owner and shows it as the remaining time, together with the
 * stage's current time, then finishes in the same frame.
 */
namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Quest")]
	public class SendRemainingTime : BaseAction
	{
		[StoreParameter(true, typeof(FloatParameter))]
		public string Value;
		
		public SendRemainingTime()
		{
		}
		
		public override void OnEnter()
		{
			// Stays -1 when no parameter name is set or the owner has no parameter by that name.
			float seconds = -1f;
			if( string.IsNullOrEmpty( Value ) == false)
			{
				NamedParameter time = owner.GetParameter( Value );
				// The cast assumes the stored parameter is a FloatParameter.
				if( time != null ) seconds = (( FloatParameter )time).Value;
			}
			
			// シーン遷移中は、余計な処理を行いたくないので
			// InGameManager が有効でない時は何もしない
			if( ! Singleton<InGameManager>.IsValid() )
			{
				Finish();
				return;
			}
			
			
			// シナリオに登録されている、残り時間を表示
			Singleton<InGameManager>.I.DrawRemainingTime( Singleton<StageManager>.I.GetNowTime(), seconds );
			
			Finish();
		}
	}
}
