/*
 * Synchronises a player's step-in state with one facing vector. ToPacket reads the owner's current
 * transform forward and its stage object id. ToState looks the Player up by that id and passes the
 * vector to the new PlayerStateStepIn through Forward.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤーステップイン同期パケット
/// </summary>
[StatePacket(typeof (PlayerStateStepIn), typeof (Converter))]
public class Coop_Model_PlayerStepIn : Coop_Model_StatePacket
{


    public Vector3 forward;


    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            var model = (Coop_Model_PlayerStepIn)packet;
            var player = (Player)(Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));

            var state = new PlayerStateStepIn(player) { Forward = model.Forward };
            

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var player_state = (PlayerStateStepIn)state;
            var packet = new Coop_Model_PlayerStepIn
            {
                Forward = player_state.owner.myTransform.forward,
            };
            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(player_state.owner);
            return packet;
        }
    }


    public Coop_Model_PlayerStepIn()
    {
        packet_type = PACKET_TYPE.PLAYER_SETP_IN;
    }


    public Vector3 Forward
    {
        get { return forward; }
        set { forward = value; }
    }
}
