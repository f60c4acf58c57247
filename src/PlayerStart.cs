/*
 * A stage event subclass whose serializable save data adds no fields to its base.
 */
using System;
using UnityEngine;

public class PlayerStart : StageEvent
{
    [Serializable]
    public class SaveData : StageEvent.SaveData
    {
    }
}
