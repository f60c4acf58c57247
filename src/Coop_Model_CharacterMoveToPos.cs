/*
 * Carries a move-to-position order for a character: the goal point, whether path finding is used
 * and whether running is forced, addressed by the owner's stage object id. The converter copies
 * these three values between the packet properties and the state's goalPosition, IsUsePathFinding
 * and IsForcedRun, in both directions.
 */
using System;
using UnityEngine;

[StatePacket(typeof(CharacterStateMoveToPos), typeof(Coop_Model_CharacterMoveToPos.Converter))]
public class Coop_Model_CharacterMoveToPos : Coop_Model_StatePacket
{
  /// <summary>
  /// gp, ir and iu are the public backing fields of GoalPosition, IsForceRun and IsUsePathFinding.
  /// </summary>
  public Vector3 gp;
  public bool ir;
  /// <summary>
  /// Starts true, so a packet whose path-finding flag is never set asks for path finding.
  /// </summary>
  public bool iu = true;

  public Coop_Model_CharacterMoveToPos()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_MOVE_TO_POS;
  }

  public Vector3 GoalPosition
  {
    get
    {
      return this.gp;
    }
    set
    {
      this.gp = value;
    }
  }

  public bool IsUsePathFinding
  {
    get
    {
      return this.iu;
    }
    set
    {
      this.iu = value;
    }
  }

  public bool IsForceRun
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
      Coop_Model_CharacterMoveToPos characterMoveToPos = (Coop_Model_CharacterMoveToPos) packet;
      Character stageObject = (Character) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
      return (IState) new CharacterStateMoveToPos(stageObject) { goalPosition = characterMoveToPos.GoalPosition, IsUsePathFinding = characterMoveToPos.IsUsePathFinding, IsForcedRun = characterMoveToPos.IsForceRun };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      CharacterStateMoveToPos characterStateMoveToPos = (CharacterStateMoveToPos) state;
      return new Coop_Model_CharacterMoveToPos() { GoalPosition = characterStateMoveToPos.goalPosition, IsUsePathFinding = characterStateMoveToPos.IsUsePathFinding, IsForceRun = characterStateMoveToPos.IsForcedRun, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) characterStateMoveToPos.owner) };
    }
  }
}
