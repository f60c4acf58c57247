/*
 * Reads a named int parameter from the owner once at OnEnter and, on each Validate, compares that
 * captured value with a fixed number using the selected comparer.
 */
using UnityEngine;

namespace AISystem
{
	/// <summary>
	/// 指定パラメータのint型を調べる
	/// </summary>
	[System.Serializable]
	[Category("Parameter")]
	public class GetParameterInt : BaseCondition
	{
		/// <summary>
		/// 取得するパラメータ名
		/// </summary>
		[StoreParameter(true, typeof(IntParameter))]
		public string parameterName;
		/// <summary>
		/// 判定記号
		/// </summary>
		public IntComparer comparer;
		/// <summary>
		/// 判定値
		/// </summary>
		public int value;

		/// <summary>
		/// 取得した値
		/// </summary>
		private int mTarget;

		/// <summary>
		/// 開始処理.
		/// </summary>
		public override void OnEnter ()
		{
			// パラメータの値を取得
			this.mTarget = ((IntParameter)this.owner.GetParameter (this.parameterName)).Value;
		}

		/// <summary>
		/// 判定検査.
		/// </summary>
		public override bool Validate ()
		{
			// パラメータを判定
			switch (this.comparer) {
			case IntComparer.Equal:
				return this.mTarget == this.value;
			case IntComparer.NotEqual:
				return this.mTarget != this.value;
			// Strict: with value 3, a parameter of 3 fails here and for Less, and passes only
			// Equal.
			case IntComparer.Greater:
				return this.mTarget > this.value;
			case IntComparer.Less:
				return this.mTarget < this.value;
			}

			// A comparer outside the four handled cases always fails.
			return false;
		}
	}
}
