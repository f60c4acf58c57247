/*
 * Resolves a Character in OnEnter from the owner or a named GameObject parameter, and Validate
 * compares its IsShoot flag with equals.
 */
using UnityEngine;
using System;

namespace AISystem {

    // Answer whether the character is shooting
    [Serializable]
    [Category("Character")]
    public class IsShoot : BaseCondition
    {
        [StoreParameter(false, "Owner", typeof(GameObjectParameter))]
        public string who;

        public bool equals = true;

        Character mTarget;

        public override void OnEnter()
        {
            GameObject mGameObject = null;

            if ( who == "Owner" || String.IsNullOrEmpty(who) )
                mGameObject = owner.gameObject;
            else
                mGameObject = ((GameObjectParameter)owner.GetParameter(who)).Value;

            // A parameter holding no object skips the lookup and leaves mTarget as it was.
            if (mGameObject != null)
            {
                mTarget = mGameObject.GetComponent<Character>();
            }
        }

        public override bool Validate()
        {
            if (mTarget != null)
                return mTarget.IsShoot == equals;

            // With no Character, only equals false passes.
            return !equals;
        }
    }
}
