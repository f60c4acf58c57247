/*
 * Idle state for a FriendAIController whose Update returns itself every call, so it never switches
 * state.
 */
using UnityEngine;


public class FriendAIStateIdle : StateBase<FriendAIController>
{
	private enum Step
	{
		Idle=0,
		ChangeMove,		// 移動モード変更中
		Max,
	}
	
	public FriendAIStateIdle(FriendAIController faic) : base(faic)
	{
	}
	
	public override void Start()
	{
	}
	
	public override IState Update()
	{
		return this;
	}
}
