/*
 * The part of UI_UnitEnhanceDetail that words the soul-board node's state: Setup shows the
 * message returned here, in the colour it gives back.
 */
using UnityEngine;

public partial class UI_UnitEnhanceDetail : MonoBehaviour
{
    /// <summary>
    /// ノードの状態メッセージ
    /// Learned, then a previous node not yet learned, then locked, then short of runes and/or
    /// soul, else learnable. Red for the ones that can't be opened.
    /// </summary>
    string GetStatusMessage(UI_UnitEnhanceTreeItem prevItem, out Color color)
    {
        Message.Common_msg msg;
        if (treeItem.m_Skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Learned)
        {
            msg = Message.Common_msg.SOULBOARD_OPENED;
        }
        else if (prevItem != null && prevItem.m_Skill.learnStatus != (int)SkillTreeListModel.Skill.LearnStatusIndex.Learned)
        {
            msg = Message.Common_msg.SOULBOARD_DISABLE_OPEN_PREV;
        }
        else if (treeItem.m_Skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Lock)
        {
            msg = Message.Common_msg.SOULBOARD_DISABLE_OPEN_LOCK;
        }
        else if (!IsEnoughRune() && !IsEnoughSoul())
        {
            msg = Message.Common_msg.SOULBOARD_DISABLE_OPEN_RUNE_SOUL;
        }
        else if (!IsEnoughRune())
        {
            msg = Message.Common_msg.SOULBOARD_DISABLE_OPEN_RUNE;
        }
        else if (!IsEnoughSoul())
        {
            msg = Message.Common_msg.SOULBOARD_DISABLE_OPEN_SOUL;
        }
        else
        {
            msg = Message.Common_msg.SOULBOARD_ENABLE_OPEN;
        }

        color = (msg == Message.Common_msg.SOULBOARD_ENABLE_OPEN || msg == Message.Common_msg.SOULBOARD_OPENED)
            ? UI_UnitEnhanceTree.stockStringColor : Color.red;
        return MessageManager.I.GetMessage(msg);
    }
}
