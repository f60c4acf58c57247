/*
 * Asks the CharacterManager singleton whether its helper is dead and compares that with equals;
 * without a valid CharacterManager the check always fails.
 */
using UnityEngine;
using System;

namespace AISystem {
    // Answer whether the helper is dead or not
    [Serializable]
    [Category("Quest")]
    public class IsHelperDead : BaseCondition {

        public bool equals;

        public IsHelperDead() {}

        public override bool Validate() {
            if( false == Singleton<CharacterManager>.IsValid() )
                return false;

            return (Singleton<CharacterManager>.I.helper.IsDead() == equals);
        }
    }
}
