/*
 * Moves a switch into its invalidated state on other clients. ToPacket records the stage object id
 * of the state's owner. ToState resolves that id to a SwitchBase and builds its nested
 * SwitchBaseStateInvalidate with no further data.
 */
using System;
using UnityEngine;

/// <summary>
/// スイッチが無効になった状態にするための同期パケット
/// </summary>
[StatePacket(typeof (SwitchBase.SwitchBaseStateInvalidate), typeof (Converter))]
public class Coop_Model_SwitchBaseInvalidate : Coop_Model_StatePacket
{
    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }


        public IState ToState(Coop_Model_StatePacket packet)
        {
            var switch_base = (SwitchBase)(Singleton<StageManager>.I.GetStageObject(packet.dest_object_id));

            var state = new SwitchBase.SwitchBaseStateInvalidate(switch_base);

            return state;
        }


        public Coop_Model_StatePacket ToPacket(IState state)
        {
            // The cast only serves to reach owner; the state has nothing else to send.
            var caster_state = (SwitchBase.SwitchBaseStateInvalidate)state;

            var packet = new Coop_Model_SwitchBaseInvalidate();

            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(caster_state.owner);

            return packet;
        }
    }


    public Coop_Model_SwitchBaseInvalidate()
    {
        packet_type = PACKET_TYPE.SWITCHBASE_INVALIDATE;
    }
}
