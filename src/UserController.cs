/*
 * Turns single-finger touch, swipe and tap input into player actions. A still hold charges toward
 * skill selection, a drag moves the character, a quick swipe rolls, and a plain release plays or
 * queues a normal attack in a combo chain. Touch-down resets the charge and roll timers, per-frame
 * touch updates advance them, and touch-up either fires a skill picked by the UI collider under
 * the finger or plays an action. Queued follow-ups live in IsInvokeNextNormalAttack and
 * IsInvokeNextRolling and are consumed by OverStateActionArray and UpdateRolling. Skill use also
 * pulls the camera in and, outside co-op, slows time and shows a cut-in through coroutines.
 */
using UnityEngine;
using System.Collections;
using System;        // System.Action用

#region UserController
/// <summary>
/// ユーザー入力のキャラを動かすクラス
/// </summary>
public class UserController : UserControllerBase
{
	/// <summary>
	/// Hold time needed to finish a charge when player.CanUseSkill() is true; ChargeLongTime is
	/// used otherwise.
	/// </summary>
	private const float ChargeShortTime = 0.18f;
	private const float ChargeLongTime = 1.0f;
	/// <summary>
	/// Window after touch-down in which a swipe still counts as a roll; InvokeSkill also reuses it
	/// as camera transition time, time scale and cut-in delay.
	/// </summary>
	private const float EnableRollingTime = 0.2f;
	/// <summary>
	/// Pause after the last combo hit during which NormalAction ignores input.
	/// </summary>
	private const float ComboStiffTime = 0.3f;
	/// <summary>
	/// Set once a still hold passes the charge time; while true the target stays locked and
	/// touch-up goes to skill selection.
	/// </summary>
	private bool isChargeDone;
	/// <summary>
	/// Combo index of the attack most recently started, used as the column into cancelableTimes.
	/// </summary>
	private int rollingNormalAttackIndex;
	private float curretnChargeTime;
	/// <summary>
	/// Time since touch-down, advanced only by UpdateOnTouchTime.
	/// </summary>
	private float currentEnableRollingTime;
	private float currentComboStiffTimer;
	/// <summary>
	/// Written by InvokeNormalAttack, read by OnActionEnd to start the combo pause.
	/// </summary>
	private bool isLastComboAttack;
	private bool isDuringComboStiffTime;
	/// <summary>
	/// Stick direction captured at swipe start; Rolling turns the character to face it.
	/// </summary>
	private Vector3 stickDirectionOnSwiping;
	//======================================================================
	// Public プロパティ
	//======================================================================

	/// <summary>
	/// このキャラの通常攻撃の入れ子数
	/// </summary>
	/// <value>The index of the normal attack.</value>
	public int NormalAttackIndex { get; set; }
	//NormalAttackIndex プロパティここまで

	public bool IsInvokeNextNormalAttack{ get; private set;}
	/// <summary>
	/// Queued roll that UpdateRolling fires once the current action becomes cancelable.
	/// </summary>
	public bool IsInvokeNextRolling{get;set;}

	/// <summary>
	/// Awake assigns an empty lambda, so OnShortTap can call this without a null check unless it is
	/// later set to null.
	/// </summary>
	public Action<Vector2> OnShortTapDelegate{get;set;}

	/// <summary>
	/// One row per weapon type value minus one, one column per combo index; a roll may cancel that
	/// attack once the action timer exceeds the entry, e.g. type 1 at index 2 needs more than 0.30.
	/// Rows differ in length, so the index must stay inside its row.
	/// </summary>
	private readonly float[][] cancelableTimes = new float[][]{
		new float[]{0.30f, 0.35f, 0.30f, 0.20f, 0.45f, 0.35f, 0.30f, 0.23f, 1.0f},		// 剣
		new float[]{0.46f, 0.53f, 0.26f, 0.20f, 0.20f, 0.30f, 0.20f, 0.20f, 0.25f, 0.0f, 0.57f, 0.20f, 0.0f, 0.0f, 0.65f},		// 刀
		new float[]{1.30f, 0.65f, 0.70f, 1.10f, 1.30f, 1.85f},		// 棍
		new float[]{0.80f, 0.85f, 0.90f, 0.0f, 0.55f, 1.50f, 1.30f},		// 槍
		new float[]{0.55f, 0.70f, 0.80f, 0.90f, 0.60f, 1.45f},		// 拳
		new float[]{0.95f, 0.90f, 0.65f, 0.90f, 0.65f, 1.50f}		// 斧
	};
	//CancelableTimes 定数ここまで

