/*
 * Handles town touch input for the player. Single-finger touch and release drive the virtual stick
 * and movement. A short tap while idle in MyHome mode makes the player wave at its current
 * TownCharacter target, and that character then stops, turns and greets back. Any event with more
 * than one finger down is ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TownUserController : UserControllerBase
{
    /// <summary>
    /// 初期化 親クラスの初期化可能処理
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Assigned after base.Awake(), so FrontFriend is the mode left in place when Awake
        // finishes.
        targetMode = ControllerBase.TargetMode.FrontFriend;
    }

    //-------------------------------------------------------------------------
    //
    // タップイベント
    //
    //-------------------------------------------------------------------------
    protected override void OnTouch(Vector2 pos)
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        ControlOnTouch();
    }
    protected override void OnTouchUp(Vector2 pos)
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        ControlOnTouchUp();
    }

    protected override void OnShortTap(Vector2 pos)
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        // 挨拶
        // 通常状態の時だけ
        if (UICamera.lastHit.collider != null)
        {
            // UIの方が優先
            return;
        }

        if (!(owner.StateContext.CurrentState is CharacterStateIdle))
        {
            return;
        }

        // The greeting uses the owner's current TargetObject, not the tapped point; a target that
        // is not a TownCharacter gives null and nothing happens.
        TownCharacter chara = owner.TargetObject as TownCharacter;
        if (chara != null)
        {
            // A target already in an action state is not interrupted.
            if (chara.StateContext.CurrentState is CharacterStateAction)
            {
                return;
            }

            if (Singleton<TownManager>.I.NowPlayingMode == TownManager.PlayingMode.MyHome)
            {
                Player player = owner as Player;

                // 相手の方を向く
                Vector3 dir = chara.myTransform.position - owner.myTransform.position;
                dir.y = 0f;
                owner.TargetRotate = Util.LookRotation(dir);

                // 挨拶アニメ
                CharacterStateAction state = player.PlayEmotion(Refer.EmotionType.Handwaving);
                state.isLookTarget = true;

                // -dir points from the other character back to the player, so it turns to face the
                // waver.
                StartCoroutine(Greet(chara, -dir, 1.0f));

            }
        }
    }

    /// <summary>
    /// With delay 1.0 the other character stops at once, turns at 0.5 seconds and greets at 1.0
    /// seconds.
    /// </summary>
    IEnumerator Greet(TownCharacter tc, Vector3 dir, float delay)
    {
        tc.Idle();      // 一旦止めて

        yield return new WaitForSeconds(delay * 0.5f);

        // 相手の方を向く
        tc.TargetRotate = Util.LookRotation(dir);

        yield return new WaitForSeconds(delay * 0.5f);

        tc.Greet();
    }
    //-------------------------------------------------------------------------
    //
    // 各プレイヤー毎のタッチ処理
    //
    //-------------------------------------------------------------------------
    private void ControlOnTouch()
    {
        if (IsInvalidOnTouch())
        {
            virtualStick.SetVirtualStickDisp(false);
            return;
        }

        // スティックの向きを決める
        if (virtualStick.StickDirection.magnitude < 20.0f)
        {
            player.MoveSpeed = 0.0f;
        }
        else
        {
            // In Normal acting mode a deflected stick returns early, so there is no move and no
            // stick display.
            if (player.ActingAction == Character.ActingActionMode.Normal)
            {
                return;
            }
            virtualStick.UpdatePowerStick();
            Move();

            // 仮想スティック表示
            if (!virtualStick.IsDispVirtualStick)
            {
                virtualStick.SetVirtualStickDisp(true);
            }
        }
    }

    /// <summary>
    /// 指を離した時の共通処理
    /// </summary>
    private void ControlOnTouchUp()
    {
        virtualStick.OnTouchUpArrowAction();

        // 移動してなかったら待機モーションに戻す
        int stateID = player.StateContext.CurrentState.GetID();
        // On release, only MoveToTarget and Idle states are set back to Idle; other states, such
        // as actions, are left running.
        if (stateID == (int)Character.StateID.MoveToTarget || stateID == (int)Character.StateID.Idle)
        {
            player.Idle();
        }
    }
}  // class
