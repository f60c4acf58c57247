/*
 * Shows the talk named by talkName with the stick hidden and input off. Update never leaves the
 * state, so the talk's close callback re-enables the sleep timeout and leaves it to OnTalkComplete
 * to move on.
 */
using System;

public class StageManagerStateTalking : StageManagerStateBase
{
	public Action OnTalkComplete;
	public string talkName = string.Empty;

	public StageManagerStateTalking(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return 4;
	}

	public override void Start()
	{
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
		Singleton<UIManager>.I.CommonUI.OpenTalk(talkName, owner.gameObject, delegate
		{
			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 15f);
			if (OnTalkComplete != null)
			{
				OnTalkComplete();
			}
		});
	}

	public override IState Update()
	{
		return this;
	}

	public override void OnExit(IState prev_state)
	{
	}

	public override bool IsInputEnable()
	{
		return false;
	}
}
