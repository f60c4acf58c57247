/*
 * Triggers a numbered skill on a Character. The target object and the skill id each come from
 * either an inspector default or a named parameter, and the action finishes at once.
 */
using UnityEngine;
using AISystem;


namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Character")]
	public class PlayActionSkill : BaseAction {

		[StoreParameter(false, "Owner", typeof(GameObjectParameter))]
		public string target = "";
		[StoreParameter(false, "Value", typeof(IntParameter))]
		public string actionSkillId = "";
		public int value = 0;
		
		public PlayActionSkill ()
			: base ()
		{

		}
		
		public override void OnEnter ()
		{
			// An empty name or "Owner" means the owner itself; any other name is read as a
			// GameObject parameter.
			GameObject gameObj = target == "Owner" || string.IsNullOrEmpty(target) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(target)).Value;
			// An empty name or "Value" uses the value field below.
			int id = actionSkillId == "Value" || string.IsNullOrEmpty(actionSkillId) ? value : ((IntParameter)owner.GetParameter(actionSkillId)).Value;
			Character character = (Character)gameObj.GetComponent(typeof(Character));
			if(character != null) {
				character.Skill(id);
			}
			Finish ();
		}
	}
}
