/*
 * Resolves a target and a skill id the same way as the generic skill action. It plays the skill
 * only when the target's Character is a Player; any other character is skipped without error.
 */
using UnityEngine;
using AISystem;


namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Character")]
	public class PlayPlayerActionSkill : BaseAction {

		[StoreParameter(false, "Owner", typeof(GameObjectParameter))]
		public string target = "";
		[StoreParameter(false, "Value", typeof(IntParameter))]
		public string actionSkillId = "";
		public int value = 0;
		
		public PlayPlayerActionSkill ()
			: base ()
		{
		}
		
		public override void OnEnter ()
		{		
			// An empty name or "Owner" targets the owner; an empty name or "Value" uses the value
			// field.
			GameObject gameObj = target == "Owner" || string.IsNullOrEmpty(target) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(target)).Value;
			int id = actionSkillId == "Value" || string.IsNullOrEmpty(actionSkillId) ? value : ((IntParameter)owner.GetParameter(actionSkillId)).Value;
			Character character = (Character)gameObj.GetComponent(typeof(Character));
			if(character != null) {
				// The as-cast yields null for non-Player characters, so they get no skill.
				Player player = character as Player;
				if(player != null) {
					player.PlaySkill(id);
				}
			}
			Finish ();
		}
	}
}
