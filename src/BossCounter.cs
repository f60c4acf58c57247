/*
 * Each frame, counts the enemies whose stage data marks them as a boss and who are not dead, and
 * writes that number to the label. When the enemy list is null, the label keeps its previous
 * value.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossCounter : MonoBehaviour
{
	[SerializeField] private UILabel label;
	// ボスの数
	void Start ()
	{
	}
	// Update is called once per frame
	void Update ()
	{
		int					alive				= 0;
		List<Character>		bosses				= Singleton<CharacterManager>.I.GetEnemies();
		if (bosses == null)
		{return;}

		foreach (Character iter in bosses)
		{
			if (!iter.stageEnemyData.data.IsBoss()){continue;}
			if (iter.IsDead()){continue;}
			alive++;
		}
		label.text = alive.ToString();
	}
}
