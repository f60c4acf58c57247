/*
 * Reads the current quest record from the GlobalDataManager singleton on every Validate and passes
 * when its IsCleared flag is set; it has no settings.
 */
using UnityEngine;
using System;

namespace AISystem {
    // Answer whether the last quest result is clear or not.
    [Serializable]
    [Category("Quest")]
    public class IsClearedQuest : BaseCondition {

        public IsClearedQuest() {}

        public override bool Validate() {
            var csvQuestData  = Singleton<GlobalDataManager>.I.m_CurrentQuest;

            return csvQuestData.IsCleared;
        }
    }
}
