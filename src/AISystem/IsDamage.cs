/*
 * Caches the Character of the owner or a named GameObject parameter in OnEnter, and Validate
 * reports whether that character is damaged.
 */
using UnityEngine;
using System;


namespace AISystem {

    // Answer whether the character is damaged
    [Serializable]
    [Category("Character")]
    public class IsDamage : BaseCondition
    {
        [StoreParameter(false, "Owner", typeof(GameObjectParameter))]
        public string who;

        Character mTarget;

        public override void OnEnter()
        {
            GameObject a_target = who == "Owner" || String.IsNullOrEmpty(who) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
            mTarget = a_target.GetComponent<Character>();
        }

        public override bool Validate()
        {
            if( null == mTarget )
                return false;

            // Either signal is enough: the current state being CharacterStateDamage or the
            // isDamage flag being set.
            return  mTarget.StateContext.CurrentState is CharacterStateDamage
                ||  mTarget.isDamage;
        }
    }
}
