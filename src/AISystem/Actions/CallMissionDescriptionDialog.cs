/*
 * Opens the mission description dialog through the in-game manager, passing the continue flag,
 * then finishes immediately without waiting for the dialog.
 */
using System;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Quest")]
	public class CallMissionDescriptionDialog : BaseAction
	{
		public bool isContinueEnable = true;

		public CallMissionDescriptionDialog()
		{
		}
		
		public override void OnEnter()
		{
			// 概要図ダイアログを呼び出す
			Singleton<InGameManager>.I.CallDescriptionDialog( isContinueEnable );
			
			Finish();
		}
	}
}
