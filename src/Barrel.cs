/*
 * Barrel break that spawns its break effect at the barrel and plays the box sound.
 */
using UnityEngine;

public class Barrel : BreakableObjectBase
{
	public override void PlayBreakEffect()
	{
		Singleton<EffectManager>.I.Create(264, this.myTransform);
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.box, false, 0.0f);
	}
}
