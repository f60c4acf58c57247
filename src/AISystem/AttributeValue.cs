/*
 * Looks up a named attribute on the owner at every Validate and compares its CurValue with value
 * using the chosen comparer.
 */
using UnityEngine;
using System;

namespace AISystem {

    [Serializable]
    [Category("Misc")]
    public class AttributeValue : BaseCondition
    {
        [AttributePopup()]
        public string attribute;

        public FloatComparer comparer;
        public float value;

        public override bool Validate()
        {
            BaseAttribute a = owner.GetAttribute(attribute);
            if (a != null)
            {
                switch (comparer)
                {
                    case FloatComparer.Greater:
                        return a.CurValue > value;
                    case FloatComparer.Less:
                        return a.CurValue < value;
                    case FloatComparer.GreaterEqual:
                        return a.CurValue >= value;
                    case FloatComparer.LessEqual:
                        return a.CurValue <= value;
                }
            }

            // A missing attribute or a comparer outside the four handled cases gives false; for
            // example, CurValue 30 with Less 50 passes.
            return false;
        }
    }
}
