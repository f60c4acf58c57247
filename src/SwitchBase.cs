/*
 * Base for switches whose on/off flag lives in stage data and is applied through two state
 * objects. Entering either state stores the flag and sets the animator's "isValid" bool. It calls
 * OnLogicChange when the state really changes and pushes the same state to other switches sharing
 * the objectId. Start applies the stored state and picks ORIGINAL or MIRROR coop mode. Mirror
 * instances ignore local Validate and Invalidate and follow the state packets handled in
 * HandleCoopEvent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Switch base.
/// </summary>
public class SwitchBase : PlacementObject
{
    public enum ColorType
    {
        Red,
        Blue,
    }

    /// <summary>
    /// State ID.
    /// </summary>
	public enum StateID
    {
        /// <summary>
        /// VALIDATE is 3, INVALIDATE 4 and Max 5.
        /// </summary>
        VALIDATE = 3,
        INVALIDATE,

        Max,
    }

    /// <summary>
    /// Quest data.
    /// </summary>
    [System.Serializable]
    public class QuestData : StageObject.QuestData
    {
        public ColorType colorType;
        public bool isValid;
    }

    /// <summary>
    /// Backed by baseData when it is an InGameManager.Switch; otherwise reads as false and writes
    /// are ignored.
    /// </summary>
    public bool IsValid
    {
        get
        {
            var sd = baseData as InGameManager.Switch;
            if (null == sd) return false;
            return sd.isValid;
        }
        set
        {
            var sd = baseData as InGameManager.Switch;
            if (null == sd) return;
            sd.isValid = value;
        }
    }

    /// <summary>
    /// Same backing as IsValid; falls back to Red when baseData is not a switch record.
    /// </summary>
    public ColorType Color
    {
        get
        {
            var sd = baseData as InGameManager.Switch;
            if (null == sd) return ColorType.Red;
            return sd.colorType;
        }
        set
        {
            var sd = baseData as InGameManager.Switch;
            if (null == sd) return;
            sd.colorType = value;
        }
    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        // Sets both hp and maxHp to int.MaxValue after the base setup has filled the quest data.
        baseData.questData.hp = baseData.questData.maxHp = int.MaxValue;
    }

    /// <summary>
    /// ステート変化有効時状態
    /// </summary>
    public class SwitchBaseStateValidate : PlacementObject.PlacementObjectStateIdle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchBase.SwitchBaseStateValidate"/> class.
        /// </summary>
        /// <param name="p">P.</param>
        public SwitchBaseStateValidate(SwitchBase p) : base(p)
        {
        }

        /// <summary>
        /// Gets the I.
        /// </summary>
        /// <returns>The I.</returns>
        public override int GetID()
        {
            return (int)StateID.VALIDATE;
        }

        /// <summary>
        /// Raises the enter event.
        /// </summary>
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);

            SwitchBase sb = owner as SwitchBase;
            if (null == sb) return;

            // The flag flips before the loop below. Another switch validated from here then sees
            // this one as already valid and does not call back, so propagation through the group
            // ends.
            sb.IsValid = true;
            sb.animator.SetBool("isValid", true);

            //ステートが変わる時のみ(SwitchかInvalidateから)戻る
            if (!(prev_state is SwitchBaseStateValidate))
            {
                sb.OnLogicChange();
            }

            List<SwitchBase> switches = Singleton<StageManager>.I.GetSwitchs(sb.objectId);
            // Only switches still invalid are called, so each switch in the group is validated at
            // most once per change.
            foreach (SwitchBase sbb in switches)
            {
                if (sbb == sb) continue;

                if (false == sbb.IsValid)
                {
                    sbb.Validate();
                }
            }
        }
    }

    /// <summary>
    /// ステート変化無効時状態
    /// </summary>
    public class SwitchBaseStateInvalidate : PlacementObject.PlacementObjectStateIdle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchBase.SwitchBaseStateInvalidate"/> class.
        /// </summary>
        /// <param name="p">P.</param>
        public SwitchBaseStateInvalidate(SwitchBase p) : base(p)
        {
        }

        /// <summary>
        /// Gets the I.
        /// </summary>
        /// <returns>The I.</returns>
        public override int GetID()
        {
            return (int)StateID.INVALIDATE;
        }

        /// <summary>
        /// Raises the enter event.
        /// </summary>
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);

            SwitchBase sb = owner as SwitchBase;
            if (null == sb) return;

            // The flag flips before the group loop for the same reason as in the Validate state,
            // stopping the propagation from looping.
            sb.IsValid = false;
            sb.animator.SetBool("isValid", false);

            //ステートが変わる時のみ(SwitchかValidateから)戻る
            if (!(prev_state is SwitchBaseStateInvalidate))
            {
                sb.OnLogicChange();
            }

            List<SwitchBase> switches = Singleton<StageManager>.I.GetSwitchs(sb.objectId);
            foreach (SwitchBase sbb in switches)
            {
                if (sbb == sb) continue;

                if (true == sbb.IsValid)
                {
                   sbb.Invalidate();
                }

                
            }
        }
    }

	/// <summary>
	/// Read by the nested state classes when they enter.
	/// </summary>
	private Animator animator;

    protected override void Awake()
    {
        base.Awake();
        // Every state set later on this switch goes through this SwitchStateContext.
        this.StateContext = new SwitchStateContext();
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Runs before CoopMode is assigned below, so this initial state is applied locally unless
        // CoopMode already held MIRROR.
        if (IsValid)
        {
            Validate();
        }
        else
        {
            Invalidate();
        }

        // The room owner keeps the authoritative state, and other players mirror it.
        bool is_coop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (is_coop)
        {
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                CoopMode = StageObject.CoopModeType.ORIGINAL;
            }
            else
            {
                CoopMode = StageObject.CoopModeType.MIRROR;
            }
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Validate this instance.
    /// </summary>
    protected virtual void Validate()
    {
        // Mirror instances never change state themselves; they wait for the validate and
        // invalidate packets handled below.
        if (CoopMode == StageObject.CoopModeType.MIRROR)
        {
            return;
        }

        var state = new SwitchBase.SwitchBaseStateValidate(this);
        StateContext.SetState(state, true);
    }

    /// <summary>
    /// Invalidate this instance.
    /// </summary>
    protected virtual void Invalidate()
    {
        if (CoopMode == StageObject.CoopModeType.MIRROR)
        {
            return;
        }

        var state = new SwitchBase.SwitchBaseStateInvalidate(this);
        StateContext.SetState(state, true);
    }

    /// <summary>
    /// スイッチの状態が変わった時の挙動を上書きする
    /// </summary>
    protected virtual void OnLogicChange()
    {

    }

    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            case PACKET_TYPE.SWITCHBASE_VALIDATE:
                {
                    Coop_Model_SwitchBaseValidate switchBaseModel = model as Coop_Model_SwitchBaseValidate;

                    // The packet builds the state object, which is applied with false as the
                    // second argument, while the local calls pass true.
                    var next_state = switchBaseModel.ToState();
                    StateContext.SetState(next_state, false);
                    break;
                }
            case PACKET_TYPE.SWITCHBASE_INVALIDATE:
                {
                    Coop_Model_SwitchBaseInvalidate switchBaseModel = model as Coop_Model_SwitchBaseInvalidate;

                    var next_state = switchBaseModel.ToState();
                    StateContext.SetState(next_state, false);
                    break;
                }
            default:
                return base.HandleCoopEvent(model);
        }

        // True is returned only for the two packet types handled here; any other type is left to
        // the base class.
        return true;
    }
}
