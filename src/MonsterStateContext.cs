/*
 * Syncs only the last-damaged state, and only when the character rule also agrees.
 */
using UnityEngine;

/// <summary>
/// モンスターステートコンテキスト
/// </summary>
public class MonsterStateContext : CharacterStateContext<Monster> {
  protected override bool isSyncState(IState state) {
    bool ret = false;
    switch (state.GetID()){
      case (int)Monster.STATE_ID.LAST_DAMAGED: 
        ret = true;
        break;
    }
    // The non-short-circuit & makes the base call run every time, so its idle timer keeps
    // advancing.
    return ret & base.isSyncState(state);
  }
}
