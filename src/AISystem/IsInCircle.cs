/*
 * Tests whether a target lies inside a circle anchored to an origin, both resolved in OnEnter. The
 * centre is offset in the origin's local frame, and the radius can grow by the target's
 * StageObject radius.
 */
using UnityEngine;
using System;

namespace AISystem {

    // Answer whether the Target is inside RefObject*CirclePos circle-Area.
    [Serializable]
    [Category("Character")]
    public class IsInCircle : BaseCondition
    {
        [StoreParameter(false, "Owner", typeof(GameObjectParameter))]
        public string Origin;

        [StoreParameter(false, "Owner", typeof(GameObjectParameter))]
        public string Target;

        public Vector2 Center;
        public float Radius;

        public bool useTargetSize = false;

        GameObject originObject = null;
        GameObject targetObject = null;
        StageObject targetStageObject = null;

        public override void OnEnter()
        {
            originObject = getGameObjectByName(Origin);
            targetObject = getGameObjectByName(Target);

            if( targetObject != null )
            {
                targetStageObject = targetObject.GetComponent<StageObject>();
            }
        }

        public override bool Validate()
        {
            if( originObject == null || targetObject == null )
            {
                return false;
            }

            // Center.x moves along the origin's forward axis and Center.y along its right axis;
            // (2, 1) puts the centre 2 units ahead and 1 to the right.
            Vector3 centerGap = Center.x * originObject.transform.forward + Center.y * originObject.transform.right;
            Vector3 originPos = originObject.transform.position + centerGap;
            float radius = Radius;

            if( useTargetSize && targetStageObject != null )
                radius += targetStageObject.GetRadius();

            // Squared distances avoid a square root: radius 3 and a target 2.5 away gives 6.25 <
            // 9, so it is inside, and a target exactly on the edge counts as outside.
            return (targetObject.transform.position - originPos).sqrMagnitude < radius * radius;
        }

        GameObject getGameObjectByName(string name)
        {
            if( name == "Owner" || String.IsNullOrEmpty(name))
            {
                return owner.gameObject;
            }

            return ((GameObjectParameter)owner.GetParameter(name)).Value;
        }
    }
}
