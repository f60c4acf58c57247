/*
 * Player knockback state. Start cross-fades the weapon's blast motion (glove if nothing is
 * equipped), moves along the base Velocity, and cancels queued user attacks. Update stops movement
 * after 0.8 s and, after 1.6 s, plays stand-up if Hp is above 0. Once the motion finishes, it
 * grants 1.5 s without damage and calls Idle.
 */
using UnityEngine;

public class PlayerStateDamageBlast : CharacterStateDamageBlast
{
    private bool isStandUpState = false;
    private Player player;

    public PlayerStateDamageBlast(Player p) : base(p)
    {
        player = (Player)p;
    }
    
    public override void Start()
    {
        Refer.WeaponType weapon = Refer.WeaponType.Glove;
        if(owner.EquipWeapon!=null)
        {
            weapon = owner.EquipWeapon.type;
        }
        Motion.CrossFadeDamageBlast(owner.animation, weapon, ref owner.currentAnimationName);
        owner.ActingAction = Character.ActingActionMode.Normal;
        owner.MoveSpeed = Velocity.magnitude;
        // Dividing by the speed gives a unit direction, while MoveSpeed carries the magnitude.
        owner.MoveDirection = Velocity / owner.MoveSpeed;

        UserController uc = owner.controller as UserController;
        if (uc == null)
            return;
        // 攻撃をキャンセルされたので、以降の攻撃をすべて破棄 
        uc.ResetCharge();
        uc.NormalAttackIndex = 0;
        uc.IsInvokeNextRolling = false;
    }

    public override IState Update()
    {
        if (0.8f < timer)
        {
            owner.MoveSpeed = 0.0f;
        }

        if (1.6f < timer)
        {
            if (!isStandUpState)
            {
				if(owner.Hp>0)
				{
                	owner.PlayMotionStandUp();
				}
				// Set even when Hp is 0, so the finish check then waits on the current motion
				// without a stand-up.
				isStandUpState = true;
            }

            if ((isStandUpState) && (!Motion.IsPlaying(owner.animation, owner.currentAnimationName)))
            {
                player.SetNoDamage(1.5f);
                owner.Idle(false);
            }
        }

        timer += Singleton<TimeManager>.I.DeltaTime3D;

        return this;
    }
}
