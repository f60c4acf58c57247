/*
 * Carries a character's move-along-paths state as a list of points addressed by the owner's stage
 * object id. The converter moves that list between the packet's Paths property and the state's
 * paths member, in both directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[StatePacket(typeof(CharacterStateMoveToTargetPaths), typeof(Coop_Model_CharacterMoveToTargetPaths.Converter))]
public class Coop_Model_CharacterMoveToTargetPaths : Coop_Model_StatePacket
{
  /// <summary>
  /// pts backs Paths and starts as an empty list, so a packet whose points are never assigned holds
  /// zero points rather than null.
  /// </summary>
  public List<Vector3> pts = new List<Vector3>();

  public Coop_Model_CharacterMoveToTargetPaths()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_MOVE_TO_TARGET_PATHS;
  }

  public List<Vector3> Paths
  {
    get
    {
      return this.pts;
    }
    set
    {
      this.pts = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_CharacterMoveToTargetPaths moveToTargetPaths = (Coop_Model_CharacterMoveToTargetPaths) packet;
      Character stageObject = (Character) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
      return (IState) new CharacterStateMoveToTargetPaths(stageObject) { paths = moveToTargetPaths.Paths };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      CharacterStateMoveToTargetPaths stateToTargetPaths = (CharacterStateMoveToTargetPaths) state;
      return new Coop_Model_CharacterMoveToTargetPaths() { Paths = stateToTargetPaths.paths, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) stateToTargetPaths.owner) };
    }
  }
}
