/*
 * Caches the owner's Character, or one from a named GameObject parameter, in OnEnter, and Validate
 * compares being in CharacterStateDown with equals.
 */
using UnityEngine;
using System;

namespace AISystem {

    // Answer whether the character is down-state
    [Serializable]
    [Category("Character")]
    public class IsDown : BaseCondition
    {
        [StoreParameter(false, "Owner", typeof(GameObjectParameter))]
        public string who;

        public bool equals = false;

        Character mTarget;

        public override void OnEnter()
        {
            GameObject a_target = who == "Owner" || String.IsNullOrEmpty(who) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
            mTarget = a_target.GetComponent<Character>();
        }

        public override bool Validate()
        {
            // The is test binds before ==, so this reads as (state is down) == equals; with the
            // default equals of false it passes when the character is not down.
            return mTarget.StateContext.CurrentState is CharacterStateDown == equals;
        }
    }
}
