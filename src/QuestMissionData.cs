/*
 * Sub-mission states as the quest complete answer gives them (beforeStatus). A sub-mission whose
 * reward was already got counts as cleared in the quest list (QuestModel.Param.Status).
 */
public class QuestMissionData
{
	public static class MISSION_STATUS
	{
		public const int SUBMISSION_STATUS_GETTED = (int)QuestModel.Param.Status.ClearedHalfway;
	}
}
