/*
 * Pairs the character dead state with a packet whose only payload is the owner's stage object id.
 * ToPacket looks that id up from the state's owner, and ToState resolves the id back to a
 * Character for a new dead state.
 */
using System;

[StatePacket(typeof(CharacterStateDead), typeof(Coop_Model_CharacterDead.Converter))]
public class Coop_Model_CharacterDead : Coop_Model_StatePacket
{
  public Coop_Model_CharacterDead()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_DEAD;
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      return (IState) new CharacterStateDead((Character) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      CharacterStateDead characterStateDead = (CharacterStateDead) state;
      return new Coop_Model_CharacterDead() { dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) characterStateDead.owner) };
    }
  }
}
