/*
 * Carries a rotate order for a character, addressed by the owner's stage object id. It holds the
 * target rotation, a margin, and the flag the state calls IsStopWhenLookToTarget.
 */
using System;
using UnityEngine;

[StatePacket(typeof(CharacterStateRotate), typeof(Coop_Model_CharacterRotate.Converter))]
public class Coop_Model_CharacterRotate : Coop_Model_StatePacket
{
  /// <summary>
  /// The converter reads and writes these fields directly: angle, margin and stop map to the
  /// state's TargetRotate, Margin and IsStopWhenLookToTarget.
  /// </summary>
  public Quaternion angle;
  public float margin;
  public bool stop;

  public Coop_Model_CharacterRotate()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_ROTATE;
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_CharacterRotate characterRotate = (Coop_Model_CharacterRotate) packet;
      Character stageObject = (Character) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
      return (IState) new CharacterStateRotate(stageObject) { TargetRotate = characterRotate.angle, Margin = characterRotate.margin, IsStopWhenLookToTarget = characterRotate.stop };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      CharacterStateRotate characterStateRotate = (CharacterStateRotate) state;
      return new Coop_Model_CharacterRotate() { dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) characterStateRotate.owner), angle = characterStateRotate.TargetRotate, margin = characterStateRotate.Margin, stop = characterStateRotate.IsStopWhenLookToTarget };
    }
  }
}
