/*
 * Shakes or sways its own GameObject with one named iTween chosen by mode. Each mode reads its
 * settings from its own ShakeInfo. SetShakeMode always stops the previous motion and puts the
 * object back at local origin first, so NONE just stops.
 */
using UnityEngine;

public class UI_TalkShake : MonoBehaviour
{
	[SerializeField] public ShakeInfo ShakeQuake_H;
	[SerializeField] public ShakeInfo ShakeQUake_V;
	[SerializeField] public ShakeInfo ShakeFury;
	[SerializeField] public ShakeInfo ShakeCOLD;
	[SerializeField] public ShakeInfo ShakeFUWA;

	[System.Serializable]
	public class ShakeInfo
	{
		/// <summary>
		/// duration is the tween time. unitVector is the shake amount, or the target position for
		/// FUWA. easeType is only read by FUWA.
		/// </summary>
		public float		duration;
		public Vector3		unitVector;
		public iTween.EaseType	easeType;
	}

	public enum Mode
	{
		NONE,
		QUAKE_H,
		QUAKE_V,
		FURY,
		COLD,
		FUWA
	}
	string mEaseNameShake = "shake";

	public void SetShakeMode(Mode mode)
	{
		StopShake();
		// ゆれの制御
		ShakeInfo shake = null;
		// Only COLD uses this callback. It runs one shake, then snaps back to the origin.
		System.Action onShakeComplete = () =>
		{
			StopShake();
		};
		switch(mode)
		{
			case Mode.QUAKE_H:
				shake = ShakeQuake_H;
				iTween.ShakePosition(gameObject, iTween.Hash(
					"name",		mEaseNameShake,
					"time",		shake.duration,
					"amount",	shake.unitVector,
					"islocal",	true,
					"looptype",	iTween.LoopType.loop
					));
				break;

			case Mode.QUAKE_V:
				shake = ShakeQUake_V;
				iTween.ShakePosition(gameObject, iTween.Hash(
					"name",		mEaseNameShake,
					"time",		shake.duration,
					"amount",	shake.unitVector,
					"islocal",	true,
					"looptype",	iTween.LoopType.loop
					));
				break;

			case Mode.FURY:
				shake = ShakeFury;
				iTween.ShakePosition(gameObject, iTween.Hash(
					"name",		mEaseNameShake,
					"time",		shake.duration,
					"amount",	shake.unitVector,
					"islocal",	true,
					"looptype",	iTween.LoopType.loop
					));
				break;

			case Mode.COLD:
				shake = ShakeCOLD;
				iTween.ShakePosition(gameObject, iTween.Hash(
					"name",		mEaseNameShake,
					"time",		shake.duration,
					"amount",	shake.unitVector,
					"islocal",	true,
					"oncomplete",	onShakeComplete
					));
				break;

			case Mode.FUWA:
				shake = ShakeFUWA;
				// FUWA moves between the origin and unitVector and back, endlessly, with its own
				// easing.
				iTween.MoveTo(gameObject, 
					iTween.Hash(
					"name",			mEaseNameShake,
					"position",		shake.unitVector,
					"time",			shake.duration,
					"islocal",		true,
					"looptype",		iTween.LoopType.pingPong,
					"easetype",		shake.easeType
					));
				break;

			default:
				break;
		}
	}

	public void StopShake()
	{
		iTween.StopByName(gameObject, mEaseNameShake);
		// Assumes the object rests at local origin, so anything placed elsewhere is moved to zero.
		gameObject.transform.localPosition = Vector3.zero;
	}
}
