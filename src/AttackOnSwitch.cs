/*
 * One-way switch. An empty Invalidate means a hit cannot turn it off. Once valid it stays
 * untargetable with _WhiteRate at 1, set either directly in Start or through the 0 to 1 fade in
 * OnLogicChange.
 */
using UnityEngine;

public class AttackOnSwitch : AttackSwitchBase
{
	protected override void Start()
	{
		base.Start();

		if (IsValid)
		{
			this.IsTargetable = false;
			this.IsAttackable = false;
			this.OnUpdateColor(1.0f);
		}
		else
		{
			this.IsTargetable = true;
			this.IsAttackable = true;
			this.OnUpdateColor(0.0f);
		}
	}

	protected override void Invalidate() { }

	protected override void OnLogicChange()
	{
		if (IsValid)
		{
			this.IsTargetable = false;
			this.IsAttackable = false;
			// There is no oncomplete callback here, so nothing in this class turns targeting back
			// on.
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "onupdate", "OnUpdateColor"));
		}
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
