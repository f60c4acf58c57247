/*
 * Skill or action state for a character. Setup loads a skill's attack list into actions, each with
 * its own instantiated ActionObjectTable, while SetupSkillPath and SetupActionObjectTable give a
 * single table instead. All three record the start position and facing and reset movement, and
 * OnEnter then applies them. Each Update either steps through the actions in order, advancing
 * nowPlayingActionId whenever the owner's ActingAction falls to None, or drives the single table
 * until it does and then idles. OnExit reports the end and runs onCompleteAction.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStateAction : CharacterState
{
	#region class

	/// <summary>
	/// One attack of a skill, paired with its own copy of the action table that plays it.
	/// </summary>
	public class Action
	{
		public AttackTable.Data data;
		public ActionObjectTable aot;
	}

	#endregion

	/// <summary>
	/// Elapsed time passed into and returned by ActionObjectTable.UpdateActionObject; setting it
	/// directly jumps to a point in the action.
	/// </summary>
	public float Timer{ get; set; }

	protected ActionObjectTable actionObjectTable;

	/// <summary>
	/// Stays -1 unless Setup has been called.
	/// </summary>
	protected int skillId = -1;

	public int SkillId { get{ return skillId; } }

	protected ActionSkillTable.Data skill;
	protected string skillPath = string.Empty;
	public string SkillPath { get{ return skillPath; } }
	/// <summary>
	/// Index into actions of the attack now playing; it equals actions.Count once all of them are
	/// done.
	/// </summary>
	public int nowPlayingActionId;

	public List<Action> actions = new List<Action> ();

	public bool isLookTarget;
	public float moveSpeed;
	public Quaternion moveRotation = Quaternion.identity;	// 基準回転（-180°〜180°）

	public float initialRotation;
	public Vector3 initialPosition;

	public System.Action onCompleteAction;

	protected System.Nullable<Character.ActingActionMode> actingAction = null;

	/// <summary>
	/// 攻撃動作の場合は、スキルの攻撃動作が開始時の状態になる
	/// </summary>
	public Character.ActingActionMode ActingAction{
		get{ return actingAction != null ? (Character.ActingActionMode)actingAction : Character.ActingActionMode.None; }
	}

	/// <summary>
	/// 被ダメージ処理を無効にするかどうか.trueで無効.デフォルトはfalse.
	/// </summary>
	public bool IsNoDamage{ get; set; }
	
	public override int GetID ()
	{
		return (int)Character.State.Action;
	}

	public CharacterStateAction( Character p ) : base( p ) 
	{
		IsNoDamage = false;
	}

	public virtual void Setup( int skillId )
	{
		// スキルのIDからデータを作成
		// スキルIDから絶対にそのスキルの攻撃IDは取れる
		this.skillId = skillId;
		// データチェック
		var dic = ActionSkillTable.Datas;
		// An unknown skill sends the owner to idle and leaves actions empty and skill null.
		if( dic.ContainsKey( skillId ) == false )
		{
			Debug.Log( "not Found from Table!! Skill Id : " + skillId );
			owner.Idle();
			return;
		}

		skill = dic[skillId];

		// スキルの攻撃IDからアクションパスを取得する
		foreach( var id in skill.attackIds )
		{
			if( AttackTable.Datas.ContainsKey(id) == false )
			{
				Debug.LogError( "Invalid Key!:" + id );
			}
			else
			{
				var data = new Action();
				data.data = AttackTable.Datas [id];
				var original = Singleton<CharacterManager>.I.LoadAction( data.data.actionId );
				// A failed load skips that attack, so actions can end up shorter than
				// skill.attackIds.
				if( original != null ) {
					data.aot = (ActionObjectTable)MonoBehaviour.Instantiate( original );
				} else {
					Debug.LogError( "Load failed! : " + data.data.actionId );
					continue;
				}
				actions.Add (data);
			}
		}

		CalcInitialRotationAndPosition();
		ClearParameter();
	}

	/// <summary>
	/// パラメーターを割り当てる前に呼び出しておく処理
	/// </summary>
	private void ClearParameter()
	{
		owner.MoveSpeed = 0;
		Timer = 0;
		owner.currentAttack = null;
		moveRotation = Quaternion.identity;
		moveSpeed = 0;
	    // AlwaysAnimate keeps the motion running off screen while the action plays; OnExit puts
	    // BasedOnRenderers back.
	    owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}

	/// <summary>
	/// スキルパスからセットアップを行う.
	/// ほとんどの場合で、ネットワークからしかIDが来ないので、パスからやる場合がある
	/// </summary>
	/// <param name="skillPath">Skill path.</param>
	public void SetupSkillPath( string skillPath, Character.ActingActionMode actingAction )
	{
		this.skillPath = skillPath;
		// This path leaves skill null, so Update takes the single-table branch.
		actionObjectTable = (ActionObjectTable)MonoBehaviour.Instantiate( Singleton<CharacterManager>.I.LoadAction( skillPath ) );
		isLookTarget = actionObjectTable.isLookTarget;
		this.actingAction = actingAction;

		CalcInitialRotationAndPosition();
		ClearParameter();
	}

	public void SetupActionObjectTable( ActionObjectTable aot )
	{
		actionObjectTable = aot;
		isLookTarget = actionObjectTable.isLookTarget;

		CalcInitialRotationAndPosition();
		ClearParameter();
	}

	public override void OnEnter (IState prev_state)
	{
		// The position and yaw stored at setup are applied here, so a character that moved between
		// setup and entry snaps back.
		owner.myTransform.position = initialPosition;
		owner.TargetRotate = Quaternion.AngleAxis( initialRotation, Vector3.up );

		// Only a path-based setup sets actingAction; otherwise the owner's mode is left as it is
		// until UpdateSkill sets it.
		if( actingAction != null ) {
			owner.ActingAction = this.ActingAction;
		}

		// アクション発生時はタイマーを0に戻す
		owner.ResetNonTargetingTimer ();
	}

	public override void Start ()
	{
	}		

	public override IState Update ()
	{
		// A skill takes priority over a lone table, and with neither of them the state idles at
		// once.
		if (skill != null) {
			UpdateSkill ();
		} else if( actionObjectTable != null ) {
			Timer = UpdateActionObjectTable( Timer );
			// Once the owner's ActingAction reads None after the table update, the action is
			// treated as over.
			if( owner.ActingAction == Character.ActingActionMode.None ) {
				owner.Idle();
				return this;
			}
		} else {
			owner.Idle();
			return this;
		}

		if (isLookTarget == true && owner.TargetObject != null) {
			Vector3 vDistance = owner.TargetObject.GetWeakPointTransform().position - owner.myTransform.position;
			// Flattened so the character only turns around the vertical axis.
			vDistance.y = 0.0f;
			owner.TargetRotate = Util.LookRotation( vDistance );
		}

		// moveRotation is relative to the current facing, so identity moves straight forward.
		owner.MoveDirection = moveRotation * owner.myTransform.forward;
		owner.MoveSpeed = moveSpeed * owner.MoveSpeedCoefficient;

		return this;
	}

	public void ApplyFirstMotion()
	{
		ActionObjectTable firstAot = null;
		if( actions != null && actions.Count > 0 ) {
			var action = actions[0];
			firstAot = action.aot;
		}
		if( firstAot == null ) {
			firstAot = actionObjectTable;
		}
		if( firstAot == null ) {
			return;
		}
		if( firstAot.actionObjects.Count <= 0 ) {
			return;
		}
		owner.animation.Play( firstAot.actionObjects[0].animeName );
	}

	private void UpdateSkill ()
	{
		owner.controller.UpdateRolling();

		// 全てのモーションが終了したか？
		if (nowPlayingActionId >= actions.Count) {
			owner.controller.OverStateActionArray();
			return;
		}

		Action action = actions [nowPlayingActionId];
		// A new attack is detected by comparing its data with owner.currentAttack, which
		// ClearParameter nulled, so the first frame sets up action 0.
		if (owner.currentAttack != action.data) {
			owner.currentAttack = action.data;
			// 現在の情報からオブジェクトを作り、更新処理を呼び出す
			if (skill.isCancelable) {
				owner.ActingAction = Character.ActingActionMode.IsCancelable;
			} else {
				owner.ActingAction = Character.ActingActionMode.Normal;
			}
			actionObjectTable = action.aot;
			isLookTarget = actionObjectTable.isLookTarget;

			owner.CleanupSensorArea();

			if (owner.EquipWeapon != null) {
				owner.EquipWeapon.SetTrailActive( true );
			}
		}

		// Only Normal or IsCancelable advances the table; a missing table ends the attack at once.
		if (owner.ActingAction == Character.ActingActionMode.Normal || owner.ActingAction == Character.ActingActionMode.IsCancelable) {
			if( actionObjectTable != null ) {
				Timer = UpdateActionObjectTable (Timer);
			} else {
				owner.ActingAction = Character.ActingActionMode.None;
			}
		}

		// NONEとなってるので、次へ移る処理する
		if (owner.ActingAction == Character.ActingActionMode.None) {
			// Example: with three actions the index goes 0, 1, 2, 3, and on the next frame
			// OverStateActionArray is called.
			++nowPlayingActionId;
		}
	}

	protected float UpdateActionObjectTable( float timer )
	{
		return actionObjectTable.UpdateActionObject (owner, skill, timer);
	}

	public override void OnExit (IState next_state)
	{
	    owner.OnActionEnd( skill );

		if( onCompleteAction != null ) {
			onCompleteAction();
		}

        owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}

	protected float GetCurrentActionObjectEndTime()
	{
		// Sums action object times across all actions in order, up to and including the current
		// object of the playing action. For example, objects of 0.5 s and 0.3 s with the second
		// current give 0.8. The method returns 0 if that object is not found.
		float sum = 0.0f;

		foreach( var action in actions ) {
			foreach( var ao in action.aot.actionObjects ) {
				sum += ao.time;
				if( ao == actions[nowPlayingActionId].aot.currentActionObj ) {
					return sum;
				}
			}
		}

		return 0.0f;
	}

	public void ForcePlayNextAction() {
		// Landing Timer one 30 fps frame past that end lets the next update move past the current
		// object.
		Timer = GetCurrentActionObjectEndTime() + (1.0f/30.0f);	// 1フレーム分猶予を付与する
	}

	private void CalcInitialRotationAndPosition ()
	{
		initialPosition = owner.myTransform.position;
		// With look-at on, the yaw faces the target's weak point; only the y Euler angle of that
		// rotation is kept.
		if( isLookTarget == true && owner.TargetObject != null ) {
			Vector3 vDistance = owner.TargetObject.GetWeakPointTransform().position - owner.myTransform.position;
			initialRotation = Util.LookRotation( vDistance ).eulerAngles.y;
		} else {
			initialRotation = owner.myTransform.rotation.eulerAngles.y;
		}
	}
}
