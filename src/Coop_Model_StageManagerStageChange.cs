/*
 * Synchronises a stage move for the stage manager. The stage and event ids are copied from
 * StageManagerStateStageChange into the two public fields. On the receiving side they are copied
 * back into a new state built on the StageManager singleton.
 */
using System;
using UnityEngine;

/// <summary>
/// ステージマネージャステージ移動用同期パケット
/// </summary>
[StatePacket(typeof (StageManagerStateStageChange), typeof (Converter))]
public class Coop_Model_StageManagerStageChange : Coop_Model_StatePacket
{
    public int stageId;


    public int eventId;


    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            var model = (Coop_Model_StageManagerStageChange)packet;

            // The state is built on the singleton rather than on an object looked up by
            // dest_object_id, so the fixed id sent below is never read here.
            var state = new StageManagerStateStageChange(Singleton<StageManager>.I)
            {
                StageId = model.stageId,
                EventId = model.eventId
            };

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var stage_state = (StageManagerStateStageChange)state;
            var packet = new Coop_Model_StageManagerStageChange
            {
                stageId = stage_state.StageId,
                eventId = stage_state.EventId
            };

            // Constant destination id, so the target is not resolved from the state's owner.
            packet.dest_object_id = 1001;

            return packet;
        }
    }


    public Coop_Model_StageManagerStageChange()
    {
        packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_CHANGE;
    }
}
