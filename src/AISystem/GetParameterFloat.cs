/*
 * Reads a named float parameter from the owner once at OnEnter and, on each Validate, compares
 * that captured value against a fixed threshold using the selected comparer.
 */
using UnityEngine;

namespace AISystem
{
	/// <summary>
	/// 指定パラメータのfloat型を調べる
	/// </summary>
	[System.Serializable]
	[Category("Parameter")]
	public class GetParameterFloat : BaseCondition
	{
		/// <summary>
		/// 取得するパラメータ名
		/// </summary>
		[StoreParameter(true, typeof(FloatParameter))]
		public string parameterName;
		/// <summary>
		/// 判定記号
		/// </summary>
		public FloatComparer comparer;
		/// <summary>
		/// 判定値
		/// </summary>
		public float value;

		/// <summary>
		/// 取得した値
		/// </summary>
		private float mTarget;

		/// <summary>
		/// 開始処理.
		/// </summary>
		public override void OnEnter ()
		{
			// パラメータの値を取得
			this.mTarget = ((FloatParameter)this.owner.GetParameter (this.parameterName)).Value;
		}

		/// <summary>
		/// 判定検査.
		/// </summary>
		public override bool Validate ()
		{
			// パラメータを判定
			switch (this.comparer) {
			// The comparison is strict, so a parameter of 2.0 against a value of 2.0 fails for
			// Greater.
			case FloatComparer.Greater:
				return this.mTarget > this.value;
			case FloatComparer.Less:
				return this.mTarget < this.value;
			case FloatComparer.GreaterEqual:
				return this.mTarget >= this.value;
			case FloatComparer.LessEqual:
				return this.mTarget <= this.value;
			}

			// Any other comparer reaches here and fails.
			return false;
		}
	}
}
