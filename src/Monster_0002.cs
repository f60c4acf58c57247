/*
 * Small monster with a drop mode. While isDropping, idle, walk and run all play one fixed clip,
 * and the monster cannot be targeted, sits on the CharacterIgnore layer and ignores all damage.
 * Stealthy walks pick a left or right clip, and death plays its own sound.
 */
using UnityEngine;

public class Monster_0002 : LowMonster
{
	private bool isDropping = false;
	//----------------------------------------------------------------------

	//----------------------------------------------------------------------
	// 初期化
	//----------------------------------------------------------------------
	public Monster_0002() : base()
	{
	}


	//----------------------------------------------------------------------
	// モーション
	//----------------------------------------------------------------------
	public override void PlayMotionIdle()
	{
		string animationName = string.Empty;
		if(isDropping) {
			animationName = "anm_10002103_l";
		} else {
			animationName = GetMotionName((int)MotionName.Stand);
		}
		// A missing clip is only logged, and currentAnimationName stays unchanged.
		if(animation.GetClip(animationName)!=null) {
			currentAnimationName = animationName;
			Motion.CrossFade(animation, currentAnimationName);
		} else {
			Debug.LogError("not exist anime clip!:"+animationName);
		}
	}
	public override void PlayMotionWalk()
	{
		string animationName = string.Empty;
		if(isDropping) {
			animationName = "anm_10002103_l";
		} else {
			animationName = GetMotionName((int)MotionName.WalkMale);
		}
		if(animation.GetClip(animationName)!=null) {
			currentAnimationName = animationName;
			Motion.CrossFade(animation, currentAnimationName);
		} else {
			Debug.LogError("not exist anime clip!:"+animationName);
		}
	}
	public override void PlayMotionRun()
	{
		string animationName = string.Empty;
		if(isDropping) {
			animationName = "anm_10002103_l";
		} else {
			animationName = GetMotionName((int)MotionName.WalkMale);
		}
		if(animation.GetClip(animationName)!=null) {
			currentAnimationName = animationName;
			Motion.CrossFade(animation, currentAnimationName);
		} else {
			Debug.LogError("not exist anime clip!:"+animationName);
		}
	}
	public override void PlayWalkStealthily(bool isRight)
	{
		// The base runs first, so its motion is replaced right away by the side-specific clip when
		// that clip exists.
		base.PlayWalkStealthily(isRight);
		string animationName = isRight ? "anm_10002012_right" : "anm_10002012_left";
		if(animation.GetClip(animationName)!=null) {
			currentAnimationName = animationName;
			Motion.CrossFade(animation, currentAnimationName);
		} else {
			Debug.LogError("not exist anime clip!:"+animationName);
		}
	}


	void SetDropFlag(bool flag)
	{
		isDropping = flag;	// 戦闘と完全に復帰するまでのフラグ
		// Targetability and layer always follow the flag, so clearing it restores the Monster
		// layer.
		if(flag) {
			IsTargetable = false;
			this.gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
		} else {
			IsTargetable = true;
			this.gameObject.layer = LayerMask.NameToLayer("Monster");
		}
	}

	void SetStateCautionIdle()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 1.5f, 2.0f, 1, true), true);
	}

	public override void Damage(DamageData damage)
	{
		// While dropping, the hit is discarded before Monster.Damage, so the AI is not woken and
		// no allies are called.
		if(!isDropping) {
			base.Damage(damage);
		}
	}
	public override void Death()
	{
		base.Death();
		// Played after the base death handling.
		Singleton<SoundManager>.I.Play(SoundManager.SE.HoshiTanukiDeath,false);
	}
}
