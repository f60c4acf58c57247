/*
 * Shared base for touch-driven player controllers. Thinking refreshes sensors, swaps the target
 * while restoring the old target's shader, keeps a cursor effect on the target and points the
 * field camera. OnEnable binds the owner as a Player and subscribes gesture handlers that
 * subclasses override; OnDisable removes them. Move turns virtual stick input into a
 * camera-relative direction and a walk or ramped run speed for a PlayerStateMove.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class UserControllerBase :ControllerBase
{
	protected const float RoundingOffMagnitude = 20f;
    /// <summary>
    /// Stick magnitude at which movement switches from proportional walking to running.
    /// </summary>
    protected const float RunMagnitude = 100f;
    protected Player player;
    public Camera mainCamera;
    public VirtualStick virtualStick;
    EffectController targettingEffect;
    protected bool isDuringTouch;
    /// <summary>
    /// Seconds spent running, used for the run speed ramp and reset to zero whenever the stick
    /// drops below RunMagnitude.
    /// </summary>
    private float runningTimer;

    public override ControllerBase.Identity GetIdentity()
    {
        return ControllerBase.Identity.User;
    }

    /// <summary>
    /// Flattens camera forward and right onto the ground plane so camera tilt doesn't shrink
    /// movement, then weights them by stick x and y. The result is not normalized: stick (50, 0)
    /// yields the flat right axis scaled to length 50.
    /// </summary>
    protected Vector3 GetMoveVector()
    {
        var forward = mainCamera.transform.TransformDirection(Vector3.forward);
        var right = mainCamera.transform.TransformDirection(Vector3.right);
        forward = new Vector3(forward.x, 0, forward.z);
        right = new Vector3(right.x, 0, right.z);
        var targetDirection = virtualStick.StickDirection.x * right.normalized + virtualStick.StickDirection.y * forward.normalized;
        return targetDirection;
    }

    public override bool Thinking()
    {
        // Even when sensor refresh is skipped, target choice, the cursor and the camera still
        // update below.
        if (!IsDisableThinking())
        {
            UpdateSensorInside();
        }

        var target = ChoiceTarget();
        // The previous target's shader is reset before the new target is assigned, and the owner's
        // rotation goal then faces the new target.
        if (target != null && target != owner.TargetObject)
        {
            if (owner.TargetObject != null)
            {
                owner.TargetObject.SetupDefaultShader();
            }
            
            owner.SetTargetObject(target);
            
            owner.TargetRotate = owner.GetTargetObjectLookQuaternion();
        }
        else if (target == null && owner.TargetObject != null)
        {
            // Losing every target also restores the shader of the one being dropped.
            owner.TargetObject.SetupDefaultShader();
            owner.LostTarget();
        }
        
        UpdateTargetEffect();

        UpdateCamera();
        return true;
    }

    /// <summary>
    /// After the frame's updates, caps the cursor effect's height at 0.02 and clears its rotation,
    /// so it stays level near the ground although it is attached to the target's cursor transform.
    /// </summary>
    private void LateUpdate()
    {
        if (targettingEffect != null)
        {
            var p = targettingEffect.transform.position;
            if (p.y > 0.02f)
            {
                p.y = 0.02f;
            }
            targettingEffect.transform.position = p;
            targettingEffect.transform.rotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Creates the cursor when a target exists and none is shown. Destroys it when the target is
    /// gone, the effect has no parent, or its parent belongs to another object. A retarget
    /// therefore takes two calls: one to destroy the old cursor and one to recreate it.
    /// </summary>
    protected virtual void UpdateTargetEffect()
    {

        if (targettingEffect == null)
        {
            if (owner.TargetObject != null)
            {
                //ターゲット発見
                targettingEffect = Singleton<EffectManager>.I.Create(236, owner.TargetObject.GetTargetCursorTransform());

                // If creation returns null the field stays null, so the next call tries again.
                if (targettingEffect != null)
                {

                    //エフェクトがあるなら

                    targettingEffect.Parent = owner.TargetObject.GetTargetCursorTransform();

                    // Scales the cursor uniformly to the target's weak point radius; for example,
                    // radius 2 gives scale (2, 2, 2).
                    targettingEffect.LocalScale = Vector3.one * owner.TargetObject.GetWeakPointRadius();

                    targettingEffect.PlayDefault();
                }
            }
        }
        else
        {
            //すでに表示しているなら


            bool m_destroy = false;
            
            if (owner.TargetObject == null)
            {
                m_destroy = true;
            }
            else if (targettingEffect.Parent == null)
            {
                m_destroy = true;
            }
            else if (targettingEffect.Parent.gameObject != owner.TargetObject.gameObject)
            {
                m_destroy = true;
            }
            if (m_destroy == true)
            {
                Singleton<EffectManager>.I.Destroy(targettingEffect);
                targettingEffect = null;
            }
        }
    }

    /// <summary>
    /// Tints whichever of the two named child planes exist, and does nothing before the cursor has
    /// been created.
    /// </summary>
    protected void SetTargetEffectColor(Color c)
    {
        if (targettingEffect != null)
        {
            var s = targettingEffect.transform.FindChild("planebace");
            var s2 = targettingEffect.transform.FindChild("planebace2");

            if (s != null)
            {
                s.renderer.material.SetColor("_TintColor", c);
            }

            if (s2 != null)
            {
                s2.renderer.material.SetColor("_TintColor", c);
            }
        }
    }

    protected void UpdateCamera()
    {
        var outCam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();

        // PlacementObject の場合ロックオンさせない
        if(!(owner.TargetObject is PlacementObject)) 
        {
            outCam.lookTarget = owner.TargetObject;
        }
        else
        {
            outCam.lookTarget = null;
        }

        // 武器種からズームアウトを決める
        outCam.zoomOutPower = FieldCamera.nearWeaponZoomPower;
        if (owner.EquipWeapon != null && owner.EquipWeapon.IsFar) {
            outCam.zoomOutPower = FieldCamera.farWeaponZoomPower;
        }

        //最近接の敵をみる

        if (outCam.lookTarget != null) return;

        // With no lock-on target, looks for the nearest living enemy within reach: 4 units, or 10
        // with a far weapon.
        var enemies = Singleton<CharacterManager>.I.GetEnemies();

        List<Character> enemies2 = new List<Character>();

        foreach (Character character in enemies)
        {
            if (character.IsDead()) continue;

            enemies2.Add(character);
        }

        if (enemies2.Count == 0) return;

        if (enemies2.Count > 1)
        {
            // Ascending squared distance to the owner, so the first enemy that passes the checks
            // below is the closest one.
            enemies2.Sort((a, b) =>
            {
                var aDistanceSq = (a.myTransform.position - owner.myTransform.position).sqrMagnitude;
                var bDistanceSq = (b.myTransform.position - owner.myTransform.position).sqrMagnitude;
                if (aDistanceSq < bDistanceSq) return -1;
                if (aDistanceSq > bDistanceSq) return 1;
                return 0;
        });  
        }

        foreach(Character enemy in enemies2)
        {
            var to = enemy.transform.position - owner.transform.position;

            float distanceSq = to.sqrMagnitude;

            float maxDistQ = 4;

            if (owner.EquipWeapon != null && owner.EquipWeapon.IsFar)
            {
                maxDistQ = 10;
            }
            

            // Squared values avoid a square root. For example, an enemy 5 units away gives 25,
            // which is beyond 16 for a near weapon but within 100 for a far one.
            if (distanceSq > maxDistQ * maxDistQ) continue;



            // Locks onto the first enemy, in distance order, for which IsValidRaycast returns
            // false.
            var raycastOut = IsValidRaycast(new TargetDistance(enemy));

            if (!raycastOut)
            {
                outCam.lookTarget = enemy;
                break;
            }
        }
        
    }

    /// <summary>
    /// The user's character keeps no hate; the map is emptied whenever the base asks for an update.
    /// </summary>
    protected override void UpdateHate()
    {
        owner.HateMap.Clear();   
    }

    protected override void OnEnable()
    {

        base.OnEnable();
        // The owner must be a Player, or the next line dereferences null. Registering here lets
        // the player reach this controller.
        player = owner as Player;
        player.controller = this;

        // Without a valid stage manager, mainCamera keeps whatever was assigned to it before.
        if (Singleton<StageManager>.IsValid())
        {
            mainCamera = Singleton<StageManager>.I.mainCamera.camera;
        }

        // Each subscription has a matching removal in OnDisable, so disabling stops input and
        // re-enabling does not register handlers twice.
        Gesture.onTouchE += OnTouch;
        Gesture.onTouchUpE += OnTouchUp;
        Gesture.onTouchDownE += OnTouchDown;
        Gesture.onSwipeE += OnSwipe;
        Gesture.onSwipeStartE += OnSwipeStart;
        Gesture.onSwipeEndE += OnSwipeEnd;
        Gesture.onSwipingE += OnSwiping;
        Gesture.onShortTapE += OnShortTap;
        Gesture.onLongTapE += OnLongTap;
    }

    protected override void OnDisable()
    {
        Gesture.onTouchE -= OnTouch;
        Gesture.onTouchUpE -= OnTouchUp;
        Gesture.onTouchDownE -= OnTouchDown;
        Gesture.onSwipeE -= OnSwipe;
        Gesture.onSwipeStartE -= OnSwipeStart;
        Gesture.onSwipeEndE -= OnSwipeEnd;
        Gesture.onSwipingE -= OnSwiping;
        Gesture.onShortTapE -= OnShortTap;
        Gesture.onLongTapE -= OnLongTap;
    }

    protected virtual void OnTouch(Vector2 pos)
    {
    }

    protected virtual void OnTouchUp (Vector2 pos)
    {
    }

    protected virtual void OnTouchDown(Vector2 pos)
    {
      
    }

    protected virtual void OnShortTap(Vector2 pos)
    {
    }

    void OnLongTap(Tap tap)
    {
    }
    protected virtual void OnSwipeStart (SwipeInfo sw) {
    }

    protected virtual void OnSwipeEnd (SwipeInfo sw) {
    }

    protected virtual void OnSwiping (SwipeInfo sw) {
    }

    protected virtual void OnSwipe (SwipeInfo sw) {
    }

    protected virtual void Move()
    {
        Move(false);
    }

    /// <summary>
    /// Charging a skill forces walk speed; otherwise speed follows the stick. The direction is
    /// normalized, so stick strength affects only speed, and a fresh move state is set on the
    /// owner's state context.
    /// </summary>
    protected void Move(bool isSkillCharging)
    {
        var speed = 0f;
        if (isSkillCharging) {
            speed = owner.GetWalkSpeed();
        } else {
            speed = GetPlayerMoveSpeed();
        }
        var targetDirection = GetMoveVector().normalized;
        var s = new PlayerStateMove(player);
        s.Setup(speed, targetDirection, isSkillCharging);
        owner.StateContext.SetState(s, true);
    }

    private void OnCompleteTouchAttack(GameObject attack)
    {
        Destroy(attack);
    }

    private void OnUpdateCircle(float value)
    {

    }

    protected override void OnDestroy()
    {

        if (targettingEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(targettingEffect);
            targettingEffect = null;
        }

    }

    /// <summary>
    /// Below RunMagnitude, walk speed scales with stick strength; for example, magnitude 50 gives
    /// half walk speed. At or above it, run speed is multiplied by a factor that ramps linearly
    /// from 1 to 1.3 over one second of running (1.15 after half a second), then holds at 1.3.
    /// </summary>
    protected virtual float GetPlayerMoveSpeed() {

        var speed = 0f;
        if (virtualStick.StickDirection.magnitude < RunMagnitude)
        {
            runningTimer = 0;
            speed = virtualStick.StickDirection.magnitude / RunMagnitude * owner.GetWalkSpeed();
        }
        else
        {
            float runningAccel;
            if (runningTimer < 1f)
            {
                runningTimer += Singleton<TimeManager>.I.DeltaTime3D;
                runningAccel = 1 + (runningTimer / 1f) * (1.3f - 1);
                // One frame's delta can push the timer past one second, so the factor is clamped.
                if (runningAccel > 1.3f)
                {
                    runningAccel = 1.3f;
                }
            }
            else
            {
                runningAccel = 1.3f;
            }

            speed = owner.GetRunSpeed() * runningAccel;
        }
        return speed;
            
    }

    /// <summary>
    /// Rejects touch with no current state, while being hit, dead, rolling or stepping in, during
    /// an action skill, while the camera is pinching, or under sleep, stun, freeze, shock or
    /// stickiness.
    /// </summary>
    protected bool IsInvalidOnTouch() {
        if (owner.StateContext.CurrentState == null) {
            return true;
        }

        var stateID = (Character.StateID)owner.StateContext.CurrentState.GetID();
        switch (stateID) {
            case Character.StateID.Damage:
            case Character.StateID.DamageBlast:
            case Character.StateID.DamageUpper:
            case Character.StateID.Dead:
            case Character.StateID.Rolling:
            case Character.StateID.StepIn:
                return true;
        }

        var actionState = owner.StateContext.CurrentState as CharacterStateAction;
        // An action whose SkillId is -1 is not checked as a skill here.
        if (actionState != null && actionState.SkillId != -1 && player.IsActionSkill(actionState.SkillId)) {
            return true;
        }

        if (player.MainCamera != null && player.MainCamera.IsOnPinch) {
            return true;
        }

        if (owner.GetStatus(Refer.Status.Sleep) != null ||
            owner.GetStatus(Refer.Status.Stun) != null ||
            owner.GetStatus(Refer.Status.Freeze) != null ||
            owner.GetStatus(Refer.Status.Shock) != null ||
            owner.GetStatus(Refer.Status.Stickiness) != null)
        {
            return true;
        }
        
        return false;
    }

}
