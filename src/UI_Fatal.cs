/*
 * Shows a fatal-error screen. It closes the menus and common UI and replaces the current world,
 * area, location, quest and generated-quest data with new empty params. After one second it opens
 * an OK dialog that soft-resets the game.
 */
using UnityEngine;
using System.Collections;

public class UI_Fatal : UIController {
	override public void Open( System.Action<bool> onComplete )
	{
		if( OutGameManager.I.Menu != null ) {
			OutGameManager.I.Menu.CloseAll();
		}
		UIManager.I.CommonUI.CloseAll ();
		// リセット
		GlobalDataManager.I.m_CurrentWorld = new WorldModel.Param();
		GlobalDataManager.I.m_CurrentArea = new AreaModel.Param();
		GlobalDataManager.I.m_CurrentLocation = new LocationModel.Param();
		GlobalDataManager.I.m_CurrentQuest = new QuestModel.Param();
		GlobalDataManager.I.m_CurrentGeneratedQuest = new QuestGenerateModel.Param();
		// onComplete runs right after the coroutine starts, before the dialog appears.
		StartCoroutine (ShowDialog (1.0f));
		
		if( onComplete != null ) {
			onComplete( true );
		}		
	}
	
	IEnumerator ShowDialog( float delaySec )
	{
		yield return new WaitForSeconds( delaySec );
		
		UIManager.I.CommonUI.FrontalCollider = false;
		UIManager.I.CommonUI.OpenDialog( Dialog.Type.OK, "Fatal Error!\nreturn to title menu.", 
			(sel) =>
			{
				// Title
				GlobalDataManager.I.SoftReset();
			}
		);
	}
}
