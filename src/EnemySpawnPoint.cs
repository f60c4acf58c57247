using UnityEngine;

/// <summary>
/// A point of the stage where an enemy appears: the stage's enemies name it by spawn id.
/// </summary>
public class EnemySpawnPoint : StageEvent
{
	[System.Serializable]
	public class SaveData : StageEvent.SaveData
	{
		// 出現する敵の出現ID
		public int spawnId = -1;
	}

	/// <summary>
	/// 出現する敵の出現ID
	/// </summary>
	public int spawnId = -1;

	/// <summary>
	/// Pops the enemy here, facing the way the point faces.
	/// </summary>
	public Character PopEnemy(InGameManager.Enemy data)
	{
		return Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(data, myTransform.position, myTransform.rotation);
	}
}
