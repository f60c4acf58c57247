/*
 * Synchronises the stage manager's continue state with an empty packet. ToState always builds the
 * state on the StageManager singleton, whatever id was received.
 */
using System;
using UnityEngine;

/// <summary>
/// ステージマネージャコンティニュー用同期パケット
/// </summary>
[StatePacket(typeof (StageManagerStateContinue), typeof (Converter))]
public class Coop_Model_StageManagerContinue : Coop_Model_StatePacket
{
    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            var state = new StageManagerStateContinue(Singleton<StageManager>.I);

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var packet = new Coop_Model_StageManagerContinue();

 
            // The destination id is a fixed constant rather than looked up from an owner, the same
            // as the other stage manager packets.
            packet.dest_object_id = 1001;

            return packet;
        }
    }

    public Coop_Model_StageManagerContinue()
    {
        packet_type = PACKET_TYPE.STAGEMANAGER_CONTINUE;
    }
}