	//======================================================================
	// Protected メソッド
	//======================================================================
	protected override void Awake()
	{
		base.Awake();
		NormalAttackIndex = 0;
		IsInvokeNextNormalAttack = false;
		IsInvokeNextRolling = false;
		// 対象選択モードはユーザーキャラクターが固定的に振り分けて構える
		targetMode = ControllerBase.TargetMode.FrontAndDistance;
		OnShortTapDelegate = (pos)=>{};
	}

	/// <summary>
	/// Runs target, effect, camera and combo-pause updates in that order each call, and always
	/// returns true.
	/// </summary>
	public override bool Thinking()
	{
		// 敵対象選択更新処理
		UpdateTarget();
		// ロック状態のオブジェクトへのエフェクト表示処理
		UpdateTargetEffect();
		// 視点更新処理
		UpdateCamera();
		// コンボスティフタイム
		UpdateComboStiffTime();
		return true;
	}

	/// <summary>
	/// 敵対象選択更新処理
	/// </summary>
	private void UpdateTarget()
	{
		// Targets are kept, rescanned or cleared here; a finished charge keeps the old target so a
		// released skill aims at it.
		StageObject nextTarget = null;
		if( !IsDisableThinking() )
		{
			if( isChargeDone )
			{
				// 前回の敵を選択し続ける
				nextTarget = owner.TargetObject;
			}
			else
			{
				UpdateSensorInside();
				nextTarget = ChoiceTarget();
			}
		}
		else
		{
			// 更新が許可されていないときは敵_target取得対象無し
			nextTarget = null;
		}

		// The owner is changed only when the target really differs, restoring the default shader
		// on the one being left; a null result clears the target.
		if(nextTarget != null && nextTarget != owner.TargetObject)
		{
			if(owner.TargetObject != null)
			{
				owner.TargetObject.SetupDefaultShader();
			}
			owner.SetTargetObject(nextTarget);
		}
		else if(nextTarget == null && owner.TargetObject != null)
		{
			owner.TargetObject.SetupDefaultShader();
			owner.LostTarget();
		}
	}
	//UpdateTarget ここまで

	private void UpdateComboStiffTime()
	{
		if(isDuringComboStiffTime)
		{
			// The pause ends on the first update where the timer exceeds 0.3; with a steady delta
			// of 0.04 that is the eighth update, at 0.32.
			this.currentComboStiffTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if(this.currentComboStiffTimer > ComboStiffTime)
			{
				this.isDuringComboStiffTime = false;
				this.currentComboStiffTimer = 0;
			}
		}
	}

	/// <summary>
	/// 死亡処理
	/// </summary>
	public override void Death()
	{
		// Dying drops the target and clears any charge so no skill fires from a held touch.
		base.Death();
		if(owner.TargetObject != null)
		{
			owner.TargetObject.SetupDefaultShader();
		}
		owner.LostTarget();
		ResetCharge();
	}
	#endregion

	#region "UserControllerBase methods"
	protected override void OnTouch(Vector2 pos)
	{
		// ２本指タッチ全無効
		if( Input.touchCount > 1 )
		{
			return;
		}

		ControlOnTouch();
	}
	//OnTouch ここまで

	protected override void OnTouchUp(Vector2 pos)
	{
		ControlOnTouchUp();
	}
	//OnTouchUp ここまで

