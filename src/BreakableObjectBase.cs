/*
 * One-hit breakables. Death plays the subclass effect and enters a crush state that turns off
 * collision, plays the break animation and sound, refreshes the grid obstacle and then shrinks the
 * object to nothing. The state ends only when the shrink tween's completion sets isBreaked.
 * Breaking also drops 3 to 5 healing items, scaled by the local player's max HP.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BreakableObjectBase : PlacementObject
{
    public class BreakableObjectStateCrush : PlacementObject.PlacementObjectStateCrush
    {

        public BreakableObjectStateCrush(PlacementObject p) : base(p) { }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
        }

        // 開始
        public override void Start()
        {
			base.Start();

			owner.IsTargetable = false;

			BreakableObjectBase breakableObject = owner as BreakableObjectBase;
			if (breakableObject == null) { return; }

			breakableObject.collider.enabled = false;

			if (breakableObject.animation != null)
			{
				breakableObject.animation.Play("BREAK");
				breakableObject.animation.PlayQueued("BREAK_IDLE");
			}

			breakableObject.PlayBreakSE();
			
			breakableObject.GetComponent<DynamicGridObstacle>().DoUpdateGraphs();

			// After a 1 second delay the object shrinks to zero over 0.5 s. When the tween ends,
			// iTween sends OnCompleteScale to this game object.
			iTween.ScaleTo(breakableObject.gameObject, iTween.Hash("scale", Vector3.zero, "delay", 1.0f, "time", 0.5f, "islocal", true, "oncomplete", "OnCompleteScale", "easetype", iTween.EaseType.easeInBack));

			isIgnoreScaleDestroyEffect = true;
        }

        // 終了出来るか
        public override bool IsEnd()
        {
			return ((BreakableObjectBase)owner).isBreaked;
		}
    }

	public bool isBreaked = false;

	public abstract void PlayBreakEffect();
	public abstract void PlayBreakSE();

	protected override void Awake()
	{
		base.Awake();
	}

	protected override int GetDefaultHP()
	{
		return 1;
	}

	protected override void Update()
	{
		base.Update();
	}

	public override void Death()
	{
		this.PlayBreakEffect();

		base.Death(111, new BreakableObjectStateCrush(this));
	}

	protected override void SetupItems()
	{
		this.SetupItems(0, 0);
		if (Singleton<CharacterManager>.I.myChara == null) { return; }
		// Example: MaxHp 250 gives 2, and MaxHp 80 gives 0, which is raised to 1. Random.Range
		// with ints excludes 6, so 3 to 5 items are made.
		int dropRate = Singleton<CharacterManager>.I.myChara.MaxHp / 100;
		if (dropRate <= 0) { dropRate = 1; }
		items.AddRange(CreateHpDropItems(dropRate, UnityEngine.Random.Range(3, 6)));
	}

	private void OnCompleteScale()
	{
		isBreaked = true;
	}

	public override Vector3 GetWeakPointPosition(StageObject attacker)
	{
		return base.GetWeakPointPosition(attacker) + (Vector3.up * 0.5f);
	}
}
