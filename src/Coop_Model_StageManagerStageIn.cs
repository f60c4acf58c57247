/*
 * Synchronises the stage manager's stage-in state. The packet carries no data, so ToState only
 * constructs StageManagerStateStageIn on the StageManager singleton.
 */
using System;
using UnityEngine;

/// <summary>
/// ステージマネージャステージイン用同期パケット
/// </summary>
[StatePacket(typeof (StageManagerStateStageIn), typeof (Converter))]
public class Coop_Model_StageManagerStageIn : Coop_Model_StatePacket
{
    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            var state = new StageManagerStateStageIn(Singleton<StageManager>.I);

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var packet = new Coop_Model_StageManagerStageIn();

            // Constant target id shared with the other stage manager packets; the receiver never
            // reads it here.
            packet.dest_object_id = 1001;

            return packet;
        }
    }


    public Coop_Model_StageManagerStageIn()
    {
        packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_IN;
    }
}
