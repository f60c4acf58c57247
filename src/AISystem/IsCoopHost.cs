/*
 * Checks the CoopManager singleton: outside a co-op session it always fails, whatever equals is.
 */
using UnityEngine;
using System;

namespace AISystem {
    // Answer whether the player is the host of coop or not
    [Serializable]
    [Category("Quest")]
    public class IsCoopHost : BaseCondition {

        public bool equals;

        public IsCoopHost() {}

        public override bool Validate() {
            bool mode = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

            // The IsValid test comes first, so a missing CoopManager fails rather than being
            // accessed.
            if(!mode)
                return false;

            // owner 속성과 입력된 파라미터가 같은 값을 가지는가?
            // equals가 true이면 host인가?
            return (Singleton<CoopManager>.I.IsRoomOwner() == equals);
        }
    }
}
