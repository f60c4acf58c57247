/*
 * Pushes other characters apart on trigger entry and on every stay frame, but only when this
 * character is moving toward them.
 */
using UnityEngine;

public class CharacterPushListener : MonoBehaviour {
	public Character parentChara;

	void OnTriggerEnter(Collider colli) {
		Push(colli);
	}
	public void OnTriggerStay(Collider colli) {
		Push(colli);
	}
	public void Push(Collider colli) {
		CharacterPushListener pushListener = colli.GetComponent<CharacterPushListener>();
		if(pushListener==null) { return; }
		if(pushListener.parentChara==null) { return; }
		if(!pushListener.parentChara.IsEnablePush()) { return; }
		if(pushListener.parentChara==parentChara) { return; }

		Vector3 attackerV = parentChara.MoveDirection * parentChara.MoveSpeed;
		Vector3 attackerDir = pushListener.parentChara.myTransform.position - parentChara.myTransform.position;
		attackerDir.y = 0;
		// Example: speed 2 along +x with the other 3 units ahead gives dot 6 and a push of
		// (3,0,0); the offset is not normalised, so overlaps farther apart push harder.
		float dot = Vector3.Dot(attackerV,attackerDir);
		if(dot>0) {
			pushListener.parentChara.PushVelocity += attackerDir.normalized * dot * 0.5f;
		}
	}
}
