/*
 * Carries a monster's caution-idle state, addressed by its stage object id: idle time, speed, a
 * right flag and a slerp-rotation flag. ToPacket reads the four values from the state's
 * properties. ToState passes them as constructor arguments instead of setting members.
 */
using System;

[StatePacket(typeof(MonsterStateCautionIdle), typeof(Coop_Model_MonsterCautionIdle.Converter))]
public class Coop_Model_MonsterCautionIdle : Coop_Model_StatePacket
{
  /// <summary>
  /// it, sp, ir and irs back IdleTime, Speed, IsRight and IsRotationSlerp, in that order.
  /// </summary>
  public float it;
  public float sp;
  public bool ir;
  public bool irs;

  public Coop_Model_MonsterCautionIdle()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.MONSTER_CAUTION_IDLE;
  }

  public float IdleTime
  {
    get
    {
      return this.it;
    }
    set
    {
      this.it = value;
    }
  }

  public float Speed
  {
    get
    {
      return this.sp;
    }
    set
    {
      this.sp = value;
    }
  }

  public bool IsRight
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

  public bool IsRotationSlerp
  {
    get
    {
      return this.irs;
    }
    set
    {
      this.irs = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_MonsterCautionIdle monsterCautionIdle = (Coop_Model_MonsterCautionIdle) packet;
      // The lookup is cast to Monster and then widened to Character, so a non-Monster object
      // throws even though the constructor takes a Character. The arguments go in the order idle
      // time, speed, right, slerp.
      return (IState) new MonsterStateCautionIdle((Character) (Monster) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id), monsterCautionIdle.IdleTime, monsterCautionIdle.Speed, monsterCautionIdle.IsRight, monsterCautionIdle.IsRotationSlerp);
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      MonsterStateCautionIdle stateCautionIdle = (MonsterStateCautionIdle) state;
      return new Coop_Model_MonsterCautionIdle() { IdleTime = stateCautionIdle.IdleTime, Speed = stateCautionIdle.Speed, IsRight = stateCautionIdle.IsRight, IsRotationSlerp = stateCautionIdle.IsRotationSlerp, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) stateCautionIdle.owner) };
    }
  }
}
