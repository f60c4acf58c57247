/*
 * Compares the distance between the owner and a GameObject parameter against value, re-reading the
 * parameter on every Validate so a changed target is seen at once. Both positions are first
 * multiplied by scale per axis, so scale (1, 0, 1) measures only horizontal distance.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [Serializable]
    [Category("GameObject")]
    public class Distance : BaseCondition
    {
        [StoreParameter(true, typeof(GameObjectParameter))]
        public string target;

        public FloatComparer comparer;
        public float value;

        GameObject mTarget;
        public Vector3 scale = Vector3.one;

        public override void OnEnter()
        {
            mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
        }

        public override bool Validate()
        {
            mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;

            if (mTarget != null)
            {
                Vector3 A = owner.transform.position;
                A.Scale(scale);
                Vector3 B = mTarget.transform.position;
                B.Scale(scale);

                // Example: owner at (0, 5, 0), target at (3, 0, 4) and scale (1, 0, 1) gives d =
                // 5, so GreaterEqual 5 passes.
                float d = Vector3.Distance(A, B);

                switch (comparer)
                {
                    case FloatComparer.Greater:
                        return d > value;
                    case FloatComparer.Less:
                        return d < value;
                    case FloatComparer.GreaterEqual:
                        return d >= value;
                    case FloatComparer.LessEqual:
                        return d <= value;

                    default:
                        // Any other comparer, and a null target below, gives false.
                        return false;
                }
            }

            mTarget = owner.GetGameObject(target);

            return false;
        }
    }
}
