/*
 * Carries a move-to-target order, made of a target point and a path-finding flag, addressed by the
 * owner's stage object id. ToState hands both values to a new CharacterStateMoveToTarget for the
 * looked-up Character.
 */
using System;
using UnityEngine;

[StatePacket(typeof(CharacterStateMoveToTarget), typeof(Coop_Model_CharacterMoveToTarget.Converter))]
public class Coop_Model_CharacterMoveToTarget : Coop_Model_StatePacket
{
  public Vector3 targetPosition;
  public bool isUsePathFinding;

  public Coop_Model_CharacterMoveToTarget()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_MOVE_TO_TARGET;
    // Path finding defaults to on, so a packet built without setting IsUsePathFinding keeps it
    // true.
    this.isUsePathFinding = true;
  }

  public bool IsUsePathFinding
  {
    get
    {
      return this.isUsePathFinding;
    }
    set
    {
      this.isUsePathFinding = value;
    }
  }

  public Vector3 TargetPosition
  {
    get
    {
      return this.targetPosition;
    }
    set
    {
      this.targetPosition = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_CharacterMoveToTarget characterMoveToTarget = (Coop_Model_CharacterMoveToTarget) packet;
      Character stageObject = (Character) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
      return (IState) new CharacterStateMoveToTarget(stageObject) { IsUsePathFinding = characterMoveToTarget.IsUsePathFinding, TargetPosition = characterMoveToTarget.TargetPosition };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      CharacterStateMoveToTarget stateMoveToTarget = (CharacterStateMoveToTarget) state;
      // The target point comes from the owner's GetTargetPosition, not from the state's own
      // TargetPosition. The packet therefore carries where the owner aims at the moment ToPacket
      // runs.
      return new Coop_Model_CharacterMoveToTarget() { IsUsePathFinding = stateMoveToTarget.IsUsePathFinding, TargetPosition = stateMoveToTarget.owner.GetTargetPosition(), dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) stateMoveToTarget.owner) };
    }
  }
}
