using UnityEngine;

namespace AISystem
{
	/// <summary>
	/// 対象者の行動可能を取得する
	/// </summary>
	[System.Serializable]
	[Category("Character")]
	public class IsAttackable : BaseCondition
	{
		/// <summary>
		/// 対象者
		/// </summary>
		[StoreParameter(false, "Owner", typeof(GameObjectParameter))]
		public string who;

		/// <summary>
		/// 行動スキルID
		/// </summary>
		[StoreParameter(false, "Value", typeof(IntParameter))]
		public string actionSkillId;

		/// <summary>
		/// 行動スキルID
		/// </summary>
		public int value;

		/// <summary>
		/// 対象者
		/// </summary>
		private Character mTarget;

		/// <summary>
		/// 判定の反転フラグ
		/// </summary>
		public bool isValid = true;

		/// <summary>
		/// 行動スキルID
		/// </summary>
		private int skillId = -1;

		/// <summary>
		/// 開始処理.
		/// </summary>
		public override void OnEnter ()
		{
			// 対象者を設定
			this.mTarget = (this.who == "Owner" || string.IsNullOrEmpty (this.who) ? this.owner.gameObject : ((GameObjectParameter)this.owner.GetParameter (this.who)).Value).GetComponent<Character> ();
			// 行動スキルIDを設定
			this.skillId = (this.actionSkillId == "Value" || string.IsNullOrEmpty (this.actionSkillId) ? this.value : ((IntParameter)this.owner.GetParameter (this.actionSkillId)).Value);
		}

		/// <summary>
		/// 判定検査.
		/// </summary>
		public override bool Validate ()
		{
			// 判定
			return (null == this.mTarget ? false : this.isValid ? this.mTarget.controller.IsActionEable (true, this.skillId) : !this.mTarget.controller.IsActionEable (true, this.skillId));
		}
	}
}
