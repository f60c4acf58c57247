/*
 * Carries a player's damage-blast state with its velocity vector, addressed by the player's stage
 * object id. The converter copies Velocity between the packet and the state, and casts the
 * resolved object to Player.
 */
using System;
using UnityEngine;

[StatePacket(typeof(PlayerStateDamageBlast), typeof(Coop_Model_PlayerDamageBlast.Converter))]
public class Coop_Model_PlayerDamageBlast : Coop_Model_StatePacket
{
  /// <summary>
  /// v is the backing field of Velocity, and a new packet holds Vector3.zero until it is set.
  /// </summary>
  public Vector3 v;

  public Coop_Model_PlayerDamageBlast()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.PLAYER_DAMAGE_BLAST;
  }

  public Vector3 Velocity
  {
    get
    {
      return this.v;
    }
    set
    {
      this.v = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_PlayerDamageBlast playerDamageBlast = (Coop_Model_PlayerDamageBlast) packet;
      return (IState) new PlayerStateDamageBlast((Player) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id)) { Velocity = playerDamageBlast.Velocity };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      PlayerStateDamageBlast stateDamageBlast = (PlayerStateDamageBlast) state;
      return new Coop_Model_PlayerDamageBlast() { Velocity = stateDamageBlast.Velocity, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) stateDamageBlast.owner) };
    }
  }
}
