/*
 * Carries a player's movement state between cooperative clients. The Converter named in the
 * StatePacket attribute copies a PlayerStateMove's direction, speed and skill-wait flag into this
 * packet and records the owner's stage object id. On the receiving side it looks that id up again
 * and rebuilds the state through Setup.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤー移動同期パケット
/// </summary>
[StatePacket(typeof (PlayerStateMove), typeof (Converter))]
public class Coop_Model_PlayerMove : Coop_Model_StatePacket
{


    /// <summary>
    /// 進行方向。
    /// </summary>
    public Vector3 direction;


    /// <summary>
    /// 移動速度
    /// </summary>
    public float speed;


    /// <summary>
    /// 次スキル待機中か
    /// </summary>
    public bool isSkillWaiting;


    /// <summary>
    /// Both directions resolve the player through StageManager. The id written in ToPacket must map
    /// to a Player on the receiver, or the cast in ToState fails.
    /// </summary>
    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            var model = (Coop_Model_PlayerMove)packet;
            var player = (Player)(Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));

            var state = new PlayerStateMove(player);
            // Setup takes speed first and then direction, which is not the order the fields are
            // declared in.
            state.Setup(model.Speed, model.Direction, model.IsSkillWaiting);

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var player_state = (PlayerStateMove)state;
            var packet = new Coop_Model_PlayerMove
            {
                Direction = player_state.Direction,
                Speed = player_state.Speed,
                IsSkillWaiting = player_state.IsSkillWaiting
            };
            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(player_state.owner);
            return packet;
        }
    }


    public Coop_Model_PlayerMove()
    {
        packet_type = PACKET_TYPE.PLAYER_MOVE;
    }


    public Vector3 Direction
    {
        get { return direction; }
        set { direction = value; }
    }


    public float Speed
    {
        get { return speed; }
        set { speed = value; }
    }


    public bool IsSkillWaiting
    {
        get { return isSkillWaiting; }
        set { isSkillWaiting = value; }
    }
}
