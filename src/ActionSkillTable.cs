/*
 * The action skills of the running quest, by skill id, set up from the generated quest like
 * AttackTable. A skill is a row of attacks played one after another (attackIds, keys of
 * AttackTable.Datas) with its cost, reach and flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionSkillTable {

	// スキル情報
	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();

	public class Data {
		public int skillId;
		public string skillName = string.Empty;
		public Refer.ActionSkillCategory category;
		public int sp;				// 消費SP
		public float range;			// 攻撃可能距離
		public float recast;		// 再使用までの時間
		public bool isCancelable;
		public bool isSuperArmor;
		public bool isInvincible;
		public List<int> attackIds = new List<int>();

		/// <summary>
		/// The hundreds digit 2 marks an action skill (as Character.IsActionSkill); the others are
		/// normal attacks and moves.
		/// </summary>
		public bool IsActionSkill() {
			return skillId / 100 % 10 == 2;
		}
	}

	public static void Setup(QuestGenerateModel.Param quest) {
		Datas.Clear();

		foreach (QuestGenerateModel.ActonSkill s in quest.actionSkills) {
			Data data = new Data();
			data.skillId = s.skillId;
			data.skillName = s.name;
			data.category = (Refer.ActionSkillCategory)s.category;
			data.sp = s.sp;
			data.range = s.range;
			data.recast = s.recast;
			data.isCancelable = s.cancel != 0;
			data.isSuperArmor = s.superArmor != 0;
			data.isInvincible = s.invincible != 0;
			// 攻撃IDは0なら未使用
			foreach (int atkId in new int[] { s.atkId1, s.atkId2, s.atkId3, s.atkId4, s.atkId5 }) {
				if (atkId > 0) {
					data.attackIds.Add(atkId);
				}
			}
			Datas[data.skillId] = data;
		}
	}
}