	protected override void OnTouchDown (Vector2 pos)
	{
		// ２本指タッチ全無効
		if( Input.touchCount > 1 )
		{
			return;
		}

		// 自ユーザーUIへのタッチは無効
		if( UICamera.lastHit.collider != null)
		{
			return;
		}

		ControlOnTouchDown(pos);
	}
	//OnTouchDown ここまで

	protected override void OnShortTap (Vector2 pos)
	{
		// ２本指タッチ全無効
		if( Input.touchCount > 1 )
		{
			return;
		}

		// 自ユーザーUIへのタッチは無効
		if( UICamera.lastHit.collider != null)
		{
			return;
		}
		this.OnShortTapDelegate(pos);
	}
	//OnShortTap ここまで

	protected override void OnSwipe (SwipeInfo sw)
	{
		ControlOnSwipe();
	}
	//OnSwipe ここまで

	protected override void OnSwipeStart (SwipeInfo sw)
	{
		// Captured once per swipe so a later Rolling uses the direction held when the swipe began.
		this.stickDirectionOnSwiping = GetMoveVector().normalized;
	}

	protected override void OnSwiping (SwipeInfo sw)
	{
	}
	#endregion

	private void ControlOnTouchUp()
	{
		// A release after a finished charge goes to skill selection; otherwise the touch and
		// charge state are cleared and an action is played.
		if(owner.IsDead())
		{
			return;
		}

		if(isChargeDone)
		{
			ControlInvokeSkill();
		}
		else
		{
			isDuringTouch = false;
			curretnChargeTime = 0f;
			virtualStick.OnTouchUpArrowAction();
			virtualStick.powerController.SetSkillVisible(false);

			if( !Singleton<StageManager>.I.IsUserControlable() )
			{
				// When the stage does not accept input the character is stopped instead of acting.
				player.MoveSpeed = 0;
				player.Idle(isChargeDone);
				return;
			}

			Character.StateID currentID = (Character.StateID)owner.StateContext.CurrentState.GetID();
			switch( currentID )
			{
				case Character.StateID.StepIn:
					return;
			}

			PlayAction();
		}
	}
	//ControlOnTouchUp ここまで

	private void ControlInvokeSkill()
	{
		// 攻撃アニメ中でない     スキル選択状態               操作可能時               阻害ボタン内でのタッチはのぞく
		if( !(Character.ActingActionMode.Normal == player.ActingAction) 
		   && Singleton<StageManager>.I.IsUserControlable() 
		   && UICamera.lastHit.collider != null)
		{
			// Reached only outside Normal action mode, with input allowed and the finger on a UI
			// collider; "Skill1" and "Skill2" map to slots 0 and 1, any other name leaves slotNo
			// at -1 and no skill.
			string name = UICamera.lastHit.collider.name;
			int slotNo = -1;

			if( name == "Skill1")
			{
				slotNo = 0;
			}
			else if( name == "Skill2")
			{
				slotNo = 1;
			}
			int actionId = slotNo >= 0 ? player.GetSlotActionSkillId( slotNo ) : -1;
			if( actionId >= 0 
			   && player.HasSkillSp( actionId ) )
			{
				ResetCharge();
				// リリースした場合は、スキルを発動する
				InvokeSkill( actionId );
				return;
			}
		}

		// ここまで来ていたら停止
		ResetCharge();
		// Any release that did not fire a skill stops the character after the charge is cleared.
		player.MoveSpeed = 0;
		player.Idle(isChargeDone);
	}
	//ControlInvokeSkill ここまで

