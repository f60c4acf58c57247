/*
 * Pairs a placement object's idle state with a packet that carries only the object's stage object
 * id. The converter builds a fresh idle state for the PlacementObject the id resolves to, and
 * ToPacket looks the owner's id up again.
 */
using System;

[StatePacket(typeof(PlacementObject.PlacementObjectStateIdle), typeof(Coop_Model_PlacementObjectIdle.Converter))]
public class Coop_Model_PlacementObjectIdle : Coop_Model_StatePacket
{
  public Coop_Model_PlacementObjectIdle()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.PLACEMENTOBJECT_IDLE;
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      PlacementObject stageObject = (PlacementObject) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
      return (IState) new PlacementObject.PlacementObjectStateIdle(stageObject);
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      PlacementObject.PlacementObjectStateIdle placementObjectStateIdle = (PlacementObject.PlacementObjectStateIdle) state;
      return new Coop_Model_PlacementObjectIdle() { dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) placementObjectStateIdle.owner) };
    }
  }
}
