/*
 * Decides what a character does on each think tick. Thinking skips the tick when the stage is not
 * playing, the owner is dead, its state forbids thinking or it has a disabling status; otherwise
 * it refreshes sensor data and hate, picks a target according to targetMode and passes it to the
 * owner. Awake binds this controller to the Character on the same object, so owner is set before
 * any other method runs. The target strategies are highest hate, the object most directly in
 * front, and a combined angle-plus-distance score with a stage raycast for line of sight. Reach
 * checks compare squared flat distance with skill range plus the target's weak-point radius.
 */
using UnityEngine;
using System.Collections.Generic;

// AIを含めた行動決定を行うクラス
public class ControllerBase : MonoBehaviour
{
    // 制御の識別子取得
    public virtual Identity GetIdentity()
    {
        // The base returns None, so IsUser is false unless a subclass overrides this.
        return Identity.None;
    }

    // プレイヤーか判定
    public bool IsUser()
    {
        return GetIdentity() == Identity.User;
    }

    public Character owner;

    // ターゲットを決める処理
    public TargetMode targetMode = TargetMode.MaxHate;

    protected int nextSkillId = 0;

    /// <summary>
    /// UpdateTarget sets this to -1 when the target is completely lost.
    /// </summary>
    protected int gambitRequestSkillId;


    // 仲間１
    protected List<Character> friends = new List<Character>();


    // 制御の識別子
    public enum Identity
    {
        User,       // プレイヤーが操作
        AI,         // NPCの頭脳で動作
        Network,    // 他プレイヤーの操作の代理
        Max,
        None = -1,
    }

    public enum TargetMode
    {
        Ignore,         // 無視
        MaxHate,        // heteを参照して決める
        Nearest,        // 一番近い人
        InsideHate,     // センサー範囲内のヘイトを参照して決める
        FrontEnemy,		// 正面の敵(センサー範囲内、また障害物も無視する)
		FrontFriend,	// 正面の味方(センサー範囲内/ 対象が上記の設定でも動くか実装しました。
		FrontAndDistance,
	}


    [HideInInspector]
	public List<Character> insideCharacters = new List<Character>();


    protected virtual void Awake()
    {
		// 処理の仕様上、Awake()ではコントーラーをアタッチしているだけ
        AttachOwner();
    }

    /// <summary>
    /// A Character component must be on the same GameObject, or the next line throws.
    /// </summary>
    public void AttachOwner()
    {
        owner = GetComponent<Character>();
        owner.controller = this;
    }


    protected virtual void Start()
    {
    }


    protected virtual void OnEnable()
    {
    }


    protected virtual void OnDisable()
    {
    }


    /// <summary>
    /// Returns true when the tick was skipped and false after a full update. Sensor, hate, choice
    /// and target update run in this order so that the choice sees the freshly updated hate.
    /// </summary>
    public virtual bool Thinking()
    {
        // 思考を止める条件をチェック
        if (IsDisableThinking())
        {
            return true;
        }

        // センサー範囲内のもの確認
        UpdateSensorInside();
        // 誰がどれだけ自分を恨んでいるか更新
        UpdateHate();

        // 攻撃目標の更新
        StageObject newTarget = ChoiceTarget();
        UpdateTarget(newTarget);

        return false;
    }

    protected virtual bool IsDisableThinkingState()
    {
        // A current state that is not a CharacterState counts as non-thinking, so it pauses the
        // AI.
        CharacterState st = owner.StateContext.CurrentState as CharacterState;
        if (st != null)
        {
            return !st.IsThinkingValid();
        }
        return true;
    }

    // 思考を止める条件について
    protected bool IsDisableThinking()
    {
        // ゲーム開始前かゲーム終了時
        if (Singleton<StageManager>.IsValid() &&
            !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return true;
        }

        // 死亡状態
        if (owner.IsDead())
        {
            return true;
        }

        if (IsDisableThinkingState())
        {
            return true;
        }

		// 状態異常にかかっていたら思考を止める
		Refer.Status[] conditions = new Refer.Status[] {
			Refer.Status.Stun,
			Refer.Status.Freeze,
			Refer.Status.Shock,
			Refer.Status.Sleep,
		};
		foreach (var it in conditions)
		{
			if (owner.GetStatus(it) != null)
			{
				return true;
			}
		}


        return false;
    }