	private void ControlOnTouch()
	{
		// Per-frame handling of a held touch: either charge while still or move while dragging.
		if( !Singleton<StageManager>.I.IsUserControlable() )
		{
			player.MoveSpeed = 0;
			virtualStick.SetVirtualStickDisp(false);
			return;
		}

		if(IsInvalidOnTouch())
		{
			virtualStick.SetVirtualStickDisp(false);
			return;
		}

		UpdateOnTouchTime();

		// A stick offset under 20 counts as holding still and feeds the charge; larger offsets
		// move the character unless in Normal action mode.
		if(virtualStick.StickDirection.magnitude < 20f)
		{
			OnTouchMinRoundingOffMagnitude();
		}
		else
		{
			if(player.ActingAction == Character.ActingActionMode.Normal)
			{
				return;
			}
			virtualStick.IsCharging = false;
			virtualStick.UpdatePowerStick();
			Move();

			if(!virtualStick.IsDispVirtualStick)
			{
				virtualStick.SetVirtualStickDisp(true);
			}
		}
	}
	//ControlOnTouch ここまで

	private void OnTouchMinRoundingOffMagnitude()
	{
		// Charge time is compared before it is incremented, so with 0.05 steps and the 0.18
		// threshold the checks see 0, 0.05, 0.10, 0.15 and 0.20, and the charge completes on the
		// fifth update.
		player.MoveSpeed = 0;
		if( !isChargeDone 
			&& isDuringTouch)
		{
			// スキルボタン有効条件により方を切り替える
			float chargeTime = 0f;
			if( player.CanUseSkill() )
			{
				chargeTime = ChargeShortTime;
			}
			else
			{
				chargeTime = ChargeLongTime;
			}
			
			if( curretnChargeTime > chargeTime)
			{
				isChargeDone = true;
				player.Idle(isChargeDone);
				// The combo restarts from its first attack after a charge.
				NormalAttackIndex = 0;
				virtualStick.powerController.SetSkillVisible(true);
				SetSkillCategoryIcon();
				virtualStick.OnTouchUpArrowAction();
				virtualStick.IsCharging = false;
				virtualStick.StartPuniconAnime();
				SetPunicon();
			}
			else
			{
				virtualStick.IsCharging = true;
			}
			
			curretnChargeTime += Singleton<TimeManager>.I.DeltaTime3D;
		}
		
		// Skill icon colours are refreshed every still frame while the skill UI is active, even
		// after charging.
		if(virtualStick.powerController.IsSkillActive())
		{
			SetPuniconColor();
		}
	}
	//OnTouchMinRoundingOffMagnitude ここまで

	private void ControlOnTouchDown(Vector2 pos)
	{
		if( !Singleton<StageManager>.I.IsUserControlable() )
		{
			player.MoveSpeed = 0;
			return;
		}

		// Each new touch restarts the roll window and cancels any previous charge.
		currentEnableRollingTime = 0;
		isChargeDone = false;
		isDuringTouch = true;
	}
	//ControlOnTouchDown ここまで

