/*
 * Player launch state. Start plays the blast motion, disables the CharacterController and sets an
 * upward velocity of 5. Update applies gravity to the velocity and position by hand until the
 * player is falling, has spent more than 0.5 s in the state, and is at y 0 or below. At that point
 * it snaps to y 0 and plays stand-up, then calls Idle when that motion ends.
 */
using UnityEngine;

public class PlayerStateDamageUpper : CharacterStateDamageUpper
{
    private bool isStandUpState = false;

    public PlayerStateDamageUpper(Player p) : base(p)
    {
    }
    
    public override void Start()
    {
        Refer.WeaponType weapon = Refer.WeaponType.Glove;
        if(owner.EquipWeapon!=null)
        {
            weapon = owner.EquipWeapon.type;
        }
        Motion.CrossFadeDamageBlast(owner.animation, weapon, ref owner.currentAnimationName);
        owner.characterController.enabled = false;
        owner.ActingAction = Character.ActingActionMode.Normal;
        Velocity = Vector3.up * 5.0f;

        UserController uc = owner.controller as UserController;
        if (uc == null)
            return;
        // 攻撃をキャンセルされたので、以降の攻撃をすべて破棄  
        uc.NormalAttackIndex = 0;
        uc.IsInvokeNextRolling = false;
    }

    public override IState Update()
    {
        if (!isStandUpState)
        {
            // Simple per-frame integration; with the default gravity of -9.81, the upward 5 runs
            // out after about 0.5 s.
            Velocity += Physics.gravity * Singleton<TimeManager>.I.DeltaTime3D;
            owner.myTransform.position += Velocity * Singleton<TimeManager>.I.DeltaTime3D;

            if (Velocity.y < 0)
            {
                // 上昇しきった後の下降状態
                if (0 >= owner.myTransform.position.y && timer > 0.5f)
                {
                    Vector3 position = owner.myTransform.position;
                    position.y = 0.0f;
                    owner.myTransform.position = position;

                    owner.PlayMotionStandUp();
                    isStandUpState = true;
                }
            }
        }
        else if (!Motion.IsPlaying(owner.animation, owner.currentAnimationName))
        {
            owner.Idle(false);
        }

        timer += Singleton<TimeManager>.I.DeltaTime3D;

        return this;
    }
}
