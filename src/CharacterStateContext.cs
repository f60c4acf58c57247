/*
 * Picks which character states are synced: every state except idle passes, and idle passes at most
 * once per 0.2 seconds of 3D delta time summed over calls.
 */
using UnityEngine;

/// <summary>
/// キャラクターステートコンテキスト
/// </summary>
public class CharacterStateContext<T> : StateContext<T> where T : Character {
	private const float SYNC_STATE_INTERVAL = 0.2f;
	// 強制的に一回は送りたいので、条件を満たしていればすぐ送れるように初期値を入れておく
	private float elapsedTime = SYNC_STATE_INTERVAL;

	protected override bool isSyncState(IState state){
		bool ret = true;
		// Time is added on every call, whatever the state, so an idle that follows a long stretch
		// of other states passes at once.
		elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;

		switch (state.GetID()) {
      case Character.STATE_IDLE:
			if( elapsedTime < SYNC_STATE_INTERVAL){
				ret = false;
			}else{
				elapsedTime = 0;
			}
			break;
		}

		return ret;
	}
}
