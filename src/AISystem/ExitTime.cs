/*
 * Draws a random delay from seconds on entry, and passes once Time.time is strictly past the entry
 * time plus that delay.
 */
using UnityEngine;
using System;

namespace AISystem {

    [Serializable]
    [Category("Misc")]
    public class ExitTime : BaseCondition
    {
        [MinMax(0.0f, 50.0f)]
        public MinMax seconds;

        float exitTime;

        public override void OnEnter()
        {
            exitTime = Time.time + seconds.GetRandom();
        }

        public override bool Validate()
        {
            return Time.time > exitTime;
        }

    }
}
