/*
 * Pairs the player damage-upper state with a packet that carries only the owner's stage object id.
 * ToState casts the resolved object to Player, so unlike the character damage-upper packet, the id
 * must name a Player.
 */
using System;

[StatePacket(typeof(PlayerStateDamageUpper), typeof(Coop_Model_PlayerDamageUpper.Converter))]
public class Coop_Model_PlayerDamageUpper : Coop_Model_StatePacket
{
  public Coop_Model_PlayerDamageUpper()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.PLAYER_DAMAGE_UPPER;
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      return (IState) new PlayerStateDamageUpper((Player) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      PlayerStateDamageUpper stateDamageUpper = (PlayerStateDamageUpper) state;
      return new Coop_Model_PlayerDamageUpper() { dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) stateDamageUpper.owner) };
    }
  }
}
