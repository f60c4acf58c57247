/*
 * Carries a character's blast-damage state as a packet holding only a velocity vector under the
 * short field v. Its Converter builds a CharacterStateDamageBlast for the stage object named by
 * dest_object_id. It also builds a packet from such a state, addressed to the stage object id of
 * its owner.
 */
using System;
using UnityEngine;

/// <summary>
/// Coop_Model_CharacterDamageBlast クラスです。
/// </summary>
[StatePacketAttribute( typeof(CharacterStateDamageBlast), typeof(Converter) )]
public class Coop_Model_CharacterDamageBlast : Coop_Model_StatePacket
{
    // 移動速度
    public Vector3 Velocity
    {
        get { return this.v; }
        set { this.v = value; }
    }
    public Vector3 v = Vector3.zero;

    // ************************

    public Coop_Model_CharacterDamageBlast()
    {
        packet_type = PACKET_TYPE.CHARACTER_DAMAGE_BLAST;
    }

    public class Converter : IStatePacketConverter
    {
        public IState ToState( Coop_Model_StatePacket packet )
        {
            Coop_Model_CharacterDamageBlast        dpacket = (Coop_Model_CharacterDamageBlast)packet;
            // The destination id is resolved through StageManager and cast to Character.
            Character                              obj     = (Character)Singleton<StageManager>.I.GetStageObject( packet.dest_object_id );
            return new CharacterStateDamageBlast( obj ) {
                Velocity = dpacket.Velocity
                };
        }

        public Coop_Model_StatePacket ToPacket( IState state )
        {
                CharacterStateDamageBlast    astate = (CharacterStateDamageBlast)state;
            // Unlike the CharacterAction converter, this does not check StageManager validity
            // before calling GetStageObjectId.
            return new Coop_Model_CharacterDamageBlast() {
                Velocity = astate.Velocity,
                dest_object_id = Singleton<StageManager>.I.GetStageObjectId( astate.owner )
            };
        }
    }
}
