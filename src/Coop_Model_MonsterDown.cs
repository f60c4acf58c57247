/*
 * Carries a monster's down state and its down time, addressed by the monster's stage object id.
 * ToState passes DownTime to the MonsterStateDown constructor rather than setting a member, and
 * ToPacket reads it back from the state's DownTime.
 */
using System;

[StatePacket(typeof(MonsterStateDown), typeof(Coop_Model_MonsterDown.Converter))]
public class Coop_Model_MonsterDown : Coop_Model_StatePacket
{
  /// <summary>
  /// dt is the backing field of DownTime and is 0 in a packet where it was never set.
  /// </summary>
  public float dt;

  public Coop_Model_MonsterDown()
  {
    this.packet_type = Coop_Model_StatePacket.PACKET_TYPE.MONSTER_DOWN;
  }

  public float DownTime
  {
    get
    {
      return this.dt;
    }
    set
    {
      this.dt = value;
    }
  }

  public class Converter : IStatePacketConverter
  {
    public IState ToState(Coop_Model_StatePacket packet)
    {
      Coop_Model_MonsterDown coopModelMonsterDown = (Coop_Model_MonsterDown) packet;
      return (IState) new MonsterStateDown((Monster) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id), coopModelMonsterDown.DownTime);
    }

    public Coop_Model_StatePacket ToPacket(IState state)
    {
      MonsterStateDown monsterStateDown = (MonsterStateDown) state;
      return new Coop_Model_MonsterDown() { DownTime = monsterStateDown.DownTime, dest_object_id = Singleton<StageManager>.I.GetStageObjectId((StageObject) monsterStateDown.owner) };
    }
  }
}
