/*
 * Marks the stage-in, playing, stage-change, fail and clear states as synced. SetState drops a
 * call for such a state when the game is in coop, this client is not the room owner, and sync is
 * required; otherwise it defers to the base.
 */
using UnityEngine;

public class StageManagerStateContext : StateContext<StageManager> {

    public override void SetState(IState state, bool isRequiredSync = true) {
        if (isIgnoreState (state, isRequiredSync)) {
            return;
        }

        base.SetState (state, isRequiredSync);
    }

    protected override bool isSyncState(IState state) { 
        switch(state.GetID()){
        case (int)STAGE_MANAGER_STATE_ID.STAGEIN:
        case (int)STAGE_MANAGER_STATE_ID.Playing:
        case (int)STAGE_MANAGER_STATE_ID.STAGECHANGE:
        case (int)STAGE_MANAGER_STATE_ID.STAGE_FAIL:
        case (int)STAGE_MANAGER_STATE_ID.STAGE_CLEAR:
           return true;
        }
        return false;
    }

    private bool isIgnoreState(IState state, bool isRequiredSync) {
        if (Singleton<CoopManager>.IsValid () == false) {
            return false;
        }

        if (state == null) {
            return false;
        }

        // Null states and a missing CoopManager are never ignored. For example, a non-owner
        // setting Playing with isRequiredSync false still goes through.
        return Singleton<CoopManager>.I.IsCoop && Singleton<CoopManager>.I.IsRoomOwner() == false && isSyncState( state ) && isRequiredSync;
    }

}
