/*
 * Compares the owner's time counter stored under valueName with value using the chosen comparer,
 * read from owner.timeCounters on every Validate.
 */
using UnityEngine;
using System;

namespace AISystem {

    [Serializable]
    [Category("Misc")]
    public class TimeCounter : BaseCondition
    {
        public string valueName;
        public FloatComparer comparer;
        public float value;

        public override bool Validate()
        {
            if (owner.timeCounters.ContainsKey(valueName))
            {
                switch (comparer)
                {
                    case FloatComparer.Greater:
                        return owner.timeCounters[valueName] > value;
                    case FloatComparer.Less:
                        return owner.timeCounters[valueName] < value;
                    case FloatComparer.GreaterEqual:
                        return owner.timeCounters[valueName] >= value;
                    case FloatComparer.LessEqual:
                        return owner.timeCounters[valueName] <= value;
                }
            }

            // An unknown name or an unhandled comparer fails; a counter at 4 passes GreaterEqual 4
            // but fails Greater 4.
            return false;
        }
    }
}
