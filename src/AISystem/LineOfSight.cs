/*
 * Passes when the owner's sight of a GameObject parameter matches equals: the target must sit
 * inside a forward cone of angle degrees and be the first thing a linecast on mask hits. Both ends
 * of the linecast are shifted by offset.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [Serializable]
    [Category("GameObject")]
    public class LineOfSight : BaseCondition
    {
        [StoreParameter(true, typeof(GameObjectParameter))]
        public string target;

        public float angle;
        public LayerMask mask;
        public Vector3 offset;
        public bool equals;

        GameObject mTarget;

        public override void OnEnter()
        {
            mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
        }

        public override bool Validate()
        {
            bool bHit = true;

            if (mTarget == null)
            {
                mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
                return !equals;
            }

            float theta = Vector3.Angle(mTarget.transform.position - owner.transform.position, owner.transform.forward);
            RaycastHit hit;

            // angle is the full cone width, so angle 90 accepts targets up to 45 degrees off the
            // forward axis.
            if ( Mathf.Abs(theta) < angle * 0.5f)
            {
                if ( Physics.Linecast(owner.transform.position + offset, mTarget.transform.position + offset, out hit, mask) )
                {
                    if (hit.transform == mTarget.transform)
                    {
                        return equals == bHit;
                    }
                }
            }

            return !equals;
        }
    }
}
