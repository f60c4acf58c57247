/*
 * Passes when being in a co-op session, meaning a valid CoopManager singleton with IsCoop set,
 * matches equals; with no CoopManager, equals false passes.
 */
using UnityEngine;
using System;

namespace AISystem {
    // Answer whether the quest is coop
    [Serializable]
    [Category("Quest")]
    public class IsCoopQuest : BaseCondition {

        public bool equals;

        public IsCoopQuest() {}

        public override bool Validate() {
            bool mode = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

            return (mode == equals);
        }
    }
}
