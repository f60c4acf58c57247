/*
 * Carries a Jagger tired-idle state with the time already spent in it, addressed by the monster's
 * stage object id. The converter copies ElapsedTime to and from the state's elapsedTime, and
 * resolves the id to Monster_1000.
 */
using System;

[StatePacket(typeof(JaggerStateIdleTired), typeof(Coop_Model_JaggerIdleTired.Converter))]
public class Coop_Model_JaggerIdleTired : Coop_Model_StatePacket
{
  /// <summary>
  /// et is the backing field of ElapsedTime and holds the sender's value as it stood when ToPacket
  /// ran.
  /// </summary>
  public float et;

  public Coop_Model_JaggerIdleTired()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.JAGGER_IDLE_TIRED;
  }

  public float ElapsedTime
  {
    get
    {
      return this.et;
    }
    set
    {
      this.et = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_JaggerIdleTired jaggerIdleTired = (Coop_Model_JaggerIdleTired) packet;
      return (IState) new JaggerStateIdleTired((Monster_1000) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id)) { elapsedTime = jaggerIdleTired.ElapsedTime };
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      JaggerStateIdleTired jaggerStateIdleTired = (JaggerStateIdleTired) state;
      return new Coop_Model_JaggerIdleTired() { ElapsedTime = jaggerStateIdleTired.elapsedTime, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) jaggerStateIdleTired.owner) };
    }
  }
}