    protected virtual void UpdateSensorInside()
    {
    }

	// ヘイト値を計算する事になる部分
	protected virtual void UpdateHate()
	{
		owner.UpdateHate();
	}

    static int CompareKeyValuePair(KeyValuePair<StageObject, Hate> x, KeyValuePair<StageObject, Hate> y)
    {
        // Puts higher hate first; equal values compare as -1 rather than 0.
        return x.Value.GetValue() < y.Value.GetValue() ? 1 : -1;
    }

    protected virtual StageObject ChoiceTarget()
    {
        // センサーが設定されていない生物は対象が選べない
        if ( owner.SensorArea == null )
            return null;

        // 死亡した生物を選ぶことが出来ない
        if( owner.IsDead() )
            return null;

		// A Darkness status leaves the character with no target at all.
		if (owner.GetStatus( Refer.Status.Darkness ) != null)
		{
			return null;
		}


        switch (targetMode)
        {
	        case TargetMode.Ignore:         return null;
	        case TargetMode.MaxHate:        return GetCharacterWithHighestHate( IsHaterCheck );
	        // Nearest selects nothing in this class.
	        case TargetMode.Nearest:        return null;
	        case TargetMode.InsideHate:     return GetCharacterWithHighestHate( IsHaterInsideCheck );
	        case TargetMode.FrontEnemy:		return GetObjectFront(true);
	        case TargetMode.FrontFriend:	return GetObjectFront(false);
	        
	        case TargetMode.FrontAndDistance:		return GetObjectFrontAndDistance();
        }

        return null;
    }

	// 追閥対象を選ぶ時の条件チェック用関数
	private bool IsHaterCheck( KeyValuePair<StageObject, Hate> pair )
	{
		if (pair.Key == null)									 return false;
		if (pair.Key.IsDead())									return false;
		if (pair.Key.gameObject.activeInHierarchy == false)		return false;
		if (pair.Value.GetValue() <= 0)							return false;
		
		return true;
	}
    /// <summary>
    /// Applies the same filters as IsHaterCheck, plus the sensor-area test.
    /// </summary>
    private bool IsHaterInsideCheck(KeyValuePair<StageObject, Hate> pair)
    {
        if (pair.Key == null)									return false;
        if (pair.Key.IsDead())									return false;
        if (pair.Key.gameObject.activeInHierarchy == false)		return false;
        if (pair.Value.GetValue() <= 0)							return false;

		// センサー範囲を取る、という事になっている
		if (!owner.SensorArea.IsInside(pair.Key))				return false;

		return true;
    }

    protected StageObject GetCharacterWithHighestHate(System.Func<KeyValuePair<StageObject, Hate>, bool> checker)
    {
		// Starting at negative infinity guarantees that the first entry passing the checker
		// becomes the target.
		float hitechValue = float.NegativeInfinity;		// いったん、負の最大値にしておく
		StageObject target = null;						// 目標の初期化

		foreach (KeyValuePair<StageObject, Hate> it in owner.HateMap)
		{
			if ( !checker( it )  )						continue;		// 不適
			
			if ( it.Value.GetValue() > hitechValue )	// 見つけた値が今の最大値より大きい
			{
				hitechValue = it.Value.GetValue();	// 今の怨み値を記録、以下ターゲット対象の参照。タグ
				target = it.Key;
			}
			else if ( it.Value.GetValue() == hitechValue)
			{
				if ( target == owner.TargetObject)	continue;	// 同じだったらターゲットの堅持を優先
				if ( it.Key == owner.TargetObject )
				{
					target = it.Key;
					continue;
				}

				// target is non-null here, because a tie requires an earlier match above negative
				// infinity.
				Vector3 ownerToThat1 = target.myTransform.position - owner.myTransform.position;
				Vector3 ownerToThat2 = it.Key.myTransform.position - owner.myTransform.position;
				if ( ownerToThat1.sqrMagnitude > ownerToThat2.sqrMagnitude )
				{
					target = it.Key;
				}
			}
		}
		// Null when no entry passes the checker or the hate map is empty.
		return target;
    }


