/*
 * Sends a hate table as three parallel lists that are indexed together: target stage object ids,
 * accumulation values and volatilization values. HateMap rebuilds a fresh dictionary from these
 * lists on every get and flattens a dictionary back into them on set.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Coop_Model_Hate クラス.
/// </summary>
public class Coop_Model_Hate : Coop_Model_Base
{
    public Dictionary<StageObject, Hate> HateMap
    {
        get
        {
            Dictionary<StageObject, Hate> map = new Dictionary<StageObject, Hate>();
            // Entry i of tids, acs and vls forms one table row, and the loop is bounded by tids.
            // If two ids resolve to the same stage object, Dictionary.Add throws.
            for (int i = 0; i < this.tids.Count; i++)
            {
                StageObject key = Singleton<StageManager>.I.GetStageObject(this.tids[i]);
                Hate val = new Hate();
                val.Accumulation = this.acs[i];
                val.Volatilization = this.vls[i];
                map.Add(key, val);
            }
            return map;
        }
        set
        {
            // All three lists are cleared first, so the setter replaces the table instead of
            // appending to it.
            this.tids.Clear();
            this.acs.Clear();
            this.vls.Clear();

            foreach (KeyValuePair<StageObject, Hate> kvp in value)
            {
                int targetId = Singleton<StageManager>.I.GetStageObjectId(kvp.Key);
                Hate hate = kvp.Value;
                this.tids.Add(targetId);
                this.acs.Add(hate.Accumulation);
                this.vls.Add(hate.Volatilization);
            }
        }
    }
    /// <summary>
    /// 短いフィールド名にしているのは、このクラスを多用した時に帯域を圧迫しないため。
    /// </summary>
    public List<int> tids = new List<int>();
    public List<float> acs = new List<float>();
    public List<float> vls = new List<float>();

    public Coop_Model_Hate()
    {
        packet_type = PACKET_TYPE.HATE;
    }
}
