/*
 * Compares the playingTimer of the InGameManager singleton with a threshold fixed once in OnEnter,
 * taken either from fixValue or from a named FloatParameter.
 */
using UnityEngine;
using System;

namespace AISystem {
    // Compare with current playing time.
    [Serializable]
    [Category("Quest")]
    public class CheckPlayingTime : BaseCondition {

        [StoreParameter(false, "FixValue", typeof(FloatParameter))]
        public string Value;

        public float  fixValue;

        public FloatComparer comparer;

        float mValue = 0.0f;

        public override void OnEnter() {
            // The name FixValue or an empty name selects fixValue; otherwise the parameter's value
            // at entry is used, so later changes to it are not seen until the node is entered
            // again.
            mValue = (Value == "FixValue" || String.IsNullOrEmpty(Value)) ? fixValue : ((FloatParameter)owner.GetParameter(Value)).Value;
        }

        public override bool Validate() {
            float playing_time = Singleton<InGameManager>.I.playingTimer;

            switch(comparer) {
            case FloatComparer.Greater:         return playing_time >  mValue;
            case FloatComparer.Less:            return playing_time <  mValue;
            case FloatComparer.GreaterEqual:    return playing_time >= mValue;
            case FloatComparer.LessEqual:       return playing_time <= mValue;
            }

            return false;
        }
    }
}
