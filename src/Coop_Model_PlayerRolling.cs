/*
 * Synchronises a player's rolling state. The packet carries only the packet type and the owner's
 * stage object id, so ToState just builds a fresh PlayerStateRolling for the Player found under
 * that id.
 */
using System;
using UnityEngine;


/// <summary>
/// プレイヤーローリング同期パケット
/// </summary>
[StatePacket(typeof (PlayerStateRolling), typeof (Converter))]
public class Coop_Model_PlayerRolling : Coop_Model_StatePacket
{
    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            var player = (Player)(Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));

            // No parameters travel with this state, so the receiver starts it from its default
            // setup.
            var state = new PlayerStateRolling(player);

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var player_state = (PlayerStateRolling)state;
            var packet = new Coop_Model_PlayerRolling();
            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(player_state.owner);
            return packet;
        }
    }


    public Coop_Model_PlayerRolling()
    {
        packet_type = PACKET_TYPE.PLAYER_ROLLING;
    }
}
