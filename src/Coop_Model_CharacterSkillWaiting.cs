/*
 * Pairs the character skill-waiting state with a packet that carries only the owner's stage object
 * id. ToState builds a fresh skill-waiting state for the Character that id resolves to, and
 * ToPacket looks the owner's id up.
 */
using System;

[StatePacket(typeof(CharacterStateSkillWaiting), typeof(Coop_Model_CharacterSkillWaiting.Converter))]
public class Coop_Model_CharacterSkillWaiting : Coop_Model_StatePacket
{
  public Coop_Model_CharacterSkillWaiting()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_SKILL_WAITING;
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      return (IState) new CharacterStateSkillWaiting((Character) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      CharacterStateSkillWaiting characterStateSkillWaiting = (CharacterStateSkillWaiting) state;
      return new Coop_Model_CharacterSkillWaiting() { dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) characterStateSkillWaiting.owner) };
    }
  }
}
