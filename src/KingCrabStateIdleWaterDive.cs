/*
 * Runs an idle loop for a Monster_2000 owner with gravity turned off. After 2 seconds in Idle, if
 * the target is more than 6 units away along x, the crab sinks 10 units, waits 0.5 seconds, then
 * rises at the target's x with its original y and z. Otherwise, or when there is no target, it
 * requests the tsunami jump skill instead. Start records the original position and marks the crab
 * as diving, and OnExit restores gravity. Every Update also sets the facing toward the target, or
 * to 180 degrees around y when there is no target.
 */
using UnityEngine;

/// <summary>
/// #703 #706
/// 待機演出中
/// </summary>
public class KingCrabStateIdleWaterDive : CharacterState
{
    private enum Step
    {
        Idle,
        Dive,
        Diving,
        Appear,
    }

    /// <summary>
    /// Neither step nor timer is reset in Start; both begin at Idle and zero from construction.
    /// </summary>
    Step step;
    /// <summary>
    /// Captured in Start. Its y and z are used on every resurfacing, and its x is used when there
    /// is no target.
    /// </summary>
    Vector3 defaultPos;
    float timer;
    Vector3 startPos;
    Vector3 endPos;

	private Monster_2000 kcrab;
	
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public KingCrabStateIdleWaterDive(Character p) : base(p) { }
	
	/// <summary>
	/// ID取得。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)Tag.IdleWaterDive;
	}
	
	/// <summary>
	/// 開始時に呼び出し。
	/// </summary>
	public override void Start()
	{
        owner.IsGravity = false;
		owner.PlayMotionIdle();
		kcrab = (Monster_2000)owner;
		kcrab.IsDiving = true;
        defaultPos = owner.myTransform.position;

	}

	/// <summary>
	/// 更新。
	/// </summary>
	/// <returns>遷移先ステート。</returns>
	public override IState Update()
	{
        timer += Singleton<TimeManager>.I.DeltaTime3D;

		switch (step)
		{
			case Step.Idle:
				
                // After 2 seconds the skill is requested on every Update until the state changes,
                // because the timer is not reset on that path.
                if(timer > 2)
                {
                    if (owner.TargetObject != null)
                    {

                        // Only the x distance matters. A target at x 10 with the crab at x 3 gives
                        // 7 > 6, so the crab dives.
                        if (Mathf.Abs(owner.TargetObject.myTransform.position.x - owner.myTransform.position.x) > 6f)
                        {
                            step = Step.Dive;

                            startPos = owner.myTransform.position;
                            endPos = owner.myTransform.position + Vector3.up * -10f;

                            timer = 0;
                        }
                        else
                        {
                            kcrab.Skill(Monster_2000.TunamiJumpSkillId);
                        }                       
                    }
                    else
                    {
                        kcrab.Skill(Monster_2000.TunamiJumpSkillId);
                    }
                    
                }
               
				break;
            case Step.Dive:

                if (timer < 1f)
                {

                    // Ease-in: t = 1 - cos(timer · 90°). At timer 0.5, t is about 0.29, and t
                    // reaches 1 at timer 1, so the descent speeds up.
                    float t = 1 - Mathf.Cos((timer / 1f) * 90 * Mathf.Deg2Rad);

                    owner.myTransform.position = Vector3.Lerp(startPos, endPos, t);

                }
                else
                {
                    timer = 0f;
                    step = Step.Diving;
                }

                break;

            case Step.Diving:

                if(timer >= 0.5f)
                {
                    timer = 0f;
                    step = Step.Appear;
                    // If the target is gone while the crab is submerged, it resurfaces at its
                    // original x.
                    float appearX = owner.TargetObject != null ? owner.TargetObject.myTransform.position.x : defaultPos.x;
                    endPos = new Vector3(appearX, defaultPos.y, defaultPos.z);
                    startPos = endPos + Vector3.up * -10f;

                    owner.myTransform.position = startPos;

                    // The effect appears at the surfacing point as the crab is placed 10 units
                    // below it.
                    Singleton<EffectManager>.I.Create(172, endPos, Quaternion.identity);
                }

                break;
            case Step.Appear:
                if(timer < 0.5f)
                {

                    // Ease-out: t = sin(timer / 0.5 · 90°). At timer 0.25, t is about 0.71, so the
                    // rise slows near the top.
                    float t = Mathf.Sin((timer / 0.5f) * 90 * Mathf.Deg2Rad);

                    owner.myTransform.position = Vector3.Lerp(startPos, endPos, t);

                }
                else
                {
                    // Sets the crab exactly at endPos, since the last eased frame can stop short.
                    owner.myTransform.position = endPos;
                    timer = 0;
                    step = Step.Idle;

                }
                break;
        }

        if (owner.TargetObject != null)
        {
            owner.TargetRotate = Util.LookRotation(owner.TargetObject.myTransform.position - owner.myTransform.position);
        }
        else
        {
            // Without a target, the crab faces 180 degrees around y.
            owner.TargetRotate = Quaternion.Euler(0f, 180f, 0f);
        }
       
       

		return this;
	}
	
	/// <summary>
	/// 終了の際に呼び出し。
	/// </summary>
	/// <param name="next_state">次のステート。</param>
	public override void OnExit(IState next_state)
	{
        owner.IsGravity = true;
	}
}
