/*
 * Carries a character's turning move: a direction flag, a timer and a speed, addressed by the
 * owner's stage object id. The converter copies IsRight, Timer and Speed one for one to the
 * state's isRight, timer and speed, and back again. The timer therefore travels as it stood when
 * the packet was made.
 */
using System;

[StatePacket(typeof(CharacterStateMoveTurning), typeof(Coop_Model_CharacterMoveTurning.Converter))]
public class Coop_Model_CharacterMoveTurning : Coop_Model_StatePacket
{
  /// <summary>
  /// ir, t and s are the backing fields of IsRight, Timer and Speed.
  /// </summary>
  public bool ir;
  public float t;
  public float s;

  public Coop_Model_CharacterMoveTurning()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.CHARACTER_MOVE_TURNING;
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

  public float Timer
  {
    get
    {
      return this.t;
    }
    set
    {
      this.t = value;
    }
  }

  public float Speed
  {
    get
    {
      return this.s;
    }
    set
    {
      this.s = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_CharacterMoveTurning characterMoveTurning = (Coop_Model_CharacterMoveTurning) packet;
      Character stageObject = (Character) Singleton<StageManager>.I.GetStageObject(characterMoveTurning.dest_object_id);
      return (IState) new CharacterStateMoveTurning(stageObject) { isRight = characterMoveTurning.IsRight, timer = characterMoveTurning.Timer, speed = characterMoveTurning.Speed };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      CharacterStateMoveTurning uniMoveTurning = (CharacterStateMoveTurning) state;
      return new Coop_Model_CharacterMoveTurning() { IsRight = uniMoveTurning.isRight, Timer = uniMoveTurning.timer, Speed = uniMoveTurning.speed, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) uniMoveTurning.owner) };
    }
  }
}
