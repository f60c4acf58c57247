/*
 * Plays the background music track whose enum value equals bgmId, with the flag true and no
 * callback, then finishes.
 */
using UnityEngine;
using AISystem;

namespace AISystem.Actions {
[System.Serializable]
[Category("Sound")]
public class PlayBGM : BaseAction {

	public int bgmId = 0;
	
	public PlayBGM() {}
	
	public override void OnEnter()
	{
		Singleton<SoundManager>.I.Play(( SoundManager.BGM )bgmId, true, null);
		
		Finish();
	}
}
}
