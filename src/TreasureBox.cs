/*
 * A treasure chest that opens when a non-puppet player attack enters its trigger. Opening notifies
 * StageManager, makes the box untargetable and kills it into a crush state. That state plays the
 * open animation, disables the collider, refreshes the grid obstacle and shrinks the box away,
 * ending when the shrink tween reports back. SetupItems records the box as opened and passes on
 * its drop data.
 */
using UnityEngine;

public class TreasureBox : PlacementObject
{
	private float timer;
	public InGameManager.TreasureBox inGameTreasureBox;
	public bool isBreaked = false;
	//セーブポイントから発生させることができる
	public int treasureId = -1;

	public TreasureBoxSpawnPoint.SaveData CreateSaveData()
	{
		// Filled from this box's parameters plus its treasureId.
		TreasureBoxSpawnPoint.SaveData data = new TreasureBoxSpawnPoint.SaveData();
		data.SetParam(this);
		data.treasureId = treasureId;
		return data;
	}

    protected override void Start()
    {
        // Added before base.Start so the crush state can later call DoUpdateGraphs on it.
        if (GetComponent<DynamicGridObstacle>() == null)
        {
            gameObject.AddComponent<DynamicGridObstacle>();
        }
        base.Start();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected override void Update()
	{
		base.Update();


	}

	protected override void OnTriggerEnter(Collider collider)
	{
		int hitLayer = collider.gameObject.layer;

		// check PlayerAction
		if (hitLayer == LayerMask.NameToLayer("PlayerAction"))
		{
			// Only attack collisions with a non-puppet attacker on the PlayerAction layer lead to
			// HitReaction; the base trigger handler is not called.
			AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
			if (ac == null) return;
			if (ac.attacker == null) return;

			if (ac.attacker.IsPuppet) return;

			HitReaction(collider);
		}

	}

	public override Vector3 GetWeakPointPosition(StageObject attacker)
	{
		return base.GetWeakPointPosition(attacker) + Vector3.up * 0.5f; // 宝箱はターゲットが低い位置になってしまうため、嵩上げ
	}

	/// <summary>
	/// Hits the reaction.
	/// </summary>
	protected override void HitReaction(Collider collider)
	{
		// Stops a second opening; isOpened is set in SetupItems.
		if (inGameTreasureBox.isOpened)
			return;

		Singleton<StageManager>.I.OnOpenTreasureBox(this);
		IsTargetable = false;
		// The box dies into TreasureBoxStateCrush rather than a default crush state.
		Death(111,new TreasureBoxStateCrush(this));

	}

	public class TreasureBoxStateCrush : PlacementObjectStateCrush
	{
		public TreasureBoxStateCrush(PlacementObject p) : base(p)
		{
			// なし
		}
		/// <summary>
		/// Left empty, so the base OnEnter does not run; the setup happens in Start.
		/// </summary>
		public override void OnEnter(IState prev_state)
		{
			// なし
		}

		public override void Start()
		{
			base.Start();
			Singleton<SoundManager>.I.Play(SoundManager.SE.treasure);
			owner.animation.PlayQueued("OPEN");
			owner.animation.PlayQueued("OPEN_IDLE");
			owner.GetComponent<BoxCollider>().enabled = false;
			
			owner.GetComponent<DynamicGridObstacle>().DoUpdateGraphs();
			// Shrinks to zero after a 1 second delay, over 0.5 seconds. iTween then sends
			// OnCompleteScale to this GameObject, which sets isBreaked, so IsEnd finishes the
			// state about 1.5 seconds in.
			iTween.ScaleTo(owner.gameObject, 
						   iTween.Hash("scale", Vector3.zero, 
			                            "delay", 1.0f,
			                            "time", 0.5f, 
			                            "islocal", true,
			                            "oncomplete", "OnCompleteScale", 
			                            "easetype", iTween.EaseType.easeInBack));
			isIgnoreScaleDestroyEffect = true;
		}

		public override bool IsEnd()
		{
			TreasureBox t = owner as TreasureBox;
			return t.isBreaked;
		}

	}

	private void OnCompleteScale()
	{
		isBreaked = true;
	}

	protected override void SetupItems(int hp, int sp)
	{
		if (inGameTreasureBox != null)
		{
			Singleton<InGameManager>.I.result.openTreasureIds.Add(inGameTreasureBox.data.id);
			inGameTreasureBox.isOpened = true;
			// The hp and sp arguments are ignored; the drop uses the box's table data with a card
			// count of 1.
			SetupItems(0, 0,
					   (Refer.ItemType)inGameTreasureBox.data.dropId, inGameTreasureBox.data.dropNum,
					   inGameTreasureBox.data.cardId, 1,
					   inGameTreasureBox.data.weaponId,
					   inGameTreasureBox.data.ornamentId,
					   inGameTreasureBox.data.itemId);
		}
	}

}
