/*
 * Tracks per-character ailment build-up. Hits add to one integer per ailment type through
 * AddStatusGain, Update drains every value by 2 roughly every 2 units of DeltaTime3D, and the Is
 * checks plus GetKnockBackType compare the values with the thresholds in StatusAilmentsBlock. A
 * check that fires resets its value to 0, so each call both tests and consumes. IsFromHit tells
 * whether a hit feeds the hit's own elemental gains rather than the weapon's single stat. Update
 * also times the short push started by KnockBackPushed, so it must run every frame for
 * IsDuringKnockBackPushed to clear.
 */
using UnityEngine;

public class StatusAilments
{
    // 状態異常判定タイプ
    private enum StatusAilmentsType
    {
        /// <summary>
        /// Member order fixes each ailment's slot in currentHoardings and hoardingTimers, and the
        /// constructor sizes both arrays from the member count, so adding a member adds a slot.
        /// </summary>
        Flame,     // 火傷
        Slow,      // 減速
        Shock,     // 感電
        Poison,    // 毒
        Dark,      // 暗闇
        Freeze,    // 凍結
        Faint,     // 気絶
        KnockBack, // 吹き飛ばし
    }

    public enum KnockBackType
    {
        /// <summary>
        /// After None the members rise in strength, matching the thresholds knockBack[0],
        /// knockBack[1] and knockBack[2] that GetKnockBackType tests.
        /// </summary>
        None,
        Pushed,
        BendBackward,
        KnockBack,
    }
    /// <summary>
    /// Per-character thresholds; a threshold of 0 turns that ailment or knockback tier off.
    /// </summary>
    private StatusAilmentsBlock statusAilmentsBlock;

    /// <summary>
    /// Accumulated value for each StatusAilmentsType slot; Update never lets it fall below 0.
    /// </summary>
    private int[] currentHoardings;
    /// <summary>
    /// Time since each slot's last decay step; all slots advance by the same delta, so they step
    /// together.
    /// </summary>
    private float[] hoardingTimers;
    private int statusAilmentsTypeNum;
    /// <summary>
    /// Time since the last KnockBackPushed call, compared with 0.25 in UpdateKnockBackPushed.
    /// </summary>
    private float knockBackPushedTimer;
    /// <summary>
    /// True from KnockBackPushed until more than 0.25 has passed; it only clears while Update is
    /// being called.
    /// </summary>
    public bool IsDuringKnockBackPushed
    {
        get;
        private set;
    }
    /// <summary>
    /// The velocity passed to KnockBackPushed, doubled; it keeps its value after the flag clears.
    /// </summary>
    public Vector3 KnockBackPushedVelocity
    {
        get;
        private set;
    }
    /// <summary>
    /// Allocates zeroed arrays with one slot per ailment type and keeps the threshold block for
    /// every later check.
    /// </summary>
    public StatusAilments(StatusAilmentsBlock statusAilmentsBlock)
    {    
        // 状態異常判定タイプの数を取得
        statusAilmentsTypeNum = System.Enum.GetNames(typeof(StatusAilmentsType)).Length;

        // 状態異常判定用配列を生成
        currentHoardings = new int[statusAilmentsTypeNum];
        hoardingTimers = new float[statusAilmentsTypeNum];

        this.statusAilmentsBlock = statusAilmentsBlock;
    }

    /// <summary>
    /// Every slot loses 2 once more than 2 units of DeltaTime3D have gathered. A stored 5 becomes
    /// 3, then 1, then 0 over about 6 units of time.
    /// </summary>
    public void Update()
    {
        for (int i = 0; i < statusAilmentsTypeNum; ++i)
        {
            hoardingTimers[i] += Singleton<TimeManager>.I.DeltaTime3D;

            // The test is strictly greater than 2, and resetting to 0 drops any time past 2, so
            // steps never come closer than 2 units apart.
            if (hoardingTimers[i] > 2f)
            {
                hoardingTimers[i] = 0.0f;
                currentHoardings[i] -= 2;

                // Clamped at 0 so a long quiet spell never leaves a negative value that new hits
                // would first have to fill.
                if (currentHoardings[i] < 0)
                {
                    currentHoardings[i] = 0;
                }
            }
        }

        // The push timer runs here as well, so IsDuringKnockBackPushed depends on this Update
        // being called.
        UpdateKnockBackPushed();
    }


