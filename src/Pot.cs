/*
 * A breakable object that supplies a fixed break effect and the tsubo sound effect.
 */
using UnityEngine;

public class Pot : BreakableObjectBase
{
	public Pot() {}

	public override void PlayBreakEffect()
	{
		Singleton<EffectManager>.I.Create(265, myTransform);
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.tsubo, false, 0.0f);
	}
}
