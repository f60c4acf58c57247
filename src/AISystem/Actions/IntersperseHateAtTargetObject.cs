/*
 * Makes every enemy with a controller add hate of 10 toward each alive defence target, then
 * finishes; with no enemies or targets, nothing is added.
 */
using System.Collections.Generic;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Stage")]
	public class IntersperseHateAtTargetObject : BaseAction
	{
		public IntersperseHateAtTargetObject()
		{
		}
		
		public override void OnEnter()
		{
			List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies();
			List<StageObject> aliveDefenceTargets = Singleton<StageManager>.I.GetAliveDefenceTargetObject();
			
			foreach( Character character in enemies )
			{
				foreach( StageObject stageObject in aliveDefenceTargets )
				{
					// Enemies without a controller are skipped for every target.
					if( character.controller != null )
					{
						character.AddHate( stageObject, 10.0f, 10.0f );
					}
				}
			}
			
			Finish();
		}
	}
}
