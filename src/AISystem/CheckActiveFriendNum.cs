/*
 * Counts the active friends reported by the CharacterManager singleton on every Validate and
 * compares that count with value.
 */
using UnityEngine;
using System;

namespace AISystem {
    // Answer whether the number of active friends are equal or not to the value.
    [Serializable]
    [Category("Quest")]
    public class CheckActiveFriendNum : BaseCondition {

        public IntComparer  comparer;
        public int          value;

        public override void OnEnter() {
        }

        public override bool Validate() {
            int active_friend_num = Singleton<CharacterManager>.I.GetActiveFriends().Count;

            switch(comparer) {
            case IntComparer.Equal:         return active_friend_num == value;
            // NotEqual is the negation of the equality test; with 2 friends and value 3, Equal
            // fails while NotEqual and Less pass.
            case IntComparer.NotEqual:      return false == (active_friend_num == value);
            case IntComparer.Greater:       return active_friend_num >  value;
            case IntComparer.Less:          return active_friend_num <  value;
            }

            // Other comparers give false.
            return false;
        }
    }
}
