/*
 * Resolves a Character in OnEnter from the owner or a named GameObject parameter, and Validate
 * compares its IsShoot flag with equals.
 */
using UnityEngine;
using System;

namespace AISystem {

    // Answer whether judged result of skill of character is true
    [Serializable]
    [Category("Character")]
    public class IsJudgedUseDefaultSkill : BaseCondition
    {
        [StoreParameter(false, "Owner", typeof(GameObjectParameter))]
        public string who;

        public bool equals = true;

        Character mTarget;

        public override void OnEnter()
        {
            GameObject mGameObject = null;

            if (who == "Owner" || String.IsNullOrEmpty(who))
                mGameObject = owner.gameObject;
            else
                mGameObject = ((GameObjectParameter)owner.GetParameter(who)).Value;

            if (mGameObject != null)
            {
                mTarget = mGameObject.GetComponent<Character>();
            }
        }

        public override bool Validate()
        {
            // A found Character passes when IsShoot matches equals; without one the flag counts as
            // false, so only equals false passes.
            if (mTarget != null)
                return mTarget.IsShoot == equals;

            return !equals;
        }
    }
}
