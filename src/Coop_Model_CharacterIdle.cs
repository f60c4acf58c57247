/*
 * Carries a character's idle state as a packet addressed by the owner's stage object id, along
 * with whether the character is in skill-waiting mode. ToPacket reads the flag from the state's
 * IsSkillWaiting. ToState builds a new idle state for the looked-up Character and then passes the
 * flag to Setup, so Setup must come after construction.
 */
using System;

[StatePacket(typeof(CharacterStateIdle), typeof(Coop_Model_CharacterIdle.Converter))]
public class Coop_Model_CharacterIdle : Coop_Model_StatePacket
{
  public bool isSkillWaitingMode;

  public Coop_Model_CharacterIdle()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_IDLE;
  }

  public bool IsSkillWaitingMode
  {
    get
    {
      return this.isSkillWaitingMode;
    }
    set
    {
      this.isSkillWaitingMode = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_CharacterIdle characterIdle = (Coop_Model_CharacterIdle) packet;
      Character stageObject = (Character) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
      CharacterStateIdle characterStateIdle = new CharacterStateIdle(stageObject);
      characterStateIdle.Setup(characterIdle.IsSkillWaitingMode);
      return (IState) characterStateIdle;
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      // Among these converters, only this one returns null when the StageManager singleton is not
      // valid, so callers of ToPacket must be ready for a null packet.
      if (!Singleton<StageManager>.IsValid())
      {
        return (Coop_Model_StatePacket) null;
      }
      CharacterStateIdle characterStateIdle = (CharacterStateIdle) state;
      return new Coop_Model_CharacterIdle() { IsSkillWaitingMode = characterStateIdle.IsSkillWaiting, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) characterStateIdle.owner) };
    }
  }
}
