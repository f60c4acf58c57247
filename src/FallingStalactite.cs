/*
 * Falls repeatedly in game. It waits 4 to 5 seconds at a point 8 units above its placement, then
 * tweens down to y = 0 over 2 seconds. After landing it waits 1 second with its box collider off,
 * then jumps back up. The step field and a single timer carry this cycle across Update, the tween
 * callback and Ready.
 */
using UnityEngine;
public class FallingStalactite : PlacementObject
{
	private enum Step
	{
		Ready,
		Fall,
		Erase,
	}
	
	// 初期位置.
	private Vector3 defaultPosition = Vector3.zero;
	private BoxCollider boxCollider;
	private float timer;
	private float time;
	private Step step;
	private AttackCollision attackCollision; // 攻撃コリジョン

	protected override void Awake()
	{
		base.Awake();
		attackCollision				= gameObject.AddComponent(typeof(AttackCollision)) as AttackCollision;
		boxCollider					= GetComponent(typeof(BoxCollider)) as BoxCollider;
		attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
		attackCollision.attacker	= this;
		attackCollision.hit			= AttackTable.Datas[20016000].hitDatas[0];
		attackCollision.attack.IsSurehit = true;
	}
	protected override void Start()
	{
		// インゲーム時.
		if ( Singleton<InGameManager>.IsValid () )
		{
			defaultPosition = myTransform.position + Vector3.up * 8.0f;	// 初期位置を上部に移動
			Ready();
		}
		base.Start();
	}
	void  Ready ()
	{
		myTransform.position = defaultPosition;
		timer				 = 0.0f;
		time				 = Random.Range( 4.0f, 5.0f );
		step				 = Step.Ready;
		
		boxCollider.enabled  = true;
	}
	protected override void Update ()
	{
		// リプレイ起動時.
		if ( !Singleton<InGameManager>.IsValid () )
		{
			base.Update ();
			return;
		}
		
		switch ( step )
		{
		case Step.Ready:
			// 落ちる時間か.
			if (timer > time)
			{
				step = Step.Fall;
				// iTween calls OnCompleteFall by name when the move ends; until then the Fall step
				// does nothing.
				iTween.MoveTo(gameObject, iTween.Hash( "y", 0.0f, "time", 2.0f, "easetype", iTween.EaseType.easeInQuint, "oncomplete", "OnCompleteFall" ) );
			}
			break;
		case Step.Fall:
			break;
		case Step.Erase:
			if (timer > 1.0f) 
				Ready();
			break;
		}
		// The timer advances after the switch, so a frame that calls Ready or follows
		// OnCompleteFall already adds one delta to the fresh zero.
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		
		base.Update();
	}
	// 落ちてた.
	void OnCompleteFall ()
	{
		boxCollider.enabled  = false;
		step   = Step.Erase;
		timer  = 0.0f;
	}
}
