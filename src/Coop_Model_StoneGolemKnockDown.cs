/*
 * Synchronises the stone golem's knock-down state. Only the owner's stage object id is sent, and
 * the receiver rebuilds StoneGolemStateKnockDown for the Monster_2001 found under that id.
 */
using System;
using UnityEngine;

/// <summary>
/// ストーンゴーレムダウン同期パケット
/// </summary>
[StatePacket(typeof (StoneGolemStateKnockDown), typeof (Converter))]
public class Coop_Model_StoneGolemKnockDown : Coop_Model_StatePacket
{
    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            // The explicit cast requires the id to resolve to a Monster_2001 on the receiving
            // side; an object of another type makes the cast throw.
            var monster = (Monster_2001)(Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));

            var state = new StoneGolemStateKnockDown(monster);

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var knock_down_state = (StoneGolemStateKnockDown)state;

            var packet = new Coop_Model_StoneGolemKnockDown();
            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(knock_down_state.owner);
            return packet;
        }
    }


    public Coop_Model_StoneGolemKnockDown()
    {
        packet_type = PACKET_TYPE.STONEGOLEM_KNOCK_DOWN;
    }
}
