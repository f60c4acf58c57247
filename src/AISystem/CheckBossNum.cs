/*
 * Counts the bosses among the monsters of one enemy group and tests that count against a fixed
 * value with the chosen comparer. Validate does all the work, reading the group's list from
 * CharacterManager on every call so the result follows the group as it changes, and OnEnter keeps
 * no state.
 */
using System;
using System.Collections.Generic;
using AISystem;

namespace AISystem
{
    [Serializable]
    [Category("Stage")]
    public class CheckBossNum : BaseCondition
    {
        public IntComparer comparer;
        public int value;
        //チェックしたいグループ
        public int gloupId = -1;

        public CheckBossNum()
        {
        }


        public override void OnEnter()
        {
        }

        /// <summary>
        /// Check a condition.
        /// </summary>
        /// <returns><c>true</c>, if validate was successful, <c>false</c> otherwise.</returns>
        public override bool Validate()
        {
 
            List<Character> enemies = CharacterManager.I.GetEnemiesFromGroup(gloupId);
            // A group with no list always fails, whatever the comparer; an empty list still counts
            // zero bosses.
            if( enemies == null) return false; // グループがない

            // 敵のboss数
            int enemyBossNum = 0;
            foreach(var enemy in enemies)
            {
                // 敵の組み合わせと今回の調査対象に含まれないグループをonした場合は
                // おかしいので注意
                var mon = enemy as Monster;
                // Only Monster instances can be bosses, so other characters in the group are
                // skipped.
                if( mon == null ) continue;
                if( !mon.stageEnemyData.data.IsBoss() )continue;
                enemyBossNum++;
            }

            switch (comparer)
            {
                case IntComparer.Equal:
                    return enemyBossNum == value;

                case IntComparer.NotEqual:
                    return enemyBossNum != value;

                case IntComparer.Greater:
                    return enemyBossNum > value;

                case IntComparer.Less:
                    return enemyBossNum < value;
            }

            // Any comparer outside the four handled values gives false.
            return false;
        }
    }
}
