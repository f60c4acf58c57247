/// <summary>
/// Carries a player action state using the shared Coop_Model_CharacterAction packet layout. The
/// nested converter leaves every action parameter to the base helpers SetPacketParamsToState and
/// SetStateParamsToPacket. It adds only the owner lookup, casting the resolved object to Player.
/// </summary>
[StatePacket(typeof(PlayerStateAction), typeof(Coop_Model_PlayerAction.PlayerActionConverter))]
public class Coop_Model_PlayerAction : Coop_Model_CharacterAction
{
  public Coop_Model_PlayerAction()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.PLAYER_ACTION;
  }

  public class PlayerActionConverter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_PlayerAction playerActionPacket = (Coop_Model_PlayerAction) packet;
      PlayerStateAction playerState = new PlayerStateAction((Player) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));
      Coop_Model_CharacterAction.SetPacketParamsToState((CharacterStateAction) playerState, (Coop_Model_CharacterAction) playerActionPacket);
      return (IState) playerState;
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      PlayerStateAction playerStateAction = (PlayerStateAction) state;
      Coop_Model_PlayerAction modelPlayerAction = new Coop_Model_PlayerAction();
      Coop_Model_CharacterAction.SetStateParamsToPacket((Coop_Model_CharacterAction) modelPlayerAction, (CharacterStateAction) playerStateAction);
      // dest_object_id is assigned after the shared copy, so this value is the one the packet
      // keeps.
      modelPlayerAction.dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) playerStateAction.owner);
      return (Coop_Model_StatePacket) modelPlayerAction;
    }
  }
}
