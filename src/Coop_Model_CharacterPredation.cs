/*
 * Carries a predation state in which both the preying character and the object it preys on are
 * sent as stage object ids. ToState resolves both ids through StageManager, and ToPacket turns the
 * state's owner and PreyingObject back into ids.
 */
using System;

[StatePacket(typeof(CharacterStatePredation), typeof(Coop_Model_CharacterPredation.Converter))]
public class Coop_Model_CharacterPredation : Coop_Model_StatePacket
{
  public int pid;

  public Coop_Model_CharacterPredation()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_PREDATION;
  }

  public int PreyingObjectId
  {
    get
    {
      return this.pid;
    }
    set
    {
      this.pid = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_CharacterPredation characterPredation = (Coop_Model_CharacterPredation) packet;
      // The prey is converted with as, so an id whose object is not ICatchable gives a state with
      // a null PreyingObject instead of throwing.
      return (IState) new CharacterStatePredation((Character) Singleton<StageManager>.I.GetStageObject(characterPredation.dest_object_id)) { PreyingObject = Singleton<StageManager>.I.GetStageObject(characterPredation.PreyingObjectId) as ICatchable };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      CharacterStatePredation characterStatePredation = (CharacterStatePredation) state;
      Coop_Model_CharacterPredation characterPredation = new Coop_Model_CharacterPredation();
      characterPredation.dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) characterStatePredation.owner);
      // Likewise, a prey that is not a StageObject reaches GetStageObjectId as null.
      StageObject preyingObject = characterStatePredation.PreyingObject as StageObject;
      characterPredation.PreyingObjectId = Singleton<StageManager>.I.GetStageObjectId(preyingObject);
      return characterPredation;
    }
  }
}
