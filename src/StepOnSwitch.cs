/*
 * Counts characters standing on pressure switches and shares that count, through static
 * dictionaries, across every switch with the same objectId. Each frame a switch adds non-puppet
 * friends within 0.5 units and drops those that moved away or left the valid list. The group count
 * then drives Validate or Invalidate. Mirror clients also forward each count change to the host,
 * which applies it in HandleCoopEvent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StepOnSwitch : SwitchBase
{
	/// <summary>
	/// Keyed by objectId; counts live switch instances per group so UnregisterMyself knows when the
	/// group has emptied.
	/// </summary>
	private static Dictionary<int, int> switchCountOnGroupHash = new Dictionary<int, int>();
	/// <summary>
	/// Keyed by objectId; total characters on any switch of the group, e.g. one on each of two
	/// switches gives 2, and the group stays valid until this returns to 0.
	/// </summary>
	private static Dictionary<int, int> userCountOnGroupHash   = new Dictionary<int, int>();
	private List<Character> usersOnMyself = new List<Character>();

	private int SwitchCountOnGroup
	{
		get
		{
			// Lazily inserts 0, so reading or incrementing an unseen group never throws.
			if (!switchCountOnGroupHash.ContainsKey (objectId))
			{
				switchCountOnGroupHash.Add (objectId, 0);
			}
			return switchCountOnGroupHash [objectId];
		}
		set
		{
			if (!switchCountOnGroupHash.ContainsKey (objectId))
			{
				switchCountOnGroupHash.Add (objectId, 0);
			}

			switchCountOnGroupHash [objectId] = value;
		}
	}

	private int UserCountOnGroup
	{
		get
		{
			if (!userCountOnGroupHash.ContainsKey (objectId))
			{
				userCountOnGroupHash.Add (objectId, 0);
			}
			return userCountOnGroupHash [objectId];
		}
		set
		{
			if (!userCountOnGroupHash.ContainsKey (objectId))
			{
				userCountOnGroupHash.Add (objectId, 0);
			}

			userCountOnGroupHash [objectId] = value;
		}
	}

	private void RegisterMyself()
	{
		SwitchCountOnGroup ++;
	}

	private void UnregisterMyself()
	{
		SwitchCountOnGroup --;
		// Removing both entries when the last switch goes means a group created again with the
		// same id starts from zero.
		if (SwitchCountOnGroup == 0)
		{
			switchCountOnGroupHash.Remove (objectId);
			userCountOnGroupHash.Remove (objectId);
		}
	}

	protected override void Awake()
	{
		base.Awake();

        // Only names containing "obj_00020009" become Blue; every other name becomes Red.
        Color = name.Contains("obj_00020009") ? ColorType.Blue : ColorType.Red;
		RegisterMyself();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		List<Character> characters = Singleton<CharacterManager>.I.SearchValidFriends();

		foreach (Character chara in characters)
		{
			if (chara.IsPuppet)
				continue;

			// Compares squared 3D distance with 0.25, so height counts too and no square root is
			// taken.
			if ((myTransform.position - chara.myTransform.position).sqrMagnitude < 0.5f * 0.5f)
			{
				StepOn(chara);
			}
			else
			{
				StepOut (chara);
			}
		}

		// Iterates backwards because StepOut removes entries from usersOnMyself during the loop.
		for (int i = usersOnMyself.Count - 1; i >= 0; i--)
		{
			if (!characters.Contains(usersOnMyself[i]))
			{
				StepOut(usersOnMyself[i]);
			}
		}

        //switchの状態更新
        UpdateSwitchState();
	}

    protected override void OnDestroy()
    {
        UnregisterMyself();

        base.OnDestroy();
    }

	private void StepOn(Character chara)
	{
        // The Contains checks let StepOn and StepOut run every frame while changing the group
        // count only on real transitions.
        if (!usersOnMyself.Contains(chara))
        {
            AddTotalUserCountOnSwitch(1);
            usersOnMyself.Add(chara);
        }
	}

	private void StepOut(Character chara)
	{
        if (usersOnMyself.Contains(chara))
        {
            AddTotalUserCountOnSwitch(-1);

            usersOnMyself.Remove(chara);
        }
	}

    private void AddTotalUserCountOnSwitch(int count)
    {
        UserCountOnGroup += count;

        // Only the mirror side forwards the delta. The room owner runs as ORIGINAL, so applying a
        // received delta does not send it back.
        if (CoopMode == StageObject.CoopModeType.MIRROR)
        {
            Coop_Model_Integer model = new Coop_Model_Integer();
            model.IntegerValue = count;
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            Singleton<CoopManager>.I.SendInGameEventPacketToHost(model);
        }
    }

    /// <summary>
    /// On mirror clients Validate and Invalidate return early, so the state there changes only
    /// through host packets.
    /// </summary>
    private void UpdateSwitchState()
    {
        //スイッチが既に起動済みの場合のみ、無効化チェックを行う
        if (IsValid && UserCountOnGroup == 0)
        {
            //無効化
            Invalidate();
        }
        //スイッチが無効状態の場合のみ、有効化チェックを行う
        else if (!IsValid && 0 < UserCountOnGroup)
        {
            //有効化
            Validate();
        }
    }

    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            case PACKET_TYPE.INTEGER:
                {
                    Coop_Model_Integer integerModel = model as Coop_Model_Integer;
                    int count = integerModel.IntegerValue;
                    AddTotalUserCountOnSwitch(count);
                    break;

                }
            default:
                return base.HandleCoopEvent(model);
        }

        return true;
    }
}
