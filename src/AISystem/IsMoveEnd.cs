/*
 * Caches the Character of the owner or a named GameObject parameter in OnEnter, and Validate
 * compares its IsMoveEnd flag with equals on every call.
 */
using UnityEngine;
using System;

namespace AISystem {

    // Answer whether the character has finished moving
    [Serializable]
    [Category("Character")]
    public class IsMoveEnd : BaseCondition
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
            // mTarget must have been set by OnEnter before this runs.
            return mTarget.IsMoveEnd == equals;
        }
    }
}
