/*
 * Switch that shows its state through the _RedRate shader value. Start snaps it to 0 when valid
 * and to 1 when not, and each logic change tweens between the two ends while hits are blocked.
 */
using UnityEngine;

public class AttackColorSwitch : AttackSwitchBase
{
	protected override void Start()
	{
		base.Start();

		if (IsValid)
		{
			OnUpdateColor(0.0f);
		}
		else
		{
			OnUpdateColor(1.0f);
		}
	}

	protected override void OnLogicChange()
	{
		// Targeting and attack stay off until the tween's oncomplete callback, OnCompleteColor,
		// turns them back on.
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
			// Renderer.materials gives this renderer its own material instances, so the change
			// affects only this switch.
			foreach (var m in r.materials)
			{
				if (!m.HasProperty("_RedRate")) { continue; }

				m.SetFloat("_RedRate", value);
			}
		}
	}
}