    /// <summary>
    /// Only ends the push state; starting it and zeroing the timer is done by KnockBackPushed.
    /// </summary>
    private void UpdateKnockBackPushed()
    {
        if (IsDuringKnockBackPushed)
        {
            knockBackPushedTimer += Singleton<TimeManager>.I.DeltaTime3D;
            if (knockBackPushedTimer > 0.25f)
            {
                IsDuringKnockBackPushed = false;
            }
        }
    }

    /// <summary>のけぞりの種類を取得します
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public KnockBackType GetKnockBackType(StatusData status)
    {
        // Tiers are tested from strongest to weakest, so the highest tier reached wins. With
        // thresholds 10, 20 and 30, a stored 25 returns BendBackward and resets to 0, while a
        // stored 15 returns Pushed.
        if (currentHoardings[(int)StatusAilmentsType.KnockBack] >= statusAilmentsBlock.knockBack[2]
            && statusAilmentsBlock.knockBack[2] != 0)
        {
            // 溜め値リセット
            currentHoardings[(int)StatusAilmentsType.KnockBack] = 0;

            // 吹き飛ばし
            return KnockBackType.KnockBack;
        } 
        
        if (currentHoardings[(int)StatusAilmentsType.KnockBack] >= statusAilmentsBlock.knockBack[1]
            && statusAilmentsBlock.knockBack[1] != 0)
        {
            // 溜め値リセット
            currentHoardings[(int)StatusAilmentsType.KnockBack] = 0;

            // 大のけぞり
            return KnockBackType.BendBackward;
        }
        
        // Pushed leaves the value in place, so later calls keep returning Pushed until decay
        // lowers it or more hits lift it to a higher tier.
        if (currentHoardings[(int)StatusAilmentsType.KnockBack] >= statusAilmentsBlock.knockBack[0]
            && statusAilmentsBlock.knockBack[0] != 0)
        {
            // 小のけぞり
            return KnockBackType.Pushed;
        }

        // のけぞり無し
        return KnockBackType.None;

    }

    /// <summary>のけぞり
    /// </summary>
    public void KnockBackPushed(Vector3 velocity)
    {
        // Restarts the 0.25 window even when a push is already running.
        IsDuringKnockBackPushed = true;
        KnockBackPushedVelocity = velocity * 2;
        knockBackPushedTimer = 0f;
    }

