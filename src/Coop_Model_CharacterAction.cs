/*
 * Carries a character's action state across the coop link as a packet whose serialized fields have
 * short names, each wrapped by a readable property. The nested Converter is registered through the
 * attribute together with CharacterStateAction. On receipt it builds a new state for the stage
 * object that dest_object_id names. On sending it builds a packet addressed to the stage object id
 * of the state's owner. Both directions follow one rule: a positive skill id wins, otherwise a
 * non-empty skill path is used with the acting action mode. The initial position and rotation are
 * copied in every case.
 */
using System;
using UnityEngine;

/// <summary>
/// Coop_Model_CharacterAction クラスです。
/// </summary>
[StatePacketAttribute( typeof(CharacterStateAction), typeof(Converter) )]
public class Coop_Model_CharacterAction : Coop_Model_StatePacket
{
    /// <summary>
    /// Gets or sets the skill identifier.
    /// スキルID.
    /// </summary>
    /// <value>The skill identifier.</value>
    public int SkillId
    {
        get { return this.si; }
        set { this.si = value; }
    }
    /// <summary>
    /// Defaults to -1 so that the "0 &lt; SkillId" checks treat a packet with no id set as having
    /// no skill id.
    /// </summary>
    public int si = -1;

    /// <summary>
    /// Gets or sets the skill path.
    /// スキルプレファブのパス.
    /// </summary>
    /// <value>
    /// スキルパス.
    /// </value>
    public string SkillPath
    {
        get { return this.sp; }
        set { this.sp = value; }
    }
    /// <summary>
    /// Defaults to string.Empty, which is the value the converters compare against to decide
    /// whether a skill path was sent.
    /// </summary>
    public string sp = string.Empty;

    /// <summary>
    /// Gets or sets the initial position.
    /// 発動位置.
    /// </summary>
    /// <value>The initial position.</value>
    public Vector3 InitialPosition
    {
        get { return this.ips; }
        set { this.ips = value; }
    }
    public Vector3 ips = Vector3.zero;

        /// <summary>
    /// Gets or sets the initial rotation.
    /// 発動時の回転.
    /// </summary>
    /// <value>The initial rotation.</value>
    public float InitialRotation
    {
        get { return this.irt; }
        set { this.irt = value; }
    }
    public float irt = 0f;

    /// <summary>
    /// Gets or sets the acting action.
    /// アクションの状態.
    /// </summary>
    /// <value>The acting action.</value>
    public Character.ActingActionMode ActingAction
    {
        get { return (Character.ActingActionMode)this.aa; }
        set { this.aa = (int)value; }
    }
    /// <summary>
    /// Holds the ActingActionMode enum as an int for the wire. It is only filled in when the skill
    /// path branch is taken.
    /// </summary>
    public int aa;
    
    // ************************

    public Coop_Model_CharacterAction()
    {
        // Stamps the packet type so that GetModelType maps CHARACTER_ACTION back to this class.
        packet_type = PACKET_TYPE.CHARACTER_ACTION;
    }

    protected static void SetPacketParamsToState( CharacterStateAction state, Coop_Model_CharacterAction packet )
    {
        // Example: SkillId 12 calls Setup(12) and ignores any path. SkillId 0 with a non-empty
        // path calls SetupSkillPath. If neither is present, no setup call is made and only the
        // position and rotation are applied.
        if ( 0 < packet.SkillId) {
            state.Setup( packet.SkillId );
        }
        else if ( packet.SkillPath != string.Empty ) {
            state.SetupSkillPath( packet.SkillPath, packet.ActingAction );
        }
        state.initialPosition = packet.InitialPosition;
        state.initialRotation = packet.InitialRotation;
    }

    protected static void SetStateParamsToPacket( Coop_Model_CharacterAction packet, CharacterStateAction state )
    {
        // Mirror of the rule above. When the skill id is positive, the packet keeps its default
        // empty path and an acting action of 0.
        if ( 0 < state.SkillId) {
            packet.SkillId = state.SkillId;
        }
        else if ( state.SkillPath != string.Empty ) {
            packet.SkillPath = state.SkillPath;
            packet.ActingAction = state.ActingAction;
        }
        packet.InitialPosition = state.initialPosition;
        packet.InitialRotation = state.initialRotation;
    }

    public class Converter : IStatePacketConverter
    {
        public IState ToState( Coop_Model_StatePacket packet )
        {
            Coop_Model_CharacterAction    action = (Coop_Model_CharacterAction)packet;
            // The receiver's StageManager resolves the destination id to the local object, which
            // is cast to Character.
            Character                     obj    = (Character)Singleton<StageManager>.I.GetStageObject( packet.dest_object_id );

            CharacterStateAction          state  = new CharacterStateAction( obj );
            Coop_Model_CharacterAction.SetPacketParamsToState( state, action );
            return state;
        }

        public Coop_Model_StatePacket ToPacket( IState state )
        {
            // Returns null when StageManager is not valid, before any cast or lookup, so callers
            // must handle a null packet.
            if ( !Singleton<StageManager>.IsValid() ) {
                return null;
            }
            CharacterStateAction          action = (CharacterStateAction)state;
            Coop_Model_CharacterAction    packet = new Coop_Model_CharacterAction();
            Coop_Model_CharacterAction.SetStateParamsToPacket( packet, action );
            // The destination is set from the state's owner after the parameters are copied.
            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( action.owner );
            return packet;
        }
    }
}
