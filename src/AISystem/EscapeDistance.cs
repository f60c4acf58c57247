/*
 * Checks how much room the owner has to back away from a GameObject parameter cached in OnEnter.
 * It casts a ray from the owner directly away from the target, value units long, and compares the
 * distance to the first collider hit with value.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [Serializable]
    [Category("GameObject")]
    public class EscapeDistance : BaseCondition
    {
        [StoreParameter(true, typeof(GameObjectParameter))]
        public string target;

        public FloatComparer comparer;
        GameObject mTarget;

        public float value = 1.0f;

        public override void OnEnter()
        {
            mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
        }

        public override bool Validate()
        {
            if (string.IsNullOrEmpty(target))
                return false;

            if (mTarget == null)
                return false;

            // The escape point is value units from the owner, opposite the target; with value 2
            // and the target due east, it lies 2 units due west.
            Vector3 posEscape = owner.transform.position - (mTarget.transform.position - owner.transform.position).normalized * value;

            Vector3 directionToEscape = posEscape - owner.transform.position;

            float distFromTarget = 0.0f;

            Ray ray = new Ray(owner.transform.position, directionToEscape);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, directionToEscape.magnitude))
            {
                distFromTarget = Vector3.Distance(hit.point, owner.transform.position);
            }
            else
            {
                // Nothing hit within value units means the whole escape distance is free, which
                // passes every comparer except Less.
                return comparer != FloatComparer.Less;
            }

            switch (comparer)
            {
                case FloatComparer.Greater:
                    // A hit lies at most value away, so Greater can pass only through the no-hit
                    // path above.
                    return distFromTarget > value;
                case FloatComparer.Less:
                    return distFromTarget < value;
                case FloatComparer.GreaterEqual:
                    return distFromTarget >= value;
                case FloatComparer.LessEqual:
                    return distFromTarget <= value;
                default:
                    return false;
            }
        }
    }
}
