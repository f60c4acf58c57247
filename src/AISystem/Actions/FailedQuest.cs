/*
 * Marks the current quest as failed through the in-game manager, then finishes in the same call.
 */
using System;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Quest")]
	public class FailedQuest : BaseAction
	{
		public FailedQuest()
		{
		}
		
		public override void OnEnter()
		{
			// クエストを失敗にする
			Singleton<InGameManager>.I.FailedQuest();
			
			Finish();
		}
	}
}
