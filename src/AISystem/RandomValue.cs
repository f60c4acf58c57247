/*
 * Compares the owner's random value stored under valueName with value using the chosen comparer,
 * read from owner.randomValues on every Validate.
 */
using UnityEngine;
using System;

namespace AISystem {

    [Serializable]
    [Category("Misc")]
    public class RandomValue : BaseCondition
    {
        public string valueName;
        public FloatComparer comparer;
        public float value;

        public override bool Validate()
        {
            if (owner.randomValues.ContainsKey(valueName))
            {
                switch (comparer)
                {
                    case FloatComparer.Greater:
                        return owner.randomValues[valueName] > value;
                    case FloatComparer.Less:
                        return owner.randomValues[valueName] < value;
                    case FloatComparer.GreaterEqual:
                        return owner.randomValues[valueName] >= value;
                    case FloatComparer.LessEqual:
                        return owner.randomValues[valueName] <= value;
                }
            }

            // An unknown name or an unhandled comparer fails; a stored 0.3 passes Greater 0.25 but
            // fails Less 0.25.
            return false;
        }
    }
}
