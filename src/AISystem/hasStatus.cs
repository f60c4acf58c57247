/*
 * Resolves a Character in OnEnter from the owner or a named GameObject parameter, and Validate
 * checks whether GetStatus returns an entry for the chosen Refer.Status.
 */
using UnityEngine;
using System;

namespace AISystem {

    // Answer whether the Game Object has Status
    [Serializable]
    [Category("Character")]
    public class hasStatus : BaseCondition
    {
        [StoreParameter(false, "Owner", typeof(GameObjectParameter))]
        public string who;

        public Refer.Status     status;
        public bool             invert_logic = false;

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
            {
                // Any non-null result counts as having the status; invert_logic flips that, so the
                // check then passes when the status is absent.
                bool has = mTarget.GetStatus( status ) != null;
                return  invert_logic ? !has : has;
            }

            // A missing Character fails even with invert_logic set.
            return false;
        }
    }
}
