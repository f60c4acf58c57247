/*
 * Resolves a Character once in OnEnter, from the owner or a named GameObject parameter, and
 * Validate then compares its IsShoot flag with equals.
 */
using UnityEngine;
using System;

namespace AISystem {

    // Answer whether Attackable Default-Action-Skill of character is true
    [Serializable]
    [Category("Character")]
    public class IsAttackableDefaultActionSkill : BaseCondition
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
            if (mTarget != null)
                return mTarget.IsShoot == equals;

            // With no Character the flag is treated as false, so the check passes only when equals
            // is false.
            return !equals;
        }
    }
}
