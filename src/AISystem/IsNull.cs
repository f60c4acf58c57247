/*
 * Passes when the emptiness of a GameObject parameter, read fresh on every Validate, matches
 * equals; with equals true it passes when the parameter holds no object.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [Serializable]
    [Category("GameObject")]
    public class IsNull : BaseCondition
    {
        [StoreParameter(true, typeof(GameObjectParameter))]
        public string target;

        public bool equals;

        public override bool Validate()
        {
            return (((GameObjectParameter)owner.GetParameter(target)).Value == null) == equals;
        }
    }
}