	private void ControlOnSwipe()
	{
		// A swipe becomes a roll only if input is allowed, the character is alive, no charge
		// finished, and it came within EnableRollingTime of touch-down.
		if( !Singleton<StageManager>.I.IsUserControlable() )
		{
			player.MoveSpeed = 0;
			virtualStick.SetVirtualStickDisp(false);
			return;
		}

		if(IsInvalidOnTouch())
		{
			virtualStick.SetVirtualStickDisp(false);
			return;
		}

		if(owner.IsDead())
		{
			return;
		}
		if(isChargeDone)
		{
			return;
		}
		
		if(this.currentEnableRollingTime > EnableRollingTime)
		{
			return;
		}
		// isDuringTouch is cleared on an uncharged release, so rolls are handled only after the
		// finger has lifted.
		if(!isDuringTouch)
		{
			Character.StateID currentID = (Character.StateID)owner.StateContext.CurrentState.GetID();
			switch( currentID )
			{
				case Character.StateID.StepIn:
				case Character.StateID.Predation:
				case Character.StateID.DamageBlast:
				case Character.StateID.DamageUpper:
					{
						/// 食われ中
						/// 振っ飛ばし
						/// 打ち上げ
						return;
					}
				// During an action only a non-action skill may be rolled out of, immediately if
				// past its cancel time, otherwise queued; a skill id of -1 or an action skill
				// gives no roll.
				case Character.StateID.Action:
					{
						/// 隙に合わせてくるくる可能
						CharacterStateAction action = owner.StateContext.CurrentState as CharacterStateAction;
						if(action.SkillId != -1)
						{
							bool isActionSkill = player.IsActionSkill(action.SkillId);
							if(!isActionSkill)
							{
								if(this.IsCancelableActionStateToRolling())
								{
									Rolling();
								}
								else
								{
									this.IsInvokeNextRolling = true;
								}
								break;
							}
						}
						break;
					}
				default:
					{
						Rolling();
						break;
					}
			}
		}

	}
	//ControlOnSwipe ここまで
	public void Rolling()
	{
		// Clears the queued roll and the combo, faces the swipe direction, and plays a path built
		// from the weapon type, e.g. type 2 gives "act_00020004".
		this.IsInvokeNextRolling = false;
		NormalAttackIndex = 0;
		player.TargetRotate = Util.LookRotation(stickDirectionOnSwiping);
		player.transform.rotation = player.TargetRotate;
		int m = (int)player.EquipWeapon.type;
		string path = "act_000"+(m.ToString())+"0004";		// 0004   0000 がローリングID
		player.PlayActionPath(path, Character.ActingActionMode.Normal, true);
	}
	//Rolling ここまで
	
	private bool IsCancelableActionStateToRolling()
	{
		bool result = false;
		var action = owner.StateContext.CurrentState as CharacterStateAction;
		// Weapon type 0 gives -1, which is logged and treated as not cancelable.
		int weaponIndex = (int)player.EquipWeapon.type - 1;
		if(weaponIndex<0)
		{
			Debug.LogError("weaponIndex < 0");
		}
		else
		{
			float cancelableTime = cancelableTimes[weaponIndex][rollingNormalAttackIndex];
			if(action.Timer > cancelableTime)
			{
				result = true;
			}
		}
			return result;
	}
	//IsCancelableActionStateToRolling ここまで

	private void SetSkillCategoryIcon()
	{
		// Two skill slots are checked; empty slots (negative id) keep their current icon.
		for( int i=0; i<2; i++)
		{
			int actionSkillId = player.GetSlotActionSkillId(i);
			if(actionSkillId >= 0)
			{
				virtualStick.powerController.SetSkillCategoryIcon( i, this.GetSlotActionSkillCategory(i) );
			}
		}
	}
	
	/// <summary>
	/// 移動アクションコール
	/// CharacterStateMoveがでフルトの移動だが、ユーザー操作できるように
	/// いくつかの調整をしている。
	/// </summary>
	protected override void Move()
	{
		// Moving resets the combo, so the next tap starts from the first attack.
		Move(isChargeDone);
		NormalAttackIndex = 0;
	}
	protected override float GetPlayerMoveSpeed()
	{
		return base.GetPlayerMoveSpeed();
	}
	
	/// <summary>
	/// アクションコール
	/// </summary>
	private void PlayAction()
	{
		// Releasing while in Move state only stops the character; any other state tries a normal
		// attack.
		Character.StateID currentID = (Character.StateID)owner.StateContext.CurrentState.GetID();
		switch( currentID )
		{
			case Character.StateID.Move:
				{
					player.Idle(isChargeDone);
					break;
				}
			default:
				{
					this.NormalAction();
					break;
				}
		}
	}
	//PlayAction ここまで

	private void NormalAction()
	{
		// Index 0 starts a new attack unless already in Action; a later index only queues the next
		// hit for OverStateActionArray.
		if(this.isDuringComboStiffTime)return;

		virtualStick.powerController.EndController(true);
		if(NormalAttackIndex == 0)
		{
			Character.StateID currentID = (Character.StateID)owner.StateContext.CurrentState.GetID();
			switch( currentID )
			{
				case Character.StateID.Action:
				{
					///アクション中に入る処理
					break;
				}
				default:
				{
					InvokeNormalAttack();
					break;
				}
			}
		}
		else
		{
			if(!IsInvokeNextNormalAttack)
			{
				IsInvokeNextNormalAttack = true;
			}
		}
	}
	//NormalAction ここまで
	
