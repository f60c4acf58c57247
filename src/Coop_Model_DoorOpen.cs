/*
 * Carries a door's open state and its WithMessage flag, addressed by the door's stage object id.
 * The converter copies the flag between packet and state, and for ToState it resolves the id to a
 * Door.
 */
using System;

[StatePacket(typeof(Door.DoorStateOpen), typeof(Coop_Model_DoorOpen.Converter))]
public class Coop_Model_DoorOpen : Coop_Model_StatePacket
{
  /// <summary>
  /// wm backs WithMessage and stays false unless the sender's state had the flag set.
  /// </summary>
  public bool wm;

  public Coop_Model_DoorOpen()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.DOOR_OPEN;
  }

  public bool WithMessage
  {
    get
    {
      return this.wm;
    }
    set
    {
      this.wm = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_DoorOpen coopModelDoorOpen = (Coop_Model_DoorOpen) packet;
      return (IState) new Door.DoorStateOpen((Door) Singleton<StageManager>.I.GetStageObject(coopModelDoorOpen.dest_object_id)) { WithMessage = coopModelDoorOpen.WithMessage };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      Door.DoorStateOpen doorStateOpen = (Door.DoorStateOpen) state;
      return new Coop_Model_DoorOpen() { WithMessage = doorStateOpen.WithMessage, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) doorStateOpen.owner) };
    }
  }
}
