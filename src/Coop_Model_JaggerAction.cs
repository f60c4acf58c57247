/// <summary>
/// Carries a Jagger action state using the shared Coop_Model_CharacterAction packet layout. The
/// nested converter leaves every action parameter to the base helpers SetPacketParamsToState and
/// SetStateParamsToPacket. It adds only the owner lookup, casting the resolved object to
/// Monster_1000.
/// </summary>
[StatePacket(typeof(JaggerStateAction), typeof(Coop_Model_JaggerAction.JaggerActionConverter))]
public class Coop_Model_JaggerAction : Coop_Model_CharacterAction
{
  public Coop_Model_JaggerAction()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.JAGGER_ACTION;
  }

  public class JaggerActionConverter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_JaggerAction jaggerActionPacket = (Coop_Model_JaggerAction) packet;
      JaggerStateAction jaggerState = new JaggerStateAction((Monster_1000) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));
      Coop_Model_CharacterAction.SetPacketParamsToState((CharacterStateAction) jaggerState, (Coop_Model_CharacterAction) jaggerActionPacket);
      return (IState) jaggerState;
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      JaggerStateAction jaggerStateAction = (JaggerStateAction) state;
      Coop_Model_JaggerAction modelJaggerAction = new Coop_Model_JaggerAction();
      Coop_Model_CharacterAction.SetStateParamsToPacket((Coop_Model_CharacterAction) modelJaggerAction, (CharacterStateAction) jaggerStateAction);
      // dest_object_id is assigned after the shared copy, so this value is the one the packet
      // keeps.
      modelJaggerAction.dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) jaggerStateAction.owner);
      return (Coop_Model_StatePacket) modelJaggerAction;
    }
  }
}
