/*
 * Once per frame, while play is user controllable, hands each packet in the attached stage
 * object's receiver to that object's coop event handler.
 */
using UnityEngine;

public class CoopEventDispatcher : MonoBehaviour {
    private StageObject owner;

	// Use this for initialization
	void OnEnable() {
        owner = GetComponent<StageObject>();
    }

    void Start() {
	    
	}
	
	// Update is called once per frame
	void Update() {
        if (!Singleton<StageManager>.IsValid() || !Singleton<StageManager>.I.IsUserControlable()) {
            return;
        }

        // Handled packets are queued rather than removed inside the loop, then erased together
        // after it.
        foreach (var packet in owner.PacketReceiver.packets) {
            if (owner.HandleCoopEvent(packet)) {
                owner.PacketReceiver.AddDeleteQueue(packet);
            }
        }
        owner.PacketReceiver.EraseUsedPacket();
    }
}
