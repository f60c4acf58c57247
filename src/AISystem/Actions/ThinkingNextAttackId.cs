/*
 * Chooses the owner Player's next attack id and writes it into a named int parameter for later
 * actions to read. The card's first action skill is considered only if it is in ActionSkillTable
 * and its sp cost is affordable. Otherwise, or when a weighted roll favours it, the normal attack
 * id for index 0 is written instead.
 */
using UnityEngine;
using AISystem;


namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Character")]
	public class ThinkingNextAttackId : BaseAction {
		
		[StoreParameter(true, typeof(IntParameter))]
		public string outputIntParameter;

		public ThinkingNextAttackId ()
			: base ()
		{
		}
		
		public override void OnEnter ()
		{
			// A missing parameter, a wrong parameter type, or a non-Player owner leaves the output
			// unchanged.
			NamedParameter param = owner.GetParameter(outputIntParameter);
			if(param == null) {
				Finish ();
				return;
			}
			IntParameter output = param as IntParameter;
			if(output == null) {
				Finish ();
				return;
			}

			GameObject gameObj = owner.gameObject;
			Character character = gameObj.GetComponent<Character>();
			if(character == null) {
				Finish ();
				return;
			}

			Player player = character as Player;
			if(player == null) {
				Finish ();
				return;
			}

			int curSkillId = 0;
			if (player.unit != null && player.unit.Card != null) {
				curSkillId = player.unit.Card.asId1;
			}

			// An id of 0 means the card offers no skill.
			if(curSkillId == 0) {
				SetupNormalAttack(output, player.GetNormalAttackSkillId(0));
				Finish ();
				return;
			}
				
			if(!ActionSkillTable.Datas.ContainsKey(curSkillId)) {
				SetupNormalAttack(output, player.GetNormalAttackSkillId(0));
				Finish();
				return;
			}

			ActionSkillTable.Data curSkill = ActionSkillTable.Datas[curSkillId];
			int curSkillAPCost = curSkill.sp;

			int curAP = player.Sp;
			int curMaxAP = player.MaxSp;
				
			if(curAP < curSkillAPCost) {
				SetupNormalAttack(output, player.GetNormalAttackSkillId(0));
				Finish();
				return;
			}
				
			// Energy left after paying the cost, as a share of the maximum: sp 80, cost 20 and max
			// 100 give 0.6, which counts as high.
			float curAPRate = (float)(curAP - curSkillAPCost) / (float)curMaxAP;
			float curHpRate = (float)player.Hp / (float)player.MaxHp;
			// Skill chance: always if energy is high and hp is below 30%; 50% if energy is high
			// and hp is fine, or if both are low; 30% otherwise.
			if(curAPRate > 0.5f) {
				if(curHpRate < 0.3f) {
					SetupSkill(output, curSkill.skillId);
				} else {
					// The integer Range excludes 100, so rand falls in 0..99 and rand < 50 is
					// exactly half.
					int rand = UnityEngine.Random.Range(0, 100);
					if(rand < 50) {
						SetupSkill(output, curSkill.skillId);
					} else {
						SetupNormalAttack(output, player.GetNormalAttackSkillId(0));
					}
				}
			} else {
				if(curHpRate < 0.3f) {
					int rand = UnityEngine.Random.Range(0, 100);
					if(rand < 50) {
						SetupSkill(output, curSkill.skillId);
					} else {
						SetupNormalAttack(output, player.GetNormalAttackSkillId(0));
					}
				} else {
					int rand = UnityEngine.Random.Range(0, 100);
					if(rand < 30) {
						SetupSkill(output, curSkill.skillId);
					} else {
						SetupNormalAttack(output, player.GetNormalAttackSkillId(0));
					}
				}
			}
			Finish();
		}
			
		/// <summary>
		/// Both helpers write the id the same way; the name of the one called shows which branch
		/// chose it.
		/// </summary>
		private void SetupSkill(IntParameter param, int skillId)
		{
			param.Value = skillId;
		}
			
		private void SetupNormalAttack(IntParameter param, int skillId)
		{
			param.Value = skillId;
		}
	}
}
