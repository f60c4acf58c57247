/*
 * Status that moves the owner onto the attacker's team. The first Setup saves the original team id
 * and leader. Every Setup then switches the team, forces Idle, and replaces a UserController with
 * a FriendAIController led by the attacker. On destroy, a user-controlled owner gets a new
 * controller: a UserController if it is the manager's own character, otherwise a
 * FriendAIController following that character. The saved leader and team are then restored.
 */
using UnityEngine;

/// <summary>
/// 魅了（スキルなど）
/// </summary>
public class CharacterStatusConversion : CharacterStatus
{
    private Character defaultLeader;
    private bool isUser = false;
    private bool isFirstSetup = true;
    private int defaultTeamID = -1;

    public CharacterStatusConversion()
    {
    }

    public void Setup(Character owner, AttackTable.HitData hit, Character attacker)
    {
        base.Setup(owner, hit, 28);
        statusId = 6;

        // 初めてステータスを受けた時に更新する
        if (isFirstSetup)
        {
            defaultTeamID = owner.TeamID;
            defaultLeader = owner.controller.GetLeaderCharacter();
            isFirstSetup = false;
        }

        owner.TeamID = attacker.TeamID;
        owner.Idle(false);

        // ユーザーキャラは自動操作に切り替える
        UserController uc = owner.controller as UserController;
        if (uc != null)
        {
            isUser = true;
            Destroy(owner.controller);

            FriendAIController fc = owner.gameObject.AddComponent<FriendAIController>();
            fc.SetLeaderCharacter(attacker);
            owner.controller = fc;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops before restoring anything when the owner's object no longer exists, as when
        // quitting.
        if (owner.gameObject == null)
            return; // Quit

        // ユーザーキャラだったら元に戻す
        if (isUser)
        {
            // Removes the FriendAIController added during Setup before a replacement is attached.
            Destroy(owner.controller);
            if (Singleton<CharacterManager>.I.myChara == owner)
            {
                UserController uc = owner.gameObject.AddComponent<UserController>();
                uc.virtualStick = Singleton<InGameManager>.I.virtualStick;
                owner.controller = uc;
            }
            else
            {
                FriendAIController fc = owner.gameObject.AddComponent<FriendAIController>();
                fc.SetLeaderCharacter(Singleton<CharacterManager>.I.myChara);
                owner.controller = fc;
            }
        }

        owner.controller.SetLeaderCharacter(defaultLeader);
        owner.TeamID = defaultTeamID;
    }
}
