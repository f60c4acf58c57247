/*
 * Counts living allies through the character manager on every Validate and compares the count with
 * a fixed number, so the result follows the battle as it changes.
 */
using UnityEngine;

namespace AISystem
{
	/// <summary>
	/// 生存している味方プレイヤーの数を調べる
	/// </summary>
	[System.Serializable]
	[Category("Quest")]
	public class CheckAlivePlayerNum : BaseCondition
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
			// 味方プレイヤーの数を調べる
			int num = Singleton<CharacterManager>.I.SearchAliveFriends ().Count;

			// パラメータを判定
			switch (this.comparer) {
			case IntComparer.Equal:
				return num == this.value;
			case IntComparer.NotEqual:
				return num != this.value;
			case IntComparer.Greater:
				return num > this.value;
			case IntComparer.Less:
				// With value 2, this passes only while zero or one ally is alive.
				return num < this.value;
			}

			// Unhandled comparer values fall through and fail.
			return false;
		}
	}
}
