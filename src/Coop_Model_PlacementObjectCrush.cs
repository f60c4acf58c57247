/*
 * Pairs a placement object's crush state with a packet that carries only the object's stage object
 * id. ToState resolves the id and casts it to PlacementObject, which throws if the id names some
 * other kind of stage object.
 */
using System;

[StatePacket(typeof(PlacementObject.PlacementObjectStateCrush), typeof(Coop_Model_PlacementObjectCrush.Converter))]
public class Coop_Model_PlacementObjectCrush : Coop_Model_StatePacket
{
  public Coop_Model_PlacementObjectCrush()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.PLACEMENTOBJECT_CRUSH;
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      return (IState) new PlacementObject.PlacementObjectStateCrush((PlacementObject) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      PlacementObject.PlacementObjectStateCrush placementObjectStateCrush = (PlacementObject.PlacementObjectStateCrush) state;
      return new Coop_Model_PlacementObjectCrush() { dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) placementObjectStateCrush.owner) };
    }
  }
}
