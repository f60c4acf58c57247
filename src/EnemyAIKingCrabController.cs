/*
 * Boss controller that makes the crab use Monster_2000.TunamiJumpSkillId while isJump is set. The
 * flag is raised after more than 10 seconds of thinking while not diving, after repeated ordinary
 * hits, or at once by a bomb. It is cleared when that skill ends.
 */
using UnityEngine;

public class EnemyAIKingCrabController : EnemyAIController
{
    public enum Step
    {
        Idle,
        Down,
    }

    
    bool isJump;

    Monster_2000 kcrab;

    float jumpTimer;

    int damageCount = 0;

    protected override void Start()
    {
        base.Start();
        kcrab = (Monster_2000)this.owner;

    }

    public override bool Thinking()
    {
       
        if (this.IsDisableThinking() == true)
        {
            return true;
        }

        this.UpdateSensorInside();

        this.UpdateHate();
        
        // While a jump is pending, the timer stays at zero and base.Thinking is skipped, so the AI
        // asset's Target parameter is not refreshed until the jump skill ends.
        if (this.isJump == true)
        {
            this.jumpTimer = 0f;
            this.UpdateTarget(this.ChoiceTarget());
            return false;
        }


        if (kcrab.IsDiving == false)
        {
            jumpTimer += Singleton<TimeManager>.I.DeltaTime3D;
            if (jumpTimer > 10f)
            {
                jumpTimer = 0f;
                isJump = true;
            }
        }

        return base.Thinking();
    }

    /// <summary>
    /// Hate is ignored here. The target is the first valid friend from CharacterManager, or null
    /// when the owner has no sensor area or no friend is valid.
    /// </summary>
    protected override StageObject ChoiceTarget()
    {
        if (this.owner.SensorArea == null)
        {
            return null;
        }

        var valids = Singleton<CharacterManager>.I.SearchValidFriends();
        if (valids.Count > 0)
        {
            return valids[0];
        }

        return null;
    }

    public override bool OnNotReachAttack()
    {
        return false; // 何もしない
    }

    public override void OnDamage(DamageData damage)
    {
        // A bomb hit knocks the crab down and sets IsActive false, so later sensing adds no new
        // hate.
        var bomb = damage.Attacker as Bomb;
        if (bomb != null)
        {
            kcrab.KnockDown();
            this.IsActive = false;
            isJump = true;
        }

        if (!isJump)
        {
            damageCount++;

            // Hits are counted only while no jump is pending. The jump starts on the 16th hit,
            // when the count first exceeds 15.
            if (damageCount > 15) // ダメージ回数15回以上で飛び跳ねる
            {
                damageCount = 0;
                isJump = true;
            }
        }
        

        base.OnDamage(damage);
    }


    public override void OnActionEnd(ActionSkillTable.Data endskill)
    {
        base.OnActionEnd(endskill);
        if (endskill.skillId == Monster_2000.TunamiJumpSkillId)
        {
            isJump = false;
            jumpTimer = 0f;
        }
    }

    public override int GetNextSkillId()
    {
        if (isJump == true)
        {
            return Monster_2000.TunamiJumpSkillId;
        }

        return base.GetNextSkillId();
    }
}
