/*
 * Pairs the character damage-upper state with a packet whose only payload is the owner's stage
 * object id. The nested converter maps between the two through StageManager lookups.
 */
using System;

[StatePacket(typeof(CharacterStateDamageUpper), typeof(Coop_Model_CharacterDamageUpper.Converter))]
public class Coop_Model_CharacterDamageUpper : Coop_Model_StatePacket
{
  public Coop_Model_CharacterDamageUpper()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_DAMAGE_UPPER;
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      // The looked-up object is cast to Character, so an id that names some other kind of object
      // throws here.
      return (IState) new CharacterStateDamageUpper((Character) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      CharacterStateDamageUpper stateDamageUpper = (CharacterStateDamageUpper) state;
      return new Coop_Model_CharacterDamageUpper() { dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) stateDamageUpper.owner) };
    }
  }
}
