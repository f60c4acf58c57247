/*
 * Pairs the character rolling state with a packet that carries only the owner's stage object id.
 * ToPacket looks that id up, and ToState casts the resolved object to Character.
 */
using System;

[StatePacket(typeof(CharacterStateRolling), typeof(Coop_Model_CharacterRolling.Converter))]
public class Coop_Model_CharacterRolling : Coop_Model_StatePacket
{
  public Coop_Model_CharacterRolling()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_ROLLING;
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      return (IState) new CharacterStateRolling((Character) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      CharacterStateRolling characterStateRolling = (CharacterStateRolling) state;
      return new Coop_Model_CharacterRolling() { dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) characterStateRolling.owner) };
    }
  }
}
