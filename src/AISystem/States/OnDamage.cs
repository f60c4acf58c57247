/*
 * Decides whether a hit matches five per-flag conditions and, on entry, starts every outgoing
 * transition. CompareDamage passes only when every flag check passes, stopping at the first one
 * that fails.
 */
using System;
using AISystem.Action;
using UnityEngine;

namespace AISystem.States
{
    [Serializable, CanCreate(true)]
    public class OnDamage : BaseTrigger
    {
        public CheckBool isProjectileWeapon;
        public CheckBool isBow;
        public CheckBool isCritical;
        public CheckBool isBackAttack;
        public CheckBool isGuard;

        public bool CompareDamage(DamageData damage)
        {
            if(!Check(isProjectileWeapon, damage.IsProjectileWeapon))
                return false;
            if(!Check(isBow, damage.IsBow))
                return false;
            if (!Check(isCritical, damage.IsCritical))
                return false;
            if (!Check(isBackAttack, damage.IsBackAttack))
                return false;
            if (!Check(isGuard, damage.IsGuard))
                return false;

            return true;
        }

        private bool Check(CheckBool c, bool t)
        {
            // Ignore passes any hit, False passes only when the flag is unset, and any other value
            // needs it set; for example, isGuard set to False with a guarded hit returns false.
            return c == CheckBool.Ignore ? true : (c == CheckBool.False ? !t : t);
        }

        public override void OnEnter()
        {
            // Every transition is entered, in list order.
            foreach (var transition in transitions)
                transition.DoEnter();
        }
    }
}
