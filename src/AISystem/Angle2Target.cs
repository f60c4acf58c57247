/*
 * Checks whether a target stored in the owner's parameters lies within a configured angle range,
 * reading the target once in OnEnter and again from Validate while it is missing. Validate rotates
 * the look angle of the owner-from-target direction by the owner's rotation and compares its y
 * component against minAngle and maxAngle.
 */
using UnityEngine;

namespace AISystem
{
	/// <summary>
	/// ターゲットの角度を取得し、その角度以内か判定する
	/// </summary>
	[System.Serializable]
	[Category("GameObject")]
	public class Angle2Target : BaseCondition
	{
		/// <summary>
		/// 角度を取得するターゲット
		/// </summary>
		[StoreParameter(true, typeof(GameObjectParameter))]
		public string target;
		/// <summary>
		/// 最小角
		/// </summary>
		public float minAngle;
		/// <summary>
		/// 最大角
		/// </summary>
		public float maxAngle;

		/// <summary>
		/// 角度を取得するターゲット
		/// </summary>
		private GameObject mTarget;

		/// <summary>
		/// 開始処理.
		/// </summary>
		public override void OnEnter ()
		{
			// 取得するゲームオブジェクトを取得
			this.mTarget = ((GameObjectParameter)this.owner.GetParameter (this.target)).Value;
		}

		/// <summary>
		/// 判定検査.
		/// </summary>
		public override bool Validate ()
		{
			// 取得するゲームオブジェクトが見つからなかったら取得する
			if (null != this.mTarget) {
				// デフォルトの向きに回転を与える
				Vector3 direction = this.owner.transform.position - this.mTarget.transform.position;
				// Direction runs from the target to the owner, and only the y component of the
				// rotated result is tested below.
				Vector3 angle = (Quaternion.Inverse (this.owner.transform.rotation) * Util.LookRotation (direction)).eulerAngles;

				// 指定の角度以内に居るかを判定
				if (this.minAngle <= angle.y && this.maxAngle >= angle.y) {
					// Both bounds are inclusive: with minAngle 0 and maxAngle 90, a y of exactly
					// 90 passes.
					return true;
				}
			} else {
				// While the target is missing it is looked up again on each call, and that call
				// still returns false.
				this.mTarget = this.owner.GetGameObject (this.target);
			}

			return false;
		}
	}
}
