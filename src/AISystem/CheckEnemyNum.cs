/*
 * Counts the enemies of a group by merging two sources, then tests the count against a fixed value
 * with the chosen comparer. Validate first takes the stage data of every character that
 * CharacterManager lists for the group. It then adds the living enemies of the current stage in
 * InGameManager that belong to the group, skipping ones already taken.
 */
using System;
using System.Collections.Generic;
using AISystem;

namespace AISystem
{
    [Serializable]
    [Category("Stage")]
    public class CheckEnemyNum : BaseCondition
    {
        public IntComparer comparer;
        public int value;
        //チェックしたいグループ
        public int gloupId = -1;

        public CheckEnemyNum()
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
            var temp = new List<InGameManager.Enemy>();
            List<Character> enemies = CharacterManager.I.GetEnemiesFromGroup(gloupId);
            if( enemies != null){
                foreach(var enemy in enemies)
                {
                    // 敵の組み合わせと今回の調査対象に含まれないグループをonした場合は
                    // おかしいので注意
                    temp.Add(enemy.stageEnemyData);
                }
            }

            // 敵生存数
            var stage = InGameManager.I.stages[InGameManager.I.currentStageId];
            // A gloupId of -1 takes living enemies from every group in this loop, while the
            // CharacterManager lookup above still receives -1 as given.
            foreach (var enemy in stage.enemies)
            {
                // Calc whole alived units.
                if (enemy.IsAlive == false)
                    continue;

                // Skip units except target group
                if (gloupId != -1 && gloupId != enemy.data.group)
                    continue;

                // 既に含まれているのはスルー
                if (temp.Contains(enemy)) continue;
                // Example: the group list gives A and B and the stage has A, C and D alive in the
                // group, so Contains skips A and the count is 4.
                temp.Add(enemy);
            }

            int enemyNum = temp.Count;

            switch (comparer)
            {
                case IntComparer.Equal:
                    return enemyNum == value;

                case IntComparer.NotEqual:
                    return enemyNum != value;

                case IntComparer.Greater:
                    return enemyNum > value;

                case IntComparer.Less:
                    return enemyNum < value;
            }

            // Comparers outside the four handled values give false.
            return false;
        }
    }
}
