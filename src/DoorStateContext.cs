using UnityEngine;

/// <summary>
/// ドアステートコンテキスト
/// </summary>
public class DoorStateContext : StateContext<Door> {
  protected override bool isSyncState(IState state) { 
    switch(state.GetID()){
    case (int)Door.ANIME_STATE.Open:
    case (int)Door.ANIME_STATE.Close: 
      return true;
    }
    return false;
  }
}