	public List<Character> GetCharactersInsideSensor()
	{
		// Copies the manager's valid characters and keeps every one inside the owner's sensor
		// area, whatever its team.
		var charas1 = new List<Character>(Singleton<CharacterManager>.I.GetValidCharas());
		var charas = new List<Character>();

		foreach(var it in charas1)
		{
			if ( !owner.SensorArea.IsInside( it ) )		continue;

			charas.Add(it);
		}




		return charas;
	}

	// 正面へんにあるやつ、センターから近いやつ
    protected StageObject GetObjectFront( bool isEnemy )
    {
		// Targetable objects are taken regardless of team; characters are added only when their
		// side matches isEnemy, where true keeps other teams and false keeps the owner's team.
		List<StageObject> temp = owner.SensorArea.GetTargetableObjectsInside();
		List<Character> charaTemp = owner.GetCharactersInsideSensorArea();
		foreach (var it in charaTemp)
		{
			if (isEnemy == (it.TeamID != owner.TeamID))
			{
				temp.Add( it );
			}
		}

		if ( temp.Count == 0 )
		{
			return null;
		}
		if ( temp.Count == 1 )		return temp[0];


		temp.Sort
		(
			(a,b) =>
			{
				Vector3 av = a.myTransform.position - owner.myTransform.position;			// ベクトルを比べたが、しかし。
																				// ここに至る前にセンサーエリアにかかるのだ。

				av.y = 0.0f;
				Vector3 bv = b.myTransform.position - owner.myTransform.position;		// ベクトルを比べたが、しかし。
				bv.y = 0.0f;


				float ang1 = Mathf.Abs(Vector3.Angle( owner.myTransform.forward, av ));		// 重い原因はコレだった
				float ang2 = Mathf.Abs(Vector3.Angle( owner.myTransform.forward, bv ));





				if ( ang1 < ang2 )
				{
					return -1;
				}
				else if ( ang1 > ang2 )
				{
					return 1;
				}
				return 0;
			}
		);
		// The smallest horizontal angle wins; this mode makes no line-of-sight check.
		return temp[0];
    }


