/*
 * Breakable door that adds to the shared break sequence by turning off its box collider and
 * setting the animator's isBreak flag.
 */
using UnityEngine;

public class BreakableDoor : BreakableObjectBase
{
	BoxCollider boxCollider;
	Animator animator;

	protected override void Awake()
	{
		base.Awake();

		// Both components are cached here because Death needs them.
		boxCollider = GetComponent<BoxCollider>();
		animator = GetComponent<Animator>();
	}

	public override void Death()
	{
		base.Death();

		boxCollider.enabled = false;
		animator.SetBool("isBreak", true);
	}

	public override void PlayBreakEffect()
	{
		Singleton<EffectManager>.I.Create(255, myTransform);
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.box, false, 0.0f);
	}
}
