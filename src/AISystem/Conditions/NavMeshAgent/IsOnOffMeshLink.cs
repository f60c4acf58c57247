/*
 * Caches the owner's NavMeshAgent once in OnAwake, and Validate compares whether the agent is
 * currently traversing an off-mesh link with equals.
 */
using UnityEngine;
using System;

namespace AISystem.Conditions.NavMeshAgent
{
    [Serializable]
    [Category("NavMeshAgent")]
    public class IsOnOffMeshLink : BaseCondition
    {
        public bool equals;

        UnityEngine.NavMeshAgent agent;

        public override void OnAwake()
        {
            agent = owner.GetComponent<UnityEngine.NavMeshAgent>();
        }

        public override bool Validate()
        {
            return ( agent.isOnOffMeshLink == equals);
        }
    }
}