	/// <summary>
	/// Caches a candidate's distance and score; negative infinity marks a value not yet computed,
	/// so the sort and the raycast each fill it only once.
	/// </summary>
	public class TargetDistance
	{
		public StageObject obj;
		public float distance = float.NegativeInfinity;
		public float score = float.NegativeInfinity;
		public TargetDistance( StageObject target )
		{
			obj = target;
		}
	}
	protected StageObject GetObjectFrontAndDistance()
	{
		List<TargetDistance> temp = new List<TargetDistance>();
		

		
		
		foreach ( StageObject it in owner.SensorArea.GetTargetableObjectsInside() )
		{
			temp.Add( new TargetDistance(it) );
		}
		
		foreach ( Character it in owner.GetCharactersInsideSensorArea() )
		{
			// Characters must be targetable and on another team; sensor objects are added with no
			// such filter.
			if ( !it.IsTargetable )		continue;
			if ( it.TeamID == owner.TeamID )		continue;

			temp.Add( new TargetDistance(it) );
		}
		
		if ( temp.Count == 0 )
		{
			return null;
		}
		if ( temp.Count == 1 )
		{
			// A lone candidate is returned only when no stage geometry blocks the ray; otherwise
			// the result is null.
			if ( IsValidRaycast( temp[0] ) == false )	return temp[0].obj;	// 一件だけの時は見えてようが見えてまいが回避の余地がない
			return null;
		}
		
		var ownerRadius = owner.GetRadius();		// ラムダ関数から引き出せないようだ
		var ownerSensorRadius = owner.GetSensorRadius();
		temp.Sort	// 行って返ってくるなら、RayCast 外から不可視のものを先に参照できるなら、距離を調べるコストを抑えられる
		(
			(a,b) =>
			{
				// The same entry compares equal to itself without being scored.
				if ( a == b )	
				{
					return 0;
				}
				
				if ( float.IsNegativeInfinity( a.score ) )
				{
					Vector3 av = a.obj.myTransform.position - owner.myTransform.position;			// ベクトルを比べたが、しかし。
																									// ここに至る前にセンサーエリアにかかるのだ。
					av.y = 0.0f;
					float ang1 = Mathf.Abs(Vector3.Angle( owner.myTransform.forward, av ));
					a.score = ang1 / 180f;
					if ( float.IsNegativeInfinity( a.distance ) )	a.distance = av.magnitude;
					// Lower is better: angle/180 plus the edge-to-edge gap scaled over the sensor
					// range, plus 0.5 for a PlacementObject, minus 0.25 for the current target.
					// Example: an angle of 90 gives 0.5; distance 6, target radius 1, owner radius
					// 1 and sensor radius 11 give (6-1-1)/10 = 0.4, for a total of 0.9.
					a.score += ((a.distance - a.obj.GetRadius()) - ownerRadius) / (ownerSensorRadius - ownerRadius) ;

					if (a.obj is PlacementObject)	a.score += 0.5f;
					if (owner.TargetObject == a.obj)a.score -= 0.25f;
				}
				
				if ( float.IsNegativeInfinity( b.score ) )
				{
					Vector3 av = b.obj.myTransform.position - owner.myTransform.position;			// ベクトルを比べたが、しかし。
					av.y = 0.0f;
					float ang1 = Mathf.Abs(Vector3.Angle( owner.myTransform.forward, av ));
					b.score = ang1 / 180f;
					if ( float.IsNegativeInfinity( b.distance ) )	b.distance = av.magnitude;
					b.score += ((b.distance - b.obj.GetRadius()) - ownerRadius) / (ownerSensorRadius - ownerRadius) ;
					
					if (b.obj is PlacementObject)	b.score += 0.5f;
					if (owner.TargetObject == b.obj)	b.score -= 0.25f;
				}
				
				if ( a.score < b.score )
				{
					return -1;
				}
				else if ( a.score > b.score )
				{
					return 1;
				}
				return 0;
			}
		);
		// Walks from the best score to the worst and returns the first candidate the stage raycast
		// does not block; returns null if all are blocked.
		foreach (TargetDistance it in temp)
		{
			if (IsValidRaycast( it ) == false)
			{
				return it.obj;
			}
		}
		return null;
	}

	// 静的処理で残して、呼び出し先でInsideしているなどのチェックはやる方向で
	protected bool IsValidRaycast( TargetDistance target )
	{
		// Casts along the flat direction from the owner's centre, against the Stage layer only,
		// for the cached distance; true means terrain lies in between.
		Vector3 v = target.obj.transform.position - owner.transform.position;
		v.y = 0f;
		if ( float.IsNegativeInfinity( target.distance ) )		target.distance = v.magnitude;
		return Physics.Raycast( owner.GetCenterPosition(), v, target.distance, 1 << LayerMask.NameToLayer("Stage" ));
	}

    protected virtual void UpdateTarget(StageObject newTarget)
    {
        StageObject oldTarget = owner.TargetObject;

        // SetTargetObject is called only when the target actually changes.
        if (oldTarget != newTarget)
        {
            owner.SetTargetObject(newTarget);
        }

        // ターゲットを完全に見失った
        if (newTarget == null && oldTarget != null)
        {
            owner.LostTarget();
			gambitRequestSkillId = -1;
        }
    }

    public virtual bool OnNotReachAttack()
    {
        // Starts a chase only when the owner is not already in MoveToTarget. It picks the next
        // skill and turns toward the target, then returns whether the chase began.
        Character.StateID currentState = (Character.StateID)owner.StateContext.CurrentState.GetID();

        if (currentState != Character.StateID.MoveToTarget)
        {
            nextSkillId = GetNextSkillId();
            owner.MoveToTarget();
            owner.TargetRotate = owner.GetTargetObjectLookQuaternion();

            return true;
        }

        return false;
    }

    // アクション決定処理から呼び出される
    public virtual int GetNextSkillId()
    {
        return 0;
    }

