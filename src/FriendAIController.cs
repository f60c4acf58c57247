/*
 * Drives a friendly companion through an AI runtime graph by writing "Leader" and "Target"
 * game-object parameters into it on each think tick. A setup method first loads a graph by
 * resource path. Thinking then syncs the leader, refreshes sensor and hate data, picks a target
 * (falling back to the leader's Character target) and pushes the owner's resulting target into the
 * graph. Enable, disable and death toggle the runtime component, destroy removes it, and damage is
 * passed to the graph before the base handling.
 */
using UnityEngine;

public class FriendAIController : AIControllerBase
{
    private Character leader;

    public FriendAIController()
    {
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // Assigned before base.Start() runs, so any use of targetMode during base startup already
        // sees InsideHate.
        targetMode = ControllerBase.TargetMode.InsideHate;
        base.Start();
    }

    /// <summary>
    /// OnEnable and OnDisable only toggle the runtime controller and do not call the base
    /// implementations.
    /// </summary>
    protected override void OnEnable()
    {
        if (aiRuntimeController != null)
        {
            aiRuntimeController.enabled = true;
        }
    }

    protected override void OnDisable()
    {
        if (aiRuntimeController != null)
        {
            aiRuntimeController.enabled = false;
        }
    }

    public void SetupAIController(Refer.WeaponType weaponType, int aiid)
    {
        // The path joins the weapon type padded to four digits with the id padded to two, e.g.
        // weapon type 3 and aiid 5 give "AISystem/Player/FriendAI_000305".
        SetupAIController("AISystem/Player/FriendAI_" + ((int)weaponType).ToString("0000") + aiid.ToString("00"));
    }

    public void SetupEscortHelperAIController()
    {
        SetupAIController("AISystem/Player/EscortHelperAI");
    }

    public override void SetLeaderCharacter(Character chara)
    {
        leader = chara;
    }

    public override Character GetLeaderCharacter()
    {
        return leader;
    }

    #region 思考ルーチン

    /// <summary>
    /// Returns false without a runtime controller or while thinking is disabled; the disabled case
    /// also switches the runtime off, and the next successful tick switches it back on further
    /// down.
    /// </summary>
    public override bool Thinking()
    {
        if (aiRuntimeController == null)
        {
            return false;
        }

        if (IsDisableThinking())
        {
            aiRuntimeController.enabled = false;
            return false;
        }

        // Fails if the loaded graph has no "Leader" parameter of type GameObjectParameter.
        var LeaderParam = (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter("Leader");
        if (leader != null)
        {
            LeaderParam.Value = leader.gameObject;
        }
        else
        {
            leader = null;
            LeaderParam.Value = null;
        }

        // Sensor and hate data are refreshed before ChoiceTarget, so target selection runs on this
        // tick's data.
        UpdateSensorInside();
        UpdateHate();

        StageObject so = ChoiceTarget();
        UpdateTarget(so);

        if (aiRuntimeController != null)
        {
            aiRuntimeController.enabled = true;

            var TargetParam = (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter("Target");
            // The graph receives owner.TargetObject as left by UpdateTarget, not the raw choice
            // returned above.
            if (owner.TargetObject != null)
            {
                TargetParam.Value = owner.TargetObject.gameObject;
            }
            else
            {
                TargetParam.Value = null;
            }
        }

        return true;
    }

    /// <summary>
    /// The base choice always wins; only when it is null does the friend copy the leader's target,
    /// and only if that target is a Character.
    /// </summary>
    protected override StageObject ChoiceTarget()
    {
        StageObject target = base.ChoiceTarget();
        if (target == null)
        {
            if (leader != null)
            {
                if (leader.TargetObject != null)
                {
                    // ターゲットがキャラクター
                    Character chara = leader.TargetObject as Character;
                    if (chara != null)
                    {
                        target = leader.TargetObject;
                    }
                }
            }
        }

        return target;
    }

    /// <summary>
    /// Adds one veto to the base check: an owner holding a far weapon refuses the action whenever
    /// IsHitRaycastTarget() is true.
    /// </summary>
    public override bool IsActionEable(bool is_attack, int nextSkillId)
    {
        if (base.IsActionEable(is_attack, nextSkillId))
        {
            if (owner.EquipWeapon != null && owner.EquipWeapon.IsFar && owner.IsHitRaycastTarget())
            {
                return false;
            }

            return true;
        }

        return false;
    }

    #endregion

    private void OnDrawGizmos()
    {
    }

    public override void Dead()
    {
        aiRuntimeController.enabled = false;

    }

    private void AttackCloseEnemy()
    {
        // Acts only from the Idle state: the nearest enemy in the sensor area becomes the target
        // and is approached, otherwise the target is dropped.
        if (owner.StateContext.CurrentState.GetID() == (int)Character.StateID.Idle)
        {
            Character chara = (Character)owner.GetNearestCharacterInsideSensorArea(Relationship.Type.Enemy);
            if (chara)
            {
                owner.SetTargetObject(chara);
                owner.MoveToTarget();
            }
            else
            {
                owner.LostTarget();
            }
        }
    }

    /// <summary>
    /// For a Player the offset is 0 on the first attack and 1 afterwards, e.g. attack skill 100
    /// gives 100 then 101; non-Player owners always get the plain id.
    /// </summary>
    public override int GetNextSkillId()
    {
        int weaponSkillOffset = 0;
        Player player = owner as Player;
        if (player != null)
        {
            if (!player.IsFirstAttack)
            {
                weaponSkillOffset = 1;
            }
        }
        return GetAttackSkillID() + weaponSkillOffset;
    }

    public override void OnDamage(DamageData damage)
    {
        if (aiRuntimeController != null)
        {
            // The graph is notified before base.OnDamage runs.
            aiRuntimeController.InvokeDamage(damage);
        }

        base.OnDamage(damage);
    }

    protected override void OnDestroy()
    {
        if (aiRuntimeController != null)
        {
            Destroy(aiRuntimeController);
            // Clearing the reference makes the null checks in OnDisable, Thinking and OnDamage
            // skip the destroyed component.
            aiRuntimeController = null;
        }
    }
}
