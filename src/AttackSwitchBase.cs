/*
 * Switch base that toggles only on hits from the local player's own attack. A local hit flips the
 * state through Validate or Invalidate and, in mirror co-op mode, also sends a hit packet to the
 * host. A received hit packet flips the state the same way without sending again.
 */
using UnityEngine;

public class AttackSwitchBase : SwitchBase
{
	protected override void HitReaction(Collider collider)
	{
		base.HitReaction(collider);

		if (CoopMode == StageObject.CoopModeType.MIRROR)
		{
			Coop_Model_Hit model = new Coop_Model_Hit();
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketToHost(model, true);
		}

		LogicChange();
	}

	protected override bool IsValidDamage(Collider collider)
	{
		if (!base.IsValidDamage(collider))
		{
			return false;
		}

		var attackCollision = collider.gameObject.GetComponent<AttackCollision>();

		if (attackCollision == null)
		{
			return false;
		}

		if (attackCollision.attacker == null || Singleton<CharacterManager>.I.myChara == null)
		{
			return false;
		}

		// Only hits credited to the local character count, so each client reacts to its own player
		// alone.
		return attackCollision.attacker == Singleton<CharacterManager>.I.myChara;
	}


	private void LogicChange()
	{
		if (IsValid)
		{
			Invalidate();
		}
		else
		{
			Validate();
		}
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
			case PACKET_TYPE.HIT:
				{
					LogicChange();
					return true;
				}
			default:
				break;
		}
		
		return base.HandleCoopEvent(model);
	}
}
