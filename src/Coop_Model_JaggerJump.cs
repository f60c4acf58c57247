/*
 * Carries a Jagger jump, made of a target point and a rotate flag, addressed by the monster's
 * stage object id. ToPacket reads TargetPosition and IsRotate from the state. ToState does not set
 * them as members; it passes both to Setup after constructing the state.
 */
using System;
using UnityEngine;

[StatePacket(typeof(JaggerStateJump), typeof(Coop_Model_JaggerJump.Converter))]
public class Coop_Model_JaggerJump : Coop_Model_StatePacket
{
  /// <summary>
  /// tp and ir back TargetPosition and IsRotate.
  /// </summary>
  public Vector3 tp;
  public bool ir;

  public Coop_Model_JaggerJump()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.JAGGER_JUMP;
  }

  public Vector3 TargetPosition
  {
    get
    {
      return this.tp;
    }
    set
    {
      this.tp = value;
    }
  }

  public bool IsRotate
  {
    get
    {
      return this.ir;
    }
    set
    {
      this.ir = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_JaggerJump coopModelJaggerJump = (Coop_Model_JaggerJump) packet;
      JaggerStateJump jaggerStateJump = new JaggerStateJump((Monster_1000) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));
      // Argument order matters here: the target point comes first and the rotate flag second.
      jaggerStateJump.Setup(coopModelJaggerJump.TargetPosition, coopModelJaggerJump.IsRotate);
      return (IState) jaggerStateJump;
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      JaggerStateJump jaggerStateJump = (JaggerStateJump) state;
      return new Coop_Model_JaggerJump() { TargetPosition = jaggerStateJump.TargetPosition, IsRotate = jaggerStateJump.IsRotate, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) jaggerStateJump.owner) };
    }
  }
}
