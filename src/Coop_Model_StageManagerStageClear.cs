/*
 * Synchronises the stage manager's stage clear state with a single flag. IsSimple is read from
 * StageManagerStateStageClear and stored in the field iss. On receipt it is set again on a new
 * state built on the StageManager singleton.
 */
using System;
using UnityEngine;

/// <summary>
/// ステージマネージャステージクリア用同期パケット
/// </summary>
[StatePacket(typeof (StageManagerStateStageClear), typeof (Converter))]
public class Coop_Model_StageManagerStageClear : Coop_Model_StatePacket
{
    /// <summary>
    /// Backing field for IsSimple; the Converter reads and writes it only through the property.
    /// </summary>
    public bool iss;


    public bool IsSimple
    {
        get { return iss; }
        set { iss = value; }
    }


    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            var model = (Coop_Model_StageManagerStageClear)packet;

            var state = new StageManagerStateStageClear(Singleton<StageManager>.I)
            {
                IsSimple = model.IsSimple
            };

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var stage_state = (StageManagerStateStageClear)state;
            var packet = new Coop_Model_StageManagerStageClear
            {
                IsSimple = stage_state.IsSimple
            };

            // Fixed destination id; ToState does not read it.
            packet.dest_object_id = 1001;

            return packet;
        }
    }


    public Coop_Model_StageManagerStageClear()
    {
        packet_type = PACKET_TYPE.STAGEMANAGER_CLEAR;
    }
}
