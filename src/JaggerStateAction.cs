/*
 * For any skill other than 11001200, erases the Monster_1000 owner's fire-breath area with 0.25
 * before running the base action entry.
 */
using UnityEngine;

public class JaggerStateAction : CharacterStateAction
{
	public JaggerStateAction( Monster_1000 p ) : base( p ) { }

	public override void OnEnter( IState prev_state )
	{
		Monster_1000 m = owner as Monster_1000;
		if ( this.SkillId != 11001200 )		// 攻撃スキルではなかったら
			m.ErasefireBreathArea(0.25f);			// ブレスを吐く攻撃が中断されたら火柱を消す

		base.OnEnter( prev_state );
	}
}
