/*
 * Controller for a remotely driven character: Thinking never decides anything, and Update replays
 * received state packets onto the owner's state machine. Packets are read only while the
 * StageManager exists and allows user control; otherwise they stay queued.
 */
using UnityEngine;

public class NetworkController : ControllerBase
{
    public NetworkController() : base()
    {
    }

    public override ControllerBase.Identity GetIdentity()
    {
        return ControllerBase.Identity.Network;
    }

    public override bool Thinking()
    {
        return false;
    }

    public void Update()
    {
        if (!Singleton<StageManager>.IsValid() || !Singleton<StageManager>.I.IsUserControlable())
        {
            return;
        }

        // Used state packets are only queued for deletion and erased after the loop, so the
        // collection is not changed while it is enumerated; non-state packets are left in place.
        foreach (Coop_Model_Base packet in owner.PacketReceiver.packets)
        {
            Coop_Model_StatePacket statePacket = packet as Coop_Model_StatePacket;
            if (statePacket != null)
            {
                IState state = statePacket.ToState();
                if (state != null)
                {
                    owner.StateContext.SetState(state);
                }

                // 使用済みデータとして登録
                owner.PacketReceiver.AddDeleteQueue(packet);
            }
        }

        // 不要データの削除
        owner.PacketReceiver.EraseUsedPacket();
    }
}
