/*
 * Stone boss with two weak points, a stomach and a head, each given a sphere collider and a
 * HitListener that forwards hits to this monster. Hits on the stomach are counted, and the count
 * is pushed to the AI runtime controller every frame as StomachDamageCount. SetupKnockDown and
 * RecoverStandUp switch the knock-down mode, which makes the head the weak point, turns off the
 * stomach collider and routes damage reactions to the knock-down state. Damage data is built per
 * hit object, with defence values taken from separate monster table entries for each weak point,
 * and the hit object's name is carried on to the reaction.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Monster_2001 : BossMonster, ICatchable
{
    public enum StateID : int
    {
        KnockDown = 20,
        // ダウン
        GetAngry,
        // 怒り
        Max,
    }
    #region -Member valiables-
    /// <summary>
    /// Stomach hits are counted only outside knock-down, and both SetupKnockDown and RecoverStandUp
    /// reset the count to 0.
    /// </summary>
    private int stmachDamageCount;
    private Transform weakTransformBody;
    private Transform weakTransformHead;
    private SphereCollider weakCollisionBody;
    private SphereCollider weakCollisionHead;
    /// <summary>
    /// Set by Attracted and cleared by Howling and SetupKnockDown. While it is true, Update pulls
    /// every active friend toward this monster.
    /// </summary>
    private bool isAttracted;   // 引っ張られている
    /// <summary>
    /// True between SetupKnockDown and RecoverStandUp; it chooses the branch taken in
    /// OnDamageReaction.
    /// </summary>
    private bool isKnockDown;   // 怒っている状態である.
    private AngleArea howlingArea;
    private Transform catcherTransform;

    // 捉えたキャラリスト
    private List<Character> catchCharas = new List<Character>();
    #endregion

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        RotateSpeed = 0.5f;
        // SearchTransform must find both weak-point bones. The colliders and HitListeners are
        // added at runtime, so they exist only after Awake.
        weakTransformBody = SearchTransform("WeakPoint_Stomach");
        weakCollisionBody = weakTransformBody.gameObject.AddComponent<SphereCollider>();
        weakCollisionBody.radius = 0.25f;
        // Only the stomach sphere is shifted, 0.2 units back along local z; the head sphere stays
        // centred on its bone.
        weakCollisionBody.center = new Vector3(0, 0, -0.2f);
        HitListener hit = weakTransformBody.gameObject.AddComponent<HitListener>();
        hit.SetSendCharacter(this);

        weakTransformHead = SearchTransform("WeakPoint_Head");
        weakCollisionHead = weakTransformHead.gameObject.AddComponent<SphereCollider>();
        weakCollisionHead.radius = 0.25f;
        hit = weakTransformHead.gameObject.AddComponent<HitListener>();
        hit.SetSendCharacter(this);

        // 通常は攻撃された方向を見ない
        isLookDamage = false;
    }

    /// <summary>
    /// 更新
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // 狙われている間はキャラクターを吸い込む
        if (isAttracted)
        {
            foreach (var chara in Singleton<CharacterManager>.I.GetFriends())
            {
                if (chara.gameObject.activeInHierarchy)
                {
                    Vector3 direction = chara.myTransform.position - myTransform.position;
                    // The direction is flattened to the horizontal plane and then reversed, so
                    // each friend moves toward the boss at 5 units per second. SimpleMove also
                    // applies gravity.
                    direction.y = 0;
                    direction.Normalize();
                    chara.characterController.SimpleMove(-direction * 5);
                }
            }
        }

        if (controller != null)
        {
            EnemyAIController aiController = controller as EnemyAIController;
            if (aiController != null
                && aiController.aiRuntimeController != null)
            {
                // Sent every frame so AI conditions see the latest stomach hit count.
                aiController.aiRuntimeController.SetInt("StomachDamageCount", stmachDamageCount);
            }
        }
    }

    /// <summary>
    /// 死亡
    /// </summary>
    public override void Death()
    {
        base.Death();

        // 吞まれたキャラ達を外に出す
        ReleaseChara();
    }

    /// <summary>
    /// 攻撃を受けた時のWeakPointを返す
    /// </summary>
    /// <returns></returns>
    public override Transform GetWeakPointTransform(StageObject attacker)
    {
        // The head is the weak point only while the knock-down state is current; every other state
        // uses the stomach.
        if (StateContext.CurrentState.GetID() != (int)StateID.KnockDown)
        {
            return weakTransformBody;
        }

        return weakTransformHead;
    }

    /// <summary>
    /// 気絶中のアニメーション
    /// </summary>
    public override void PlayMotionIdleStun()
    {
        PlayMotionIdle();
    }

    /// <summary>
    /// ダウンのアニメーション
    /// </summary>
    public void PlayMotionKnockDown()
    {
        animation.Stop();
        // Both clips are queued, so the second plays after the first, with 0.3-second fades.
        animation.CrossFadeQueued("anm_12001203", 0.3f);
        animation.CrossFadeQueued("anm_12001204", 0.3f);
    }

    /// <summary>
    /// 睡眠より優先
    /// </summary>
    protected override CharacterStatusStun Stun(AttackTable.HitData hit)
    {
        CharacterStatusStun stun = base.Stun(hit);

        animation.Stop();
        // Plays this monster's own stun clip after the base stun status is applied, replacing
        // whatever animation was running.
        animation.CrossFade("anm_12001003");

        return stun;
    }

    /// <summary>
    /// ノックバックが可能かどうか
    /// </summary>
    protected override bool CanKnockBack()
    {
        return false;
    }

    /// <summary>
    /// ダメージ処理.
    /// </summary>
    public override void Damage(DamageData damage)
    {
        base.Damage(damage);
    }

    /// <summary>
    /// ダメージ時のリアクション処理
    /// </summary>
    protected override void OnDamageReaction(DamageData damage)
    {
        base.OnDamageReaction(damage);

        // A dead monster skips both the stomach count and the knock-down reaction.
        if (IsDead())
        {
            return;
        }

        if (isKnockDown) // 怒り中状態
        {
            // カウントは不要. 弾かれた判定が出たら、怒りステートを解除する.
            StoneGolemStateKnockDown state = (StoneGolemStateKnockDown)StateContext.CurrentState;
            // The cast relies on the current state being the knock-down state whenever isKnockDown
            // is true.
            if (state != null)
            {
                state.OnDamageReaction();
            }
        }
        else // 通常状態
        {
            // HitObjName is set in CreateDamageData, so only hits on the stomach weak-point
            // collider raise the count.
            if (damage.HitObjName == "WeakPoint_Stomach")
            {
                stmachDamageCount ++;
            }
        }
    }

    /// <summary>
    /// ダメージ情報
    /// </summary>
    protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
    {
        MonsterTable.Data md = null;
        if (hitObj.name == "WeakPoint_Stomach")
        {
            // Each weak point reads its own monster table entry at an offset from monsterId. For
            // example, an id of 2001 reads 11001 for the stomach and 11101 for the head. Any other
            // hit object keeps the base defence.
            md = MonsterTable.Datas[monsterData.monsterId + 9000];
        }
        else if(hitObj.name == "WeakPoint_Head")
        {
            md = MonsterTable.Datas[monsterData.monsterId + 9000 +100];
        }

        StageObject.Defence newDefence = defence;
        if (md != null)
        {
            // Builds a new Defence in which only DefenseValue and the element-invalid flags are
            // copied from defence; every block value comes from the table entry.
            newDefence = new StageObject.Defence();
            newDefence.DefenseValue = defence.DefenseValue;
            newDefence.WeaponAttributeBlock.SlashBlock = md.slashBlock;
            newDefence.WeaponAttributeBlock.BeatBlock = md.beatBlock;
            newDefence.WeaponAttributeBlock.StabBlock = md.stabBlock;
            newDefence.WeaponAttributeBlock.MagicBlock = md.magicBlock;
            newDefence.AttributeBlock.FireBlock = md.fireBlock;
            newDefence.AttributeBlock.WaterBlock = md.waterBlock;
            newDefence.AttributeBlock.ThunderBlock = md.thunderBlock;
            newDefence.ElementInvalid.IsFireInvalid = defence.ElementInvalid.IsFireInvalid;
            newDefence.ElementInvalid.IsWaterInvalid = defence.ElementInvalid.IsWaterInvalid;
            newDefence.ElementInvalid.IsThunderInvalid = defence.ElementInvalid.IsThunderInvalid;
            newDefence.StatusAilmentsBlock.faint = md.faint;
            newDefence.StatusAilmentsBlock.flame = md.flame;
            newDefence.StatusAilmentsBlock.slow = md.slow;
            newDefence.StatusAilmentsBlock.shock = md.shock;
            newDefence.StatusAilmentsBlock.poison = md.poison;
            newDefence.StatusAilmentsBlock.dark = md.dark;
            newDefence.StatusAilmentsBlock.freeze = md.freeze;
            newDefence.StatusAilmentsBlock.knockBack[0] = md.knockBack1;
            newDefence.StatusAilmentsBlock.knockBack[1] = md.knockBack2;
            newDefence.StatusAilmentsBlock.knockBack[2] = md.knockBack3;
        }

        DamageData damage = ac.CreateDamageData(newDefence, isBackAttack);
        // Carries the hit object's name to OnDamageReaction, which counts stomach hits by it.
        damage.HitObjName = hitObj.name;

        return damage;
    }

    /// <summary>
    /// ダメージエフェクトを再生
    /// </summary>
    protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
    {
        // Passes this monster's center position and the attacker position to the damage's hit
        // effect.
        return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj);
    }
    //-------------------------------------------------
    #region - モーション用 -
    /// <summary>
    /// ダウン
    /// </summary>
    private void KnockDown()
    {
        StateContext.SetState(new StoneGolemStateKnockDown(this));
    }

    /// <summary>
    /// ダウンへの移行
    /// </summary>
    public void SetupKnockDown()
    {
        weakCollisionBody.enabled = false;
        stmachDamageCount = 0;
        isAttracted = false;

        StopEffect(143);
        StopEffect(144);

        // Removing the howl area here means a later Howling call does nothing except clear
        // attraction.
        if (howlingArea != null)
        {
            Destroy(howlingArea.gameObject);
            howlingArea = null;
        }

        isKnockDown = true; // 怒り中状態に入った
    }

    /// <summary>
    /// ダウンからの復帰
    /// </summary>
    public void RecoverStandUp()
    {
        weakCollisionBody.enabled = true;
        stmachDamageCount = 0;

        isKnockDown = false; // 怒り中状態が解除された
    }

    /// <summary>
    /// 怒り状態時.回転速度を変える.
    /// </summary>
    public override float GetMoveToActionRotationSpeed()
    {
        // Always returns 1, whatever the state.
        return 1f;
    }

    #endregion
}