	/// <summary>
	/// 通常攻撃できるかどうか確認する
	/// </summary>
	/// <returns><c>true</c>, if possible normal attack was ised, <c>false</c> otherwise.</returns>
	private bool IsPossibleNormalAttack()
	{
		// 殴れない状態か
		if( !Singleton<StageManager>.I.IsUserControlable() )
		{
			return false;
		}
		
		// 自ユーザーUIへのタッチは無効
		if( UICamera.lastHit.collider != null)
		{
			return false;
		}
		
		// 死亡中は攻撃しない
		if(owner.IsDead())
		{
			return false; 
		}
		
		// Being blasted or launched blocks attacks, as does any status checked below.
		Character.StateID state = (Character.StateID)owner.StateContext.CurrentState.GetID();
		if( state == Character.StateID.DamageBlast || state == Character.StateID.DamageUpper) 
		{
			return false;
		}
		
		if( owner.GetStatus( Refer.Status.Sleep   ) != null ||
		   owner.GetStatus( Refer.Status.Stun    ) != null ||
		   owner.GetStatus( Refer.Status.Freeze  ) != null ||
		   owner.GetStatus( Refer.Status.Shock   ) != null ||
		   owner.GetStatus( Refer.Status.Stickiness ) != null) 
		{
			return false;
		}
		
		return true;
	}
	//IsPossibleNormalAttack ここまで

	/// <summary>
	/// 通常攻撃
	/// </summary>
	public void InvokeNormalAttack()
	{
		if(!IsPossibleNormalAttack())
		{
			return;
		}

		// With ComboNum 3 the indices run 0, 1, 2; index 2 is marked last, then the index wraps to
		// 0.
		if( player.ComboNum > 0)
		{
			if( NormalAttackIndex == (player.ComboNum - 1))
			{
				isLastComboAttack = true;
			}
			else
			{
				isLastComboAttack = false;
			}
		}

		int actionSkillId =  player.GetNormalAttackSkillId(NormalAttackIndex);

		if( player.ComboNum != 0)
		{
			// The index is advanced before the skill lookup, so a missing skill id still moves the
			// combo forward.
			this.rollingNormalAttackIndex = this.NormalAttackIndex;
			NormalAttackIndex = (NormalAttackIndex + 1) % player.ComboNum;
		}
		else
		{
			//initializedされていない場合
			NormalAttackIndex = 1;
			Debug.LogError("player.ComboNum == 0");
		}
		if( !ActionSkillTable.Datas.ContainsKey(actionSkillId) )
		{
			Debug.LogError("Not Found! Skill ID : " + actionSkillId);
			return;
		}
		
		// このコール中は回避は無効
		IsInvokeNextNormalAttack = false;
		
		// The skill is registered on the owner before a fresh action state is set up and forced
		// in.
		owner.Skill( actionSkillId );
		var stateAction = new PlayerStateAction(player);
		stateAction.Setup(actionSkillId);
		player.StateContext.SetState(stateAction, true);
	}
	//InvokeNormalAttack ここまで

