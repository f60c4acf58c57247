/*
 * Reads the total damage dealt from the game manager's result on every Validate and compares it
 * with a fixed number, keeping nothing between calls.
 */
using UnityEngine;

namespace AISystem
{
	/// <summary>
	/// 与ダメージ量を調べる
	/// </summary>
	[System.Serializable]
	[Category("Quest")]
	public class CheckDamageNum : BaseCondition
	{
		/// <summary>
		/// 判定記号
		/// </summary>
		public IntComparer comparer;
		/// <summary>
		/// 判定値
		/// </summary>
		public int value;

		/// <summary>
		/// 開始処理.
		/// </summary>
		public override void OnEnter ()
		{
		}

		/// <summary>
		/// 判定検査.
		/// </summary>
		public override bool Validate ()
		{
			// 与ダメージ量を調べる
			int num = Singleton<InGameManager>.I.result.TotalDamageNum;

			// パラメータを判定
			switch (this.comparer) {
			case IntComparer.Equal:
				return num == this.value;
			case IntComparer.NotEqual:
				return num != this.value;
			case IntComparer.Greater:
				// Strict: with value 1000, a total of exactly 1000 fails here.
				return num > this.value;
			case IntComparer.Less:
				return num < this.value;
			}

			// Unhandled comparer values fall through and fail.
			return false;
		}
	}
}
