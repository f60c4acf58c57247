/*
 * Carries a monster's move state with two float settings, MovingTime and StartCheckY, addressed by
 * the monster's stage object id. The converter copies both values between the packet and the state
 * in both directions. For ToState it casts the resolved object to Monster, which throws for any
 * other non-null kind of stage object.
 */
using System;

[StatePacket(typeof(MonsterStateMove), typeof(Coop_Model_MonsterMove.Converter))]
public class Coop_Model_MonsterMove : Coop_Model_StatePacket
{
  /// <summary>
  /// These public fields back MovingTime and StartCheckY, and both are 0 when unset.
  /// </summary>
  public float movingTime;
  public float startCheckY;

  public Coop_Model_MonsterMove()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.MONSTER_MOVE;
  }

  public float MovingTime
  {
    get
    {
      return this.movingTime;
    }
    set
    {
      this.movingTime = value;
    }
  }

  public float StartCheckY
  {
    get
    {
      return this.startCheckY;
    }
    set
    {
      this.startCheckY = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_MonsterMove coopModelMonsterMove = (Coop_Model_MonsterMove) packet;
      return (IState) new MonsterStateMove((Monster) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id)) { MovingTime = coopModelMonsterMove.MovingTime, StartCheckY = coopModelMonsterMove.StartCheckY };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      MonsterStateMove monsterStateMove = (MonsterStateMove) state;
      return new Coop_Model_MonsterMove() { MovingTime = monsterStateMove.MovingTime, StartCheckY = monsterStateMove.StartCheckY, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) monsterStateMove.owner) };
    }
  }
}
