/*
 * Holds one mission and routes its button's click, through UIButtonMessage, to OnClickMissionItem
 * on the given target.
 */
using UnityEngine;


public class UI_PortalMissionListItem : MonoBehaviour
{
	[SerializeField] UILabel		titleLabel;
	[SerializeField] UIButtonMessage	buttonMessage;

	public CoopQuestModel.Mission MissionData { get; private set; }

	public void Setup( CoopQuestModel.Mission mission, GameObject target = null )
	{
		// Kept so the click handler can read the mission back from this component.
		MissionData = mission;

		titleLabel.text		= mission.name;
		buttonMessage.target	= target;
		buttonMessage.functionName	= "OnClickMissionItem";
	}
}
