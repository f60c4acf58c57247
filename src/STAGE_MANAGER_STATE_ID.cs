/// <summary>
/// The ids that the StageManager states return from GetID (StageIn 2, Talking 4, StageClear 7 and
/// StageFail 8 return the numbers directly).
/// </summary>
public enum STAGE_MANAGER_STATE_ID
{
	FIRST_SETTING = 0,
	SETTING = 1,
	STAGEIN = 2,
	Playing = 3,
	TALKING = 4,
	STAGECHANGE = 5,
	CONTINUE = 6,
	STAGE_CLEAR = 7,
	STAGE_FAIL = 8,
	RESULT = 9,
}