	/// <summary>
	/// スキル発動
	/// </summary>
	public void InvokeSkill(int actionSkillId)
	{
		// Nothing happens while a skill plays, without enough SP, or if PlaySkill refuses it.
		if(owner.IsSkillPlaying) return;
		if( !player.HasSkillSp(actionSkillId))
		{
			return;
		}
		if( !player.PlaySkill(actionSkillId) )
		{
			return;
		}
		
		NormalAttackIndex = 0;
		ControlSkillCamera();

		// Co-op skips the slowed time, side camera and cut-in; only the zoom from
		// ControlSkillCamera applies.
		if( Singleton<CoopManager>.I.IsCoop) return;
		FieldCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		float ang = owner.transform.rotation.eulerAngles.y;

		//カットインで横から見たほうが格好が良いので調整
		if(owner.TargetObject != null )
		{
			Vector3 ownerToTarget = (owner.TargetObject.transform.position - owner.transform.position);
			// LerpAngle with t of 1 returns its target, so the angle ends exactly 90 degrees to
			// one side, chosen by which side of the screen the target is on.
			ang = Mathf.Atan2(ownerToTarget.z,-ownerToTarget.x) * Mathf.Rad2Deg;

			Camera nowCam = Singleton<CameraManager>.I.root3D;
			if( nowCam.WorldToScreenPoint(owner.TargetObject.transform.position).x > nowCam.WorldToScreenPoint(owner.transform.position).x )
			{
				ang = Mathf.LerpAngle(ang,ang+90,1.0f);
			}
			else
			{
				ang = Mathf.LerpAngle(ang,ang-90,1.0f);
			}
		}

		cam.ForcedPolar(new Polar(3f,70f,ang),EnableRollingTime);
		cam.lookMode = FieldCamera.LookMode.PolarCenter;
		cam.isIgnoreShake = true;
		cam.IsSlideValid = false;
		// Game time runs at 0.2 until EndSkillCamera restores it.
		Singleton<TimeManager>.I.SetTimeScale(EnableRollingTime);
		// カットイン考慮の為操作時間は更に遅らせる
		Singleton<CameraManager>.I.StartCoroutine(EndSkillCamera(actionSkillId));
	}
	//InvokeSkill ここまで

	IEnumerator EndSkillCamera(int actionSkillId)
	{
		// WaitForSeconds counts scaled time, so at time scale 0.2 this waits about one real
		// second.
		yield return new WaitForSeconds(EnableRollingTime);
		
		
		if(!Singleton<InGameManager>.I.InGameUI.IsHideWithoutMap)
		{
			Singleton<InGameManager>.I.InGameUI.RemoveForSkillCutIn();
			Singleton<InGameManager>.I.InGameUI.cutIn.Play(
				(Player)owner,
				ActionSkillTable.Datas[actionSkillId].skillName,
				()=> {
				Singleton<InGameManager>.I.InGameUI.AppearForSkillCutInEnd();
			});
		}
		// Time, camera polar, slide and shake are restored whether or not the cut-in was shown.
		Singleton<TimeManager>.I.SetTimeScale(1f);
		var fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		fc.ReturnPolarFromForced(0);
		fc.IsSlideValid = true;
		fc.isIgnoreShake = false;
	}
	//EndSkillCamera ここまで

	private Refer.ActionSkillCategory GetSlotActionSkillCategory( int slotNo )
	{
		// The slot must hold a valid skill id; callers check for a negative id first.
		int actionSkillId = player.GetSlotActionSkillId( slotNo );
		return ActionSkillTable.Datas[ actionSkillId ].category;
	}

	private void ControlSkillCamera()
	{
		FieldCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		// The current zoom distance is kept so ReturnSkillCamera can restore it.
		float backupDistance = cam.endPolar.d;

		// スキルのときは一定距離カメラを引く
		cam.endPolar.d = cam.minDistance;
		cam.zoomLerpTime = 0.5f;
		cam.isAutoZoomOutForTarget = false;

		StartCoroutine(ReturnSkillCamera(backupDistance));
	}
	//ControlSkillCamera ここまで

	IEnumerator ReturnSkillCamera(float backupDistance)
	{
		// One second later zoom speed, distance and auto zoom-out are put back.
		yield return new WaitForSeconds(1f);
		FieldCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		cam.zoomLerpTime = FieldCamera.defaultZoomLerpTime;
		cam.endPolar.d = backupDistance;
		cam.isAutoZoomOutForTarget = true;
	}
	//ReturnSkillCamera ここまで
	// アクション終了
	public override void OnActionEnd (ActionSkillTable.Data endskill)
	{
		// Only the last combo hit starts the pause that NormalAction waits on.
		if(this.isLastComboAttack)
		{
			this.currentComboStiffTimer = 0;
			this.isDuringComboStiffTime = true;
		}
	}

