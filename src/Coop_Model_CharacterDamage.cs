using System;
using UnityEngine;

/// <summary>
/// Coop_Model_CharacterDamage クラスです。
/// </summary>
[StatePacketAttribute( typeof(CharacterStateDamage), typeof(Converter) )]
public class Coop_Model_CharacterDamage : Coop_Model_StatePacket
{
    /// <summary>
    /// Gets or sets the move speed.
    /// 移動速度.
    /// </summary>
    /// <value>The move speed.</value>
    public float MoveSpeed
    {
        get { return this.mv; }
        set { this.mv = value; }
    }
    public float mv = 0.0f;

    /// <summary>
    /// Gets or sets the move direction.
    /// 移動方向.
    /// </summary>
    /// <value>The move direction.</value>
    public Vector3 MoveDirection
    {
        get { return this.md; }
        set { this.md = value; }
    }
    public Vector3 md = Vector3.zero;

    /// <summary>
    /// Gets or sets the move time.
    /// 移動時間.
    /// </summary>
    /// <value>The move time.</value>
    public float MoveTime
    {
        get { return this.mt; }
        set { this.mt = value; }
    }
    public float mt = 0;

    // ************************

    public Coop_Model_CharacterDamage()
    {
        packet_type = PACKET_TYPE.CHARACTER_DAMAGE;
    }

    public class Converter : IStatePacketConverter
    {
        public IState ToState( Coop_Model_StatePacket packet )
        {
            Coop_Model_CharacterDamage  dpacket = (Coop_Model_CharacterDamage)packet;
            Character                   obj     = (Character)Singleton<StageManager>.I.GetStageObject( packet.dest_object_id );
            return new CharacterStateDamage( obj ) {
                moveTime = dpacket.MoveTime,
                moveSpeed = dpacket.MoveSpeed,
                moveDirection = dpacket.MoveDirection
            };
        }

        public Coop_Model_StatePacket ToPacket( IState state )
        {
                CharacterStateDamage    astate = (CharacterStateDamage)state;
            return new Coop_Model_CharacterDamage() { 
                MoveSpeed = astate.moveSpeed,
                MoveDirection = astate.moveDirection,
                MoveTime = astate.moveTime,
                dest_object_id = Singleton<StageManager>.I.GetStageObjectId( astate.owner )
            };
        }
    }
}
