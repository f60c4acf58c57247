/*
 * Synchronises the stage manager's playing state with an empty packet. The receiver ignores
 * dest_object_id and attaches the new StageManagerStatePlaying to the StageManager singleton.
 */
using System;
using UnityEngine;

/// <summary>
/// ステージマネージャプレイ用同期パケット
/// </summary>
[StatePacket(typeof (StageManagerStatePlaying), typeof (Converter))]
public class Coop_Model_StageManagerPlaying : Coop_Model_StatePacket
{
    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            var state = new StageManagerStatePlaying(Singleton<StageManager>.I);

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var packet = new Coop_Model_StageManagerPlaying();

            // Fixed id, the same constant the other stage manager packets send, instead of a
            // lookup through GetStageObjectId.
            packet.dest_object_id = 1001;

            return packet;
        }
    }

    public Coop_Model_StageManagerPlaying()
    {
        packet_type = PACKET_TYPE.STAGEMANAGER_PLAYING;
    }
}