	private void SetPuniconColor()
	{
		// In Normal action mode both slots are grey; otherwise a slot is white only when it holds
		// a skill with enough SP.
		if(player.ActingAction == Character.ActingActionMode.Normal)
		{
			virtualStick.SetPuniconSpriteColor(0,Color.gray);
			virtualStick.SetPuniconSpriteColor(1,Color.gray);
		}
		else
		{
			for( int i=0; i<2; i++)
			{
				int actionSkillId = player.GetSlotActionSkillId(i);
				if(actionSkillId >= 0)
				{
					if(player.HasSkillSp( actionSkillId ))
					{
						virtualStick.SetPuniconSpriteColor(i,Color.white);
					}
					else
					{
						virtualStick.SetPuniconSpriteColor(i,Color.gray);
					}
				}
				else
				{
					virtualStick.SetPuniconSpriteColor(i,Color.gray);
				}
			}
		}
	}
	//SetPuniconColor ここまで

	private void SetPunicon()
	{
		// Same rule as SetPuniconColor, but toggles each slot's icon, sweep and skill activation
		// together.
		if(player.ActingAction == Character.ActingActionMode.Normal)
		{
			virtualStick.SetPunicon(0,false);
			virtualStick.SetPunicon(1,false);
			virtualStick.SetPuniconSweep(0,false);
			virtualStick.SetPuniconSweep(1,false);
			virtualStick.powerController.SetSkillActive(0,false);
			virtualStick.powerController.SetSkillActive(1,false);
		}
		else
		{
			for( int i=0; i<2; i++)
			{
				int actionSkillId = player.GetSlotActionSkillId(i);
				if(actionSkillId >= 0)
				{
					if(player.HasSkillSp( actionSkillId ))
					{
						virtualStick.SetPunicon(i,true);
						virtualStick.SetPuniconSweep(i,true);
						virtualStick.powerController.SetSkillActive(i,true);
					}
					else
					{
						virtualStick.SetPunicon(i,false);
						virtualStick.SetPuniconSweep(i,false);
						virtualStick.powerController.SetSkillActive(i,false);
					}
				}
				else
				{
					virtualStick.SetPunicon(i,false);
					virtualStick.SetPuniconSweep(i,false);
					virtualStick.powerController.SetSkillActive(i,false);
				}
			}
		}
	}
	//SetPunicon ここまで

	public override void OverStateActionArray()
	{
		// At the end of an action array a queued hit continues the combo; otherwise the combo
		// resets and the character idles.
		if(IsInvokeNextNormalAttack)
		{
			InvokeNormalAttack();
		}
		else
		{
			this.NormalAttackIndex = 0;
			player.Idle();
		}

	}
	//OverStateActionArray ここまで

	public override void UpdateRolling()
	{
		// A queued roll waits here until the current action passes its cancel time.
		if(IsInvokeNextRolling)
		{
			if(this.IsCancelableActionStateToRolling())
			{
				Rolling();
			}
			
		}
	}
	//UpdateRolling ここまで

	private void UpdateOnTouchTime()
	{
		currentEnableRollingTime += Singleton<TimeManager>.I.DeltaTime3D;
	}
	//UpdateOnTouchTime ここまで

	public void ResetCharge()
	{
		// Clears the charge and touch state and hides the stick circle, arrow and skill UI.
		curretnChargeTime = 0;
		isChargeDone = false;
		isDuringTouch = false;
		virtualStick.HideMoveCircleForced();
		virtualStick.OnTouchUpArrowAction();
		virtualStick.powerController.SetSkillVisible(false);
	}
	//ResetCharge ここまで
}