    private bool Action(int skillId)
    {
        return owner.Skill(skillId);
    }

    // 次のアクションがターゲットに対して実行出来るかを返す
    public virtual bool IsActionEable(bool is_attack, int nextSkillId)
    {
        // Without a target nothing is in reach.
        if ( owner.TargetObject == null )
            return false;
        
        // アクション可能半径
        float actionable_radius = 0f;

        // 相手の攻撃能力のある部位の当たり半径分加算
        actionable_radius += owner.TargetObject.GetWeakPointRadius();
        
        // 攻撃行動の場合
        if ( is_attack )
        {
            // 攻撃可能半径 取得処理
            actionable_radius += GetActionableRadius(nextSkillId);
        }

        // ターゲットに対して手が届くか距離を返す
        return GetTargetDistanceSqr() < actionable_radius * actionable_radius;
    }

    protected float GetTargetDistanceSqr()
    {
        Vector3 v = owner.myTransform.position - owner.GetTargetPosition();
        // The vertical gap is ignored, so targets above or below are measured on the ground plane.
        v.y = 0;
        return v.sqrMagnitude;
    }

    public virtual void Dead()
    {
    }

    public void SetFriends( List<Character> friends_ )
    {
        foreach (var it in friends_)
        {
            if (owner != it)
            {
                friends.Add(it);
            }
        }
    }

    //以下を必ずオーバーライドを行ってください
    //・戦いに仲間がおり、この戦いの敵と仲間だけに使われるAIクラス
    //　(例：敵WAVE(敵A+敵B)AIや、KingEaterやオーバーザドラゴンなどの同時に戦うAIがこれに当たります)
    public virtual void SetLeaderCharacter(Character chara)
    {
    }

    //MakeFriends以外のAIならここでnullになっています
    //overrideを行う場合、MakeFriends以外ではnullを返すようにしてください
    public virtual Character GetLeaderCharacter()
    {
        return null;
    }

    public virtual float GetActionableRadius( int next )
    {
        // The range scales with owner.baseScale; an unknown id logs an error and, like a null
        // entry, falls back to 1.
        if (ActionSkillTable.Datas.ContainsKey(next))
        {
            ActionSkillTable.Data rtn = ActionSkillTable.Datas[next];
            if (rtn != null)
            {
                return rtn.range * owner.baseScale;
            }
        }
        else
        {
            Debug.LogError( "Key not found! : " + next);
        }
        return 1;
    }

	public StageObject GetWorstChara()
	{
		// An entry is picked only if its Accumulation plus Volatilization strictly exceeds that of
		// the fresh Hate it replaces, so an empty map returns null.
		KeyValuePair<StageObject, Hate> pair = new KeyValuePair <StageObject, Hate>( null, new Hate() ) ;
		
		foreach( KeyValuePair< StageObject, Hate > kv in owner.HateMap )
		{
			Hate hate = kv.Value;
			
			if ( pair.Value.Accumulation + pair.Value.Volatilization < hate.Accumulation + hate.Volatilization )
			{
				pair = kv;
			}
		}
		return pair.Key;
	}

    public virtual void OnDamage( DamageData damage )
    {
        if (damage.Attacker == null)
        {
            return;
        }

        Character chara = damage.Attacker as Character;
        if( chara == null )
            return;

		// ダメージ値に応じてヘイト値を加算
		if (damage.DamageValue + damage.ElementDamageValue <= 0)
		{
			owner.AddHate( chara, 0, 1 );
		}
		else
		{
			owner.AddHate( chara, 0, damage.DamageValue + damage.ElementDamageValue );
		}

    }

    public virtual void Death()
    {
    }

    public virtual void OnActionEnd(ActionSkillTable.Data endskill)
    {
    }

    public int GetAttackSkillID()
    {
        return owner.GetNormalAttackSkillId(0);
    }

	protected virtual void OnDestroy()
	{
	}
	
	// ステータスマネージャーなどから、IdleStateなどへ戻す際にやるべきこと
	public virtual void OverStateActionArray()
	{
		owner.Idle(false);
	}
	
	
	public virtual void UpdateRolling()
	{}
}
