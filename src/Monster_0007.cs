/*
 * Low-tier monster that adds a caution idle with fixed settings and plays one clip for stealthy
 * walking on either side.
 */
using UnityEngine;

/// <summary>
/// 陰陽師
/// </summary>
public class Monster_0007 : LowMonster
{
	public Monster_0007()
	{

	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update ();
	}
	
	private void SetStateCautionIdle()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 1.5f, 2f, 1f , true));
	}

	public override void PlayWalkStealthily( bool isRight)
	{
		base.PlayWalkStealthily( isRight );

		string clipName = "anm_10007001";
		// When the clip is missing, the error is logged and currentAnimationName is left
		// unchanged.
		if( animation.GetClip( clipName ) != null ) {
			currentAnimationName = clipName;
			Motion.CrossFade(animation, currentAnimationName);
		} else {
			Debug.LogError("not exist anime clip!:" + clipName );
		}
	}
}
