/*
 * Synchronises the stone golem's angry state together with its duration. ToPacket copies AngryTime
 * from the state and resolves the owner's stage object id. ToState looks that id up as a
 * Monster_2001, builds StoneGolemStateGetAngry and passes the time to Setup.
 */
using System;
using UnityEngine;

/// <summary>
/// 怒り攻撃同期パケット
/// </summary>
[StatePacket(typeof (StoneGolemStateGetAngry), typeof (Converter))]
public class Coop_Model_StoneGolemGetAngry : Coop_Model_StatePacket
{
    /// <summary>
    /// Backing field for AngryTime; the Converter reads and writes it only through the property.
    /// </summary>
    public float at;


    public float AngryTime
    {
        get { return at; }
        set { at = value; }
    }


    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            var model = (Coop_Model_StoneGolemGetAngry)packet;
            var monster = (Monster_2001)(Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));

            var state = new StoneGolemStateGetAngry(monster);

            state.Setup(model.AngryTime);

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var boss_state = (StoneGolemStateGetAngry)state;
            var packet = new Coop_Model_StoneGolemGetAngry { AngryTime = boss_state.AngryTime };
            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(boss_state.owner);
            return packet;
        }
    }


    public Coop_Model_StoneGolemGetAngry()
    {
        packet_type = PACKET_TYPE.STONEGOLEM_GET_ANGRY;
    }
}
