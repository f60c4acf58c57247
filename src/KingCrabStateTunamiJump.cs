/*
 * Moves a Monster_2000 owner along one of two jumps, chosen by isDive before Start. The dive jump
 * moves it from its position to 2.4 below stage event 0, keeping its own x, while easing its
 * rotation to 180 degrees around y. On arrival it calls PlayTunamiBack and switches to the stealth
 * shader. The return jump moves it toward the target, offset 0.2 on z, or to enemy spawn point 0.
 * On landing it shakes the camera, restores the outline shader and creates an attack box. Each
 * arrival action runs only when IsDiving holds the matching value, and both jumps idle once the
 * animation has stopped.
 */
using UnityEngine;

/// <summary>
/// #703
/// ダッシュ
/// </summary>
public class KingCrabStateTunamiJump : CharacterState
{
    private enum Step
    {
        Jump,
        ReturnJump
    }

    Step step;

    /// <summary>
    /// Set by the caller before Start. True selects the Jump step, false selects ReturnJump.
    /// </summary>
    public bool isDive;

    Vector3 startPos;
    Vector3 endPos;
    Quaternion startRotate;
    /// <summary>
    /// Not reset in Start; it counts from zero only from construction.
    /// </summary>
    float timer;
    /// <summary>
    /// Lerp duration set by the caller. With moveTime 0.5, at timer 0.25 the crab is halfway.
    /// </summary>
    public float moveTime;
    private Monster_2000 kcrab;

    
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public KingCrabStateTunamiJump(Character p) : base(p) { }

	/// <summary>
	/// ID取得。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)Tag.TunamiJump;
	}

	/// <summary>
	/// 開始時に呼び出し。
	/// </summary>
	public override void Start()
	{
        kcrab = (Monster_2000)owner;
        
        if (isDive)
        {
            
            // Gravity is turned off for the dive. Only the ReturnJump path turns it back on.
            owner.IsGravity = false;

            step = Step.Jump;

            startPos = owner.myTransform.position;
            endPos = Singleton<StageManager>.I.GetEvent(0).myTransform.position + Vector3.up * -2.4f;
            // With x copied from the start, the dive moves only in y and z.
            endPos.x = startPos.x;
        }
        else
        {

            step = Step.ReturnJump;

            startPos = owner.myTransform.position;
            if (owner.TargetObject)
            {
                // Lands 0.2 units past the target along z.
                endPos = owner.TargetObject.myTransform.position + new Vector3(0f, 0f, 0.2f);
            }
            else
            {
                endPos = Singleton<StageManager>.I.GetEnemySpawnPoint(0).myTransform.position;
            }
        }

        // AlwaysAnimate keeps the animation running even when the crab is not rendered. OnExit
        // restores BasedOnRenderers.
        owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;

        startRotate = owner.myTransform.rotation;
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
            case Step.Jump:
                
                if (timer <= moveTime)
                {
                    kcrab.myTransform.position = Vector3.Lerp(startPos, endPos, timer/ moveTime);
                    // The rotation eases from the rotation captured in Start to 180 degrees around
                    // y.
                    kcrab.TargetRotate = Quaternion.Lerp(startRotate, Quaternion.Euler(0f, 180f, 0f), timer / moveTime);
                }
                else
                {
                    // The arrival actions run only while IsDiving is false. Setting it true below
                    // limits later frames to waiting for the animation.
                    if (!kcrab.IsDiving)
                    {
                        kcrab.PlayTunamiBack();
                        kcrab.baseMaterial.shader = Singleton<CharacterManager>.I.stealthShader;

                        kcrab.myTransform.position = endPos;
                        kcrab.TargetRotate = Quaternion.Euler(0f, 180f, 0f);
                    }

                    kcrab.IsDiving = true;

                    // Idle is requested only once the animation has stopped, so the crab stays at
                    // endPos until then.
                    if (!kcrab.animation.isPlaying)
                    {
                        kcrab.Idle(false);
                        return this;
                    }
                }              

                break;

            case Step.ReturnJump:

                if (timer < moveTime)
                {
                    kcrab.myTransform.position = Vector3.Lerp(startPos, endPos, timer / moveTime);
                }
                else
                {
                    // The landing effects run only while IsDiving is true. Clearing it afterwards
                    // limits later frames to the animation wait.
                    if (kcrab.IsDiving)
                    {
                        Singleton<StageManager>.I.mainCamera.Shake(new Vector3(0f, 0.3f, 0f), 0.5f, true);
                        kcrab.myTransform.position = endPos;
                        kcrab.baseMaterial.shader = Singleton<CharacterManager>.I.outlineShader;

                        // Creates a 6.2 by 1 by 6.2 attack box offset 0.5 up from the crab, using
                        // the owner's currentAttack.
                        AttackCollision.CreateAttackBoxCollision(kcrab, kcrab.gameObject, owner.currentAttack, 0, new Vector3(0f, 0.5f, 0f), new Vector3(6.2f, 1f, 6.2f), string.Empty, 0.1f);


                    }

                    kcrab.IsDiving = false;


                    if (!kcrab.animation.isPlaying)
                    {
                        // Gravity is restored only here, just before the return jump idles.
                        kcrab.IsGravity = true;
                        kcrab.Idle(false);
                    }
                }

                break;
        }


		return this;
	}

	/// <summary>
	/// 終了時に呼び出し。
	/// </summary>
	/// <param name="next_state">次のステート。</param>
	public override void OnExit(IState next_state)
	{
        // Puts back the default culling changed in Start.
        owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}
}
