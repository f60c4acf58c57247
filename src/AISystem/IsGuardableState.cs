/*
 * Caches the Character of the owner or a named GameObject parameter in OnEnter, and Validate sorts
 * its current state into a guard-capable group. With equals true the check passes for idle, both
 * move states, caution idle and guard; with equals false it passes only for the guard state
 * itself.
 */
using UnityEngine;
using System;

namespace AISystem {

    // Answer whether the character is guardable-state (= Idle, MoveTo, StickyGuard)
    [Serializable]
    [Category("Character")]
    public class IsGuardableState : BaseCondition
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
            // Example: a character in CharacterStateGuard passes with either setting of equals,
            // while one in CharacterStateIdle passes only when equals is true.
            if( equals )
            {
                if( mTarget.StateContext.CurrentState is CharacterStateIdle
                    || mTarget.StateContext.CurrentState is CharacterStateMoveToTarget
                    || mTarget.StateContext.CurrentState is CharacterStateMoveToPos
                    || mTarget.StateContext.CurrentState is MonsterStateCautionIdle
                    || mTarget.StateContext.CurrentState is CharacterStateGuard )
                {
                    return true;
                }
            }
            else
            {
                // These four states are matched only so they fall through to the false result; any
                // state outside all five also returns false.
                if( mTarget.StateContext.CurrentState is CharacterStateIdle
                    || mTarget.StateContext.CurrentState is CharacterStateMoveToTarget
                    || mTarget.StateContext.CurrentState is CharacterStateMoveToPos
                    || mTarget.StateContext.CurrentState is MonsterStateCautionIdle )
                {
                }
                else if( mTarget.StateContext.CurrentState is CharacterStateGuard )
                {
                    return true;
                }
            }

            return false;
        }
    }
}
