/*
 * Stone variant with no break effect, only the statue sound.
 */
using UnityEngine;

public class BreakableStone : BreakableObjectBase
{
	public override void PlayBreakEffect()
	{
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.statue, false, 0.0f);
	}
}
