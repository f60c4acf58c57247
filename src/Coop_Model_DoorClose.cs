/*
 * Carries a door's close state and its WithMessage flag, addressed by the door's stage object id.
 * The converter copies the flag between packet and state, and for ToState it resolves the id to a
 * Door.
 */
using System;

[StatePacket(typeof(Door.DoorStateClose), typeof(Coop_Model_DoorClose.Converter))]
public class Coop_Model_DoorClose : Coop_Model_StatePacket
{
  /// <summary>
  /// wm backs WithMessage and stays false unless the sender's state had the flag set.
  /// </summary>
  public bool wm;

  public Coop_Model_DoorClose()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.DOOR_CLOSE;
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
      Coop_Model_DoorClose coopModelDoorClose = (Coop_Model_DoorClose) packet;
      return (IState) new Door.DoorStateClose((Door) Singleton<StageManager>.I.GetStageObject(coopModelDoorClose.dest_object_id)) { WithMessage = coopModelDoorClose.WithMessage };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      Door.DoorStateClose doorStateClose = (Door.DoorStateClose) state;
      return new Coop_Model_DoorClose() { WithMessage = doorStateClose.WithMessage, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) doorStateClose.owner) };
    }
  }
}
