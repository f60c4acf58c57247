/*
 * Sets up a bare test scene on start: it initializes the character manager and field camera,
 * spawns one enemy monster with 100 HP at (2, 0, 2), then requests placement, projectile,
 * environment and effect data. Update does nothing.
 */
using UnityEngine;

public class ActionEditor : MonoBehaviour
{
	private void Start()
	{
		Singleton<CharacterManager>.I.Init();
		FieldCamera component = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		component.Init(null, 45f, 45f, 6.5f, 3f, 10f, Vector3.zero);
		InGameManager.Enemy enemy = new InGameManager.Enemy(new QuestGenerateModel.Stage.EnemyParam(), new QuestGenerateModel.Stage.Enemy());
		QuestGenerateModel.Stage.EnemyParam param = enemy.param;
		// The chained assignment sets the quest data's hp and maxHp to 100, then copies the same
		// 100 into the enemy param.
		int num2 = (enemy.questData.hp = (enemy.questData.maxHp = 100));
		param.hp = num2;
		Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(enemy, new Vector3(2f, 0f, 2f), Quaternion.identity);
		Singleton<GlobalDataManager>.I.LoadPlacementObjectDataRequest(null);
		Singleton<GlobalDataManager>.I.LoadProjectileWeaponDataRequest(null);
		Singleton<GlobalDataManager>.I.LoadStageEnvironmentDataRequest(null);
		Singleton<EffectManager>.I.LoadRequest();
	}

	private void Update()
	{
	}
}
