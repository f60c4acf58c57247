/*
 * Player portrait that, when tapped, either continues a dead character or switches the controlled
 * character. Awake allows switching and hides the change button in co-op. OnClickCharacter checks
 * the game state, then either offers a continue dialog for a dead character or, in solo play,
 * swaps the current character for the tapped one. Switching sets IsPlayerChangeable to false on
 * both portraits, and nothing here sets it back.
 */
using UnityEngine;

public class UI_InGamePlayer : UI_InGameCharacter
{
    public UISprite charaChangeButton;


    public bool IsPlayerChangeable
    {
        get;
        set;
    }

    /// プレイヤー変更できるまでの残り時間？
    public float PlayerChangeableTimer
    {
        get;
        set;
    }


    private void Awake()
    {
        IsPlayerChangeable = true;
        PlayerChangeableTimer = 0f;

        // IsValid is checked first, so a missing manager counts as solo play.
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (isCoop)
        {
            this.charaChangeButton.gameObject.SetActive(false);
        }
    }


    /// キャラクタが押された時のコールバック
    private void OnClickCharacter(GameObject buttonObj)
    {
        if (!Singleton<InGameManager>.I.IsValidOperation)
        {
            return;
        }

        // A player must be attached to this portrait, since its slot drives every later check.
        int tempSlotNo = player.PlayerSlotNo;

        if (Singleton<InGameManager>.I.players[tempSlotNo] == null)
        {
            return;
        }

        Character myChara = Singleton<CharacterManager>.I.myChara;

        if (myChara == null)
        {
            return;
        }

        // Character.ActingActionMode == Character.ActingActionMode.Normal
        // のときは 切り替えられない
        if (Singleton<CoopManager>.I.IsCoop == false)
        {
            if (myChara.ActingAction == Character.ActingActionMode.Normal)
            {
                return;
            }

            // キャラクタが 憑依(sp回復) or 捕食中(生存) の時は切替できない
            if (myChara.GetStatus(Refer.Status.Conversion) != null || myChara.GetStatus(Refer.Status.Stickiness) != null)
            {
                return;
            }
        }


        //----- Check Technic11.3 below -----
        if (player.IsDead())
        {
            // Decides whether the continue dialog opens.
            bool flag = false;

            if (Singleton<CoopManager>.I.IsCoop)
            {
                // In co-op a dead portrait can be continued only while the local character is
                // alive and continues remain; with none left, an OK dialog explains this and the
                // continue dialog stays closed.
                flag = Singleton<CharacterManager>.I.myChara.IsAlive();

                if (Singleton<CoopManager>.I.canCoopContinue() == false)
                {
                    flag = false;
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.OK,
                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_NO_CONTINUE_COUNT)
                    );
                }
            }
            else
            {
                // In solo play a slot other than 4 qualifies when its object is inactive, and slot
                // 4 when it is active; either way the current character must still be changeable.
                if (tempSlotNo != 4)
                {
                    flag = !player.gameObject.activeInHierarchy;
                }
                else
                {
                    flag = player.gameObject.activeInHierarchy;
                }

                if (Singleton<InGameManager>.I.InGameUI.playerInfos[Singleton<InGameManager>.I.CurrentCharacterSlotNo].IsPlayerChangeable == false)
                {
                    flag = false;
                }
            }

            if (flag)
            {
                Singleton<InGameManager>.I.InGameUI.CallOneCharaContinueDialog(tempSlotNo);
            }

            // A dead character never reaches the switching code below.
            return;
        }


        //------ below is just for change character features -------

        if (Singleton<CoopManager>.I.IsCoop)
        {
            return;
        }

        // Slot 4 can be continued above but never switched to.
        if (tempSlotNo == 4)
        {
            return;
        }

        // わかりやすくするため
        if (Singleton<InGameManager>.I.InGameUI.playerInfos[tempSlotNo].IsPlayerChangeable == false ||
            Singleton<InGameManager>.I.InGameUI.playerInfos[Singleton<InGameManager>.I.CurrentCharacterSlotNo].IsPlayerChangeable == false)
        {
            // 基本切替不可能なケースが多いため スルーするぜ★
            return;
        }

        if (tempSlotNo == Singleton<InGameManager>.I.CurrentCharacterSlotNo)
        {
            // Tapping the current character does nothing.
            return;
        }

        // Both characters become unchangeable while switching
        Singleton<InGameManager>.I.InGameUI.playerInfos[Singleton<InGameManager>.I.CurrentCharacterSlotNo].IsPlayerChangeable = false;
        // Both portraits are locked before the swap, so further taps cannot start a second switch.
        Singleton<InGameManager>.I.InGameUI.playerInfos[tempSlotNo].IsPlayerChangeable = false;

        // myChara must be a Player for this cast. Example: with slot 0 current, tapping slot 2
        // returns slot 0's character and brings in slot 2.
        Singleton<InGameManager>.I.ReturnPlayer((Player)myChara);
        Singleton<InGameManager>.I.AppearPlayer(tempSlotNo);
    }
}