    /// <summary>ステータス異常溜め値を加算します。
    /// </summary>
    /// <param name="character"></param>
    /// <param name="status"></param>
    /// <param name="isDuringSuperArmor"></param>
    public void AddStatusGain(Character character, StatusData status, bool isDuringSuperArmor)
    {
        // There are four paths, chosen by attacker: a Character with a weapon hitting by action
        // skill, the same attacker without a skill, a Character without a weapon, and any other
        // attacker. On every path a slot only grows while the matching status is absent from
        // character, so values do not build during an active ailment. isDuringSuperArmor blocks
        // only faint and knockback.
        Character attackerCharacter = status.Attacker as Character;

        // キャラが取得できたか
        if (attackerCharacter != null)
        {
            // 武器があるか
            if (attackerCharacter.EquipWeapon != null)
            {
                // On both weapon paths the weapon's faint and knockBack are added on top of the
                // hit's own FaintGain and KnockBackGain.
                WeaponModel.Param weaponParam = attackerCharacter.EquipWeapon.param;

                // スキルから受けたか
                if (attackerCharacter.IsActionSkill(status.SkillId))
                {
                    // スーパーアーマ状態ではないなら
                    if (!isDuringSuperArmor)
                    {
                        // 各増加値を加算
                        if (character.GetStatus(Refer.Status.Stun) == null)
                        {
                            currentHoardings[(int)StatusAilmentsType.Faint] += weaponParam.faint + status.FaintGain;
                        }
                        if (character.GetStatus(Refer.Status.KnockBack) == null)
                        {
                            currentHoardings[(int)StatusAilmentsType.KnockBack] += weaponParam.knockBack + status.KnockBackGain;
                        }
                    }
                    {
                        // This block has no condition, so skill hits add the hit's elemental gains
                        // whether or not super armor is active.
                        if (character.GetStatus(Refer.Status.Burning) == null)
                        {   // 炎・燃焼
                            currentHoardings[(int)StatusAilmentsType.Flame] += status.FlameGain;
                        }
                        if (character.GetStatus(Refer.Status.SpeedDown) == null)
                        {   // 速度ダウン
                            currentHoardings[(int)StatusAilmentsType.Slow] += status.SlowGain;
                        }
                        if (character.GetStatus(Refer.Status.Shock) == null)
                        {   // 感電
                            currentHoardings[(int)StatusAilmentsType.Shock] += status.ShockGain;
                        }
                        if (character.GetStatus(Refer.Status.Poison) == null)
                        {   // 毒
                            currentHoardings[(int)StatusAilmentsType.Poison] += status.PoisonGain;
                        }
                        if (character.GetStatus(Refer.Status.Darkness) == null)
                        {   // 暗黒・暗闇
                            currentHoardings[(int)StatusAilmentsType.Dark] += status.DarkGain;
                        }
                        if (character.GetStatus(Refer.Status.Freeze) == null)
                        {   // 凍結
                            currentHoardings[(int)StatusAilmentsType.Freeze] += status.FreezeGain;
                        }

                    }
                }
                // スキルから受けていないなら
                else
                {
                    // スーパーアーマ状態ではないなら
                    if (!isDuringSuperArmor)
                    {
                        // 各増加値を加算
                        if (character.GetStatus(Refer.Status.Stun) == null)
                        {
                            currentHoardings[(int)StatusAilmentsType.Faint] += weaponParam.faint + status.FaintGain;
                        }
                        if (character.GetStatus(Refer.Status.KnockBack) == null)
                        {
                            currentHoardings[(int)StatusAilmentsType.KnockBack] += weaponParam.knockBack + status.KnockBackGain;
                        }
                    }

                    // 条件に合ったステータスを加算
                    switch (weaponParam.stat)
                    {
                        // Without a skill, only the ailment named by weaponParam.stat grows, by
                        // weaponParam.statGain. The hit's own elemental gains are ignored, and a
                        // stat outside 1 to 6 adds nothing.
                        case 1:     // 炎・燃焼
                            if (character.GetStatus(Refer.Status.Burning) == null) 
                            {
                                currentHoardings[(int)StatusAilmentsType.Flame] += weaponParam.statGain;
                            }
                            break;
                        case 2:   // 速度ダウン
                            if (character.GetStatus(Refer.Status.SpeedDown) == null)
                            {
                                currentHoardings[(int)StatusAilmentsType.Slow] += weaponParam.statGain;
                            }
                            break;
                        case 3:       // 感電
                            if (character.GetStatus(Refer.Status.Shock) == null)
                            {
                                currentHoardings[(int)StatusAilmentsType.Shock] += weaponParam.statGain;
                            }
                            break;
                        case 4:      // 毒
                            if (character.GetStatus(Refer.Status.Poison) == null)
                            {
                                currentHoardings[(int)StatusAilmentsType.Poison] += weaponParam.statGain;
                            }
                            break;
                        case 5:    // 暗黒・暗闇
                            if (character.GetStatus(Refer.Status.Darkness) == null)
                            {
                                currentHoardings[(int)StatusAilmentsType.Dark] += weaponParam.statGain;
                            }
                            break;
                        case 6:      // 凍結
                            if (character.GetStatus(Refer.Status.Freeze) == null)
                            {
                                currentHoardings[(int)StatusAilmentsType.Freeze] += weaponParam.statGain;
                            }
                            break;
                    }
                }
            }
            // 武器がないなら
            else
            {
                // スーパーアーマ状態ではないなら
                if (!isDuringSuperArmor)
                {
                    // 各増加値を加算
                    if (character.GetStatus(Refer.Status.Stun) == null)
                    {
                        // Without a weapon only the hit's own gains count, the same as the
                        // non-Character path below.
                        currentHoardings[(int)StatusAilmentsType.Faint] += status.FaintGain;
                    }
                    if (character.GetStatus(Refer.Status.KnockBack) == null)
                    {
                        currentHoardings[(int)StatusAilmentsType.KnockBack] += status.KnockBackGain;
                    }
                }

                // 全てのステータスを取得
                if (character.GetStatus(Refer.Status.Burning) == null)
                {   // 炎・燃焼
                    currentHoardings[(int)StatusAilmentsType.Flame] += status.FlameGain;
                }
                if (character.GetStatus(Refer.Status.SpeedDown) == null)
                {   // 速度ダウン
                    currentHoardings[(int)StatusAilmentsType.Slow] += status.SlowGain;
                }
                if (character.GetStatus(Refer.Status.Shock) == null)
                {   // 感電
                    currentHoardings[(int)StatusAilmentsType.Shock] += status.ShockGain;
                }
                if (character.GetStatus(Refer.Status.Poison) == null)
                {   // 毒
                    currentHoardings[(int)StatusAilmentsType.Poison] += status.PoisonGain;
                }
                if (character.GetStatus(Refer.Status.Darkness) == null)
                {   // 暗黒・暗闇
                    currentHoardings[(int)StatusAilmentsType.Dark] += status.DarkGain;
                }
                if (character.GetStatus(Refer.Status.Freeze) == null)
                {   // 凍結
                    currentHoardings[(int)StatusAilmentsType.Freeze] += status.FreezeGain;
                }
            }
        }
        // キャラであるか取得できないなら
        else
        {
            // スーパーアーマ状態ではないなら
            if (!isDuringSuperArmor)
            {
                // 各増加値を加算
                if (character.GetStatus(Refer.Status.Stun) == null)
                {
                    // Attackers that are not a Character, including a null Attacker, take the same
                    // route as a weaponless Character.
                    currentHoardings[(int)StatusAilmentsType.Faint] += status.FaintGain;
                }
                if (character.GetStatus(Refer.Status.KnockBack) == null)
                {
                    currentHoardings[(int)StatusAilmentsType.KnockBack] += status.KnockBackGain;
                }
            }


            // 全てのステータスを取得
            if (character.GetStatus(Refer.Status.Burning) == null)
            {   // 炎・燃焼
                currentHoardings[(int)StatusAilmentsType.Flame] += status.FlameGain;
            }
            if (character.GetStatus(Refer.Status.SpeedDown) == null)
            {   // 速度ダウン
                currentHoardings[(int)StatusAilmentsType.Slow] += status.SlowGain;
            }
            if (character.GetStatus(Refer.Status.Shock) == null)
            {   // 感電
                currentHoardings[(int)StatusAilmentsType.Shock] += status.ShockGain;
            }
            if (character.GetStatus(Refer.Status.Poison) == null)
            {   // 毒
                currentHoardings[(int)StatusAilmentsType.Poison] += status.PoisonGain;
            }
            if (character.GetStatus(Refer.Status.Darkness) == null)
            {   // 暗黒・暗闇
                currentHoardings[(int)StatusAilmentsType.Dark] += status.DarkGain;
            }
            if (character.GetStatus(Refer.Status.Freeze) == null)
            {   // 凍結
                currentHoardings[(int)StatusAilmentsType.Freeze] += status.FreezeGain;
            }
        }
    }
    /// <summary>攻撃の当たりの際に起こるか？
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public bool IsFromHit(StatusData status)
    {
        // Returns false only for a Character attacker with a weapon whose SkillId is not an action
        // skill; every other case, including non-Character attackers, returns true. These are
        // exactly the cases where AddStatusGain takes elemental gains from the hit rather than
        // from weaponParam.stat.
        Character attackerCharacter = status.Attacker as Character;

        // キャラが取得できたか
        if (attackerCharacter != null)
        {
            // 武器があるか
            if (attackerCharacter.EquipWeapon != null)
            {
                WeaponModel.Param weaponParam = attackerCharacter.EquipWeapon.param;

                // スキルから受けたか
                if (attackerCharacter.IsActionSkill(status.SkillId))
                {
                    return true;
                }
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// 気絶したか
    /// </summary>
    public bool IsFaint()
    {
        // 値が０なら起きない
        if (statusAilmentsBlock.faint == 0)
        {
            return false;
        }

        // 溜め値を超えたら
        if (currentHoardings[(int)StatusAilmentsType.Faint] >= statusAilmentsBlock.faint)
        {
            // 溜め値リセット
            currentHoardings[(int)StatusAilmentsType.Faint] = 0;
            // Checking consumes the value: with a faint threshold of 100 and 104 stored, this
            // returns true and leaves 0, the extra 4 is lost, and a second call in the same frame
            // returns false.
            return true;
        }
        return false;
    }

    //-----------------------------------------------

    /// <summary>
    /// 炎・燃焼が起こるか
    /// </summary>
    /// <returns></returns>
    public bool IsFlame()
    {
        // 値が０なら起きない
        if (statusAilmentsBlock.flame == 0)
        {
            return false;
        }

        // 溜め値を超えたら
        if (currentHoardings[(int)StatusAilmentsType.Flame] >= statusAilmentsBlock.flame)
        {
            // 溜め値リセット
            currentHoardings[(int)StatusAilmentsType.Flame] = 0;

            // The Flame slot is fed by FlameGain, or by weapon stat 1 on non-skill weapon hits.
            return true;
        }

        return false;
    }

    /// <summary>
    /// 速度ダウンが起こるか
    /// </summary>
    /// <returns></returns>
    public bool IsSlow()
    {
        // 値が０なら起きない
        if (statusAilmentsBlock.slow == 0)
        {
            return false;
        }

        // 溜め値を超えたら
        if (currentHoardings[(int)StatusAilmentsType.Slow] >= statusAilmentsBlock.slow)
        {
            // 溜め値リセット
            currentHoardings[(int)StatusAilmentsType.Slow] = 0;

            // The Slow slot is fed by SlowGain, or by weapon stat 2.
            return true;
        }

        return false;
    }

    /// <summary>
    /// 感電が起こるか
    /// </summary>
    /// <returns></returns>
    public bool IsShock()
    {
        // 値が０なら起きない
        if (statusAilmentsBlock.shock == 0)
        {
            return false;
        }

        // 溜め値を超えたら
        if (currentHoardings[(int)StatusAilmentsType.Shock] >= statusAilmentsBlock.shock)
        {
            // 溜め値リセット
            currentHoardings[(int)StatusAilmentsType.Shock] = 0;

            // The Shock slot is fed by ShockGain, or by weapon stat 3.
            return true;
        }

        return false;
    }

    /// <summary>
    /// 毒が起こるか
    /// </summary>
    /// <returns></returns>
    public bool IsPoison()
    {
        // 値が０なら起きない
        if (statusAilmentsBlock.poison == 0)
        {
            return false;
        }

        // 溜め値を超えたら
        if (currentHoardings[(int)StatusAilmentsType.Poison] >= statusAilmentsBlock.poison)
        {
            // 溜め値リセット
            currentHoardings[(int)StatusAilmentsType.Poison] = 0;

            // The Poison slot is fed by PoisonGain, or by weapon stat 4.
            return true;
        }

        return false;
    }

    /// <summary>
    /// 暗闇が起こるか
    /// </summary>
    /// <returns></returns>
    public bool IsDark()
    {
        // 値が０なら起きない
        if (statusAilmentsBlock.dark == 0)
        {
            return false;
        }

        // 溜め値を超えたら
        if (currentHoardings[(int)StatusAilmentsType.Dark] >= statusAilmentsBlock.dark)
        {
            // 溜め値リセット
            currentHoardings[(int)StatusAilmentsType.Dark] = 0;

            // The Dark slot is fed by DarkGain, or by weapon stat 5.
            return true;
        }

        return false;
    }

    /// <summary>
    /// 凍結が起こるか
    /// </summary>
    /// <returns></returns>
    public bool IsFreeze()
    {
        // 値が０なら起きない
        if (statusAilmentsBlock.freeze == 0)
        {
            return false;
        }

        // 溜め値を超えたら
        if (currentHoardings[(int)StatusAilmentsType.Freeze] >= statusAilmentsBlock.freeze)
        {
            // 溜め値リセット
            currentHoardings[(int)StatusAilmentsType.Freeze] = 0;

            // The Freeze slot is fed by FreezeGain, or by weapon stat 6.
            return true;
        }

        return false;
    }
}
