/*
 * Syncs only the door's open and close states; any other state ID is not synced.
 */
using UnityEngine;

/// <summary>
/// ドアステートコンテキスト
/// </summary>
public class DoorStateContext : StateContext<Door> {
  protected override bool isSyncState(IState state) { 
    switch(state.GetID()){
    case (int)Door.StateID.OPEN:
    case (int)Door.StateID.CLOSE: 
      return true;
    }
    return false;
  }
}
