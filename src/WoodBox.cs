/*
 * Breakable box that plays effect 255 at itself and the box sound.
 */
using UnityEngine;

public class WoodBox : BreakableObjectBase
{
    public override void PlayBreakEffect()
    {
        Singleton<EffectManager>.I.Create(255, myTransform);
    }

    public override void PlayBreakSE()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.box);
    }
}
