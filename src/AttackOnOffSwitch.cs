/*
 * Two-way switch driven by the _WhiteRate shader value. Each logic change turns off targeting and
 * attack and tweens the value up to 1 when valid or down to 0 when not. OnCompleteColor turns both
 * back on when the tween finishes.
 */
using UnityEngine;

public class AttackOnOffSwitch : AttackSwitchBase
{
	protected override void OnLogicChange()
	{
		this.IsTargetable = false;
		this.IsAttackable = false;
		if (IsValid)
		{
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "onupdate", "OnUpdateColor", "oncomplete", "OnCompleteColor"));
		}
		else
		{
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "onupdate", "OnUpdateColor", "oncomplete", "OnCompleteColor"));
		}
	}

	private void OnCompleteColor()
	{
		this.IsTargetable = true;
		this.IsAttackable = true;
	}

	private void OnUpdateColor(float value)
	{
		Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
		foreach (var r in renderers)
		{
			foreach (var m in r.materials)
			{
				if (!m.HasProperty("_WhiteRate")) { continue; }

				m.SetFloat("_WhiteRate", value);
			}
		}
	}
}
