/*
 * Reads a named bool parameter from the owner once when the condition starts and reports whether
 * it equals the configured check.
 */
using UnityEngine;

namespace AISystem
{
	/// <summary>
	/// 指定パラメータのbool型を調べる
	/// </summary>
	[System.Serializable]
	[Category("Parameter")]
	public class GetParameterBool : BaseCondition
	{
		/// <summary>
		/// 取得するパラメータ名
		/// </summary>
		[StoreParameter(true, typeof(BoolParameter))]
		public string parameterName;
		/// <summary>
		/// チェック
		/// </summary>
		public bool check;

		/// <summary>
		/// 取得した値
		/// </summary>
		private bool mTarget;

		/// <summary>
		/// 開始処理.
		/// </summary>
		public override void OnEnter ()
		{
			// パラメータの値を取得
			this.mTarget = ((BoolParameter)this.owner.GetParameter (this.parameterName)).Value;
		}

		/// <summary>
		/// 判定検査.
		/// </summary>
		public override bool Validate ()
		{
			// Uses the value captured in OnEnter, so later changes to the parameter go unseen
			// until the condition is entered again.
			return this.mTarget == this.check; // パラメータを判定
		}
	}
}
