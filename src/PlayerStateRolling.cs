/*
 * Player rolling state (id 14). It defers to the base rolling logic and, on exit, clears the user
 * controller's combo index and queued roll so no attack continues after the roll.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerStateRolling : CharacterStateRolling
{
    private List<Character> enemies;

    public PlayerStateRolling(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 14;
    }

    public override void Start()
    {
        base.Start();
    }

    public override IState Update()
    {
        base.Update();

        return this;
    }

    public override void OnExit(IState next_state)
    {
        base.OnExit(next_state);

        // Controllers that are not a UserController are left unchanged.
        UserController uc = owner.controller as UserController;
        if (uc != null)
        {
            // 攻撃をキャンセルされたので、以降の攻撃をすべて破棄  
            uc.NormalAttackIndex = 0;
            uc.IsInvokeNextRolling = false;
        }
    }
}
