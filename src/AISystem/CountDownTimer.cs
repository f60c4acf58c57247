/*
 * Compares the owner's timer stored under valueName with value using the chosen comparer, read
 * from owner.timers on every Validate.
 */
using UnityEngine;
using System;

namespace AISystem {

    [Serializable]
    [Category("Misc")]
    public class CountDownTimer : BaseCondition
    {
        public string valueName;
        public FloatComparer comparer;
        public float value;

        public override bool Validate()
        {
            if (owner.timers.ContainsKey(valueName))
            {
                switch (comparer)
                {
                    case FloatComparer.Greater:
                        return owner.timers[valueName] > value;
                    case FloatComparer.Less:
                        return owner.timers[valueName] < value;
                    case FloatComparer.GreaterEqual:
                        return owner.timers[valueName] >= value;
                    case FloatComparer.LessEqual:
                        return owner.timers[valueName] <= value;
                }
            }

            // An unknown name or an unhandled comparer fails; a timer at 1.5 passes LessEqual 2
            // but fails Greater 2.
            return false;
        }
    }
}
