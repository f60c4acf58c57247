/*
 * Caches the Character of the owner or a named GameObject parameter in OnEnter, and Validate
 * compares whether its current state is CharacterStateIdle with equals.
 */
using UnityEngine;
using System;

namespace AISystem {

    // Answer whether the character is idle
    [Serializable]
    [Category("Character")]
    public class IsIdle : BaseCondition
    {
        [StoreParameter(false, "Owner", typeof(GameObjectParameter))]
        public string who;

        public bool equals = true;

        Character mTarget;

        public override void OnEnter()
        {
            GameObject a_target = who == "Owner" || String.IsNullOrEmpty(who) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
            mTarget = a_target.GetComponent<Character>();
        }

        public override bool Validate()
        {
            // The is test binds before ==, so this reads as (state is idle) == equals.
            return mTarget.StateContext.CurrentState is CharacterStateIdle == equals  ;
        }
    }
}
