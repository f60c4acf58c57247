using System;
using UnityEngine;

[Serializable]
public partial class Coop_Model_Base
{
    public enum CLIENT_TYPE
    {
        NONE = 0,
        ANDROID = 1,
        IOS = 2,
    }
    public enum DEST_OBJECT_ID : int
    {
        ERROR_ID = -1,
        COOP_MANAGER_ID = 1000, // CoopManager
        STAGE_MANAGER_ID = 1001, // StageManager
        GIMMICK_START_ID = 2000, // Gimmick
    }

    // CoopModel のfromとtoですが
    // CoopModel の uid,book_uid とはことなり、この from,to は
    // 端末ごとユニークななにかしら uid です。

    // 送信元のUID
    public string from_user_id { get; set; }
    // 送信先のUID
    public string to_user_id { get; set; }
    /// <summary>
    /// 送信用番号.
    /// </summary>
    public int sequence_no { get; set; }
    /// <summary>
    /// 送信先オブジェクト番号.
    /// </summary>
    public int id = -1;
    public int dest_object_id
    {
        get { return this.id; }
        set { this.id = value; }
    }

    /// <summary>
    /// パケットタイプ送信用番号.
    /// </summary>
    public int c = 0;
    public PACKET_TYPE packet_type // enumでやるとサーバー側でどうパースしたものやら困るので、とりあえず互換性しつつゲームにしつつ.
    {
        get { return ((PACKET_TYPE)this.c); }
        set { this.c = ((int)value); }
    }

    // プロミスがセットされているか
    private bool promise = false;
    public bool p
    {
        get
        {
            return this.promise;
        }
        set
        {
            this.promise = value;
        }
    }

    /// <summary>
    /// 再送かどうか.
    /// </summary>
    public bool r = false;
    public bool IsResent
    {
        get
        {
            return this.r;
        }
        set
        {
            this.r = value;
        }
    }

    /// <summary>
    /// 最終送信してからの経過時間.
    /// </summary>
    public float lt = 0f;
    public float lastTime
    {
        get
        {
            return this.lt;
        }
        set
        {
            this.lt = value;
        }
    }

    /// <summary>
    /// 生成用にレコードが作られた時間.
    /// </summary>
    public int ct = 0;

    /// <summary>
    /// 送信先のユニークID.
    /// </summary>
    public int u = 0;
    public int uniqueId
    {
        get
        {
            return this.u;
        }
        set
        {
            this.u = value;
        }
    }

    public static int GetClientType()
    {
        int result =  (int)CLIENT_TYPE.NONE;
#if UNITY_ANDROID
        result = (int)CLIENT_TYPE.ANDROID;
#elif UNITY_IPHONE
        result = (int)CLIENT_TYPE.IOS;
#endif
        return result;
    }
    
    public string Serialize(Type type)
    {
        return JSONSerializer.Serialize(this, type);
    }

    /// <summary>
    /// JSONシリアライズ.
    /// </summary>
    /// <typeparam name="T">型.</typeparam>
    /// <returns>JSONのテキスト.</returns>
    public string Serialize<T>() where T : Coop_Model_Base
    {
        return this.Serialize(typeof(T));
    }

    // デバッグ用
    public override string ToString()
    {
        return string.Format("Packet#{0}({1}) from user `{2}' to object `{3}' of user `{4}'",
            sequence_no, packet_type, from_user_id, dest_object_id, to_user_id);
    }
}

/// <summary>
/// パケットタイプからモデルの型を引く拡張.
/// </summary>
internal static class PACKET_TYPE_Extention
{
    public static Type GetModelType(this PACKET_TYPE type)
    {
        switch (type)
        {
            case PACKET_TYPE.ROOM_JOIN: return typeof(Coop_Model_RoomJoin);
            case PACKET_TYPE.ACK: return typeof(Coop_Model_ACK);
            case PACKET_TYPE.ROOM_LEAVE: return typeof(Coop_Model_RoomLeave);
            case PACKET_TYPE.ROOM_STATUS_REQUEST: return typeof(Coop_Model_RoomStatusRequest);
            case PACKET_TYPE.ROOM_STATUS_RESPONSE: return typeof(Coop_Model_RoomStatusResponse);
            case PACKET_TYPE.ROOM_KICK: return typeof(Coop_Model_RoomKick);
            case PACKET_TYPE.CONTINUE: return typeof(Coop_Model_Continue);
            case PACKET_TYPE.CLIENT_STATE: return typeof(Coop_Model_ClientStatus);
            case PACKET_TYPE.CLIENT_INFO: return typeof(Coop_Model_ClientInfo);
            case PACKET_TYPE.CLIENT_ACTION: return typeof(Coop_Model_ClientAction);
            case PACKET_TYPE.MATCH_START: return typeof(Coop_Model_MatchStart);
            case PACKET_TYPE.STAGEMANAGER_STAGE_CHANGE: return typeof(Coop_Model_StageManagerStageChange);
            case PACKET_TYPE.STAGEMANAGER_PLAYING: return typeof(Coop_Model_StageManagerPlaying);
            case PACKET_TYPE.STAGEMANAGER_CONTINUE: return typeof(Coop_Model_StageManagerContinue);
            case PACKET_TYPE.STAGEMANAGER_CLEAR: return typeof(Coop_Model_StageManagerStageClear);
            case PACKET_TYPE.STAGEMANAGER_STAGE_IN: return typeof(Coop_Model_StageManagerStageIn);
            case PACKET_TYPE.CHARACTER_IDLE: return typeof(Coop_Model_CharacterIdle);
            case PACKET_TYPE.CHARACTER_DEAD: return typeof(Coop_Model_CharacterDead);
            case PACKET_TYPE.CHARACTER_DAMAGE: return typeof(Coop_Model_CharacterDamage);
            case PACKET_TYPE.CHARACTER_DAMAGE_BLAST: return typeof(Coop_Model_CharacterDamageBlast);
            case PACKET_TYPE.CHARACTER_DAMAGE_UPPER: return typeof(Coop_Model_CharacterDamageUpper);
            case PACKET_TYPE.CHARACTER_MOVE_TO_POS: return typeof(Coop_Model_CharacterMoveToPos);
            case PACKET_TYPE.CHARACTER_MOVE_TO_TARGET: return typeof(Coop_Model_CharacterMoveToTarget);
            case PACKET_TYPE.CHARACTER_MOVE_TO_TARGET_PATHS: return typeof(Coop_Model_CharacterMoveToTargetPaths);
            case PACKET_TYPE.CHARACTER_MOVE_TURNING: return typeof(Coop_Model_CharacterMoveTurning);
            case PACKET_TYPE.CHARACTER_PREDATION: return typeof(Coop_Model_CharacterPredation);
            case PACKET_TYPE.CHARACTER_ACTION: return typeof(Coop_Model_CharacterAction);
            case PACKET_TYPE.CHARACTER_SKILL_WAITING: return typeof(Coop_Model_CharacterSkillWaiting);
            case PACKET_TYPE.CHARACTER_ROLLING: return typeof(Coop_Model_CharacterRolling);
            case PACKET_TYPE.CHARACTER_ROTATE: return typeof(Coop_Model_CharacterRotate);
            case PACKET_TYPE.PLAYER_MOVE: return typeof(Coop_Model_PlayerMove);
            case PACKET_TYPE.PLAYER_ACTION: return typeof(Coop_Model_PlayerAction);
            case PACKET_TYPE.PLAYER_DAMAGE_BLAST: return typeof(Coop_Model_PlayerDamageBlast);
            case PACKET_TYPE.PLAYER_DAMAGE_UPPER: return typeof(Coop_Model_PlayerDamageUpper);
            case PACKET_TYPE.PLAYER_SETP_IN: return typeof(Coop_Model_PlayerStepIn);
            case PACKET_TYPE.PLAYER_ROLLING: return typeof(Coop_Model_PlayerRolling);
            case PACKET_TYPE.MONSTER_MOVE: return typeof(Coop_Model_MonsterMove);
            case PACKET_TYPE.MONSTER_CAUTION_IDLE: return typeof(Coop_Model_MonsterCautionIdle);
            case PACKET_TYPE.MONSTER_DOWN: return typeof(Coop_Model_MonsterDown);
            case PACKET_TYPE.JAGGER_ACTION: return typeof(Coop_Model_JaggerAction);
            case PACKET_TYPE.JAGGER_IDLE_TIRED: return typeof(Coop_Model_JaggerIdleTired);
            case PACKET_TYPE.JAGGER_JUMP: return typeof(Coop_Model_JaggerJump);
            case PACKET_TYPE.STONEGOLEM_GET_ANGRY: return typeof(Coop_Model_StoneGolemGetAngry);
            case PACKET_TYPE.STONEGOLEM_KNOCK_DOWN: return typeof(Coop_Model_StoneGolemKnockDown);
            case PACKET_TYPE.PLACEMENTOBJECT_IDLE: return typeof(Coop_Model_PlacementObjectIdle);
            case PACKET_TYPE.PLACEMENTOBJECT_CRUSH: return typeof(Coop_Model_PlacementObjectCrush);
            case PACKET_TYPE.SWITCHBASE_VALIDATE: return typeof(Coop_Model_SwitchBaseValidate);
            case PACKET_TYPE.SWITCHBASE_INVALIDATE: return typeof(Coop_Model_SwitchBaseInvalidate);
            case PACKET_TYPE.DOOR_OPEN: return typeof(Coop_Model_DoorOpen);
            case PACKET_TYPE.DOOR_CLOSE: return typeof(Coop_Model_DoorClose);
            case PACKET_TYPE.DAMAGE: return typeof(Coop_Model_Damage);
            case PACKET_TYPE.POSITION: return typeof(Coop_Model_Position);
            case PACKET_TYPE.COLLIDE: return typeof(Coop_Model_Collide);
            case PACKET_TYPE.STATUS: return typeof(Coop_Model_Status);
            case PACKET_TYPE.TARGET: return typeof(Coop_Model_Target);
            case PACKET_TYPE.INTEGER: return typeof(Coop_Model_Integer);
            case PACKET_TYPE.HATE: return typeof(Coop_Model_Hate);
            case PACKET_TYPE.HIT: return typeof(Coop_Model_Hit);
            case PACKET_TYPE.HEAL: return typeof(Coop_Model_Heal);
            case PACKET_TYPE.SP: return typeof(Coop_Model_Sp);
            default: return typeof(Coop_Model_Base);
        }
    }
}

/// <summary>
/// パケット生成用のユーティリティ.
/// </summary>
public static class PacketUtils
{
    public static T CreatePacket<T>(PACKET_TYPE packetType, int destinationId) where T : Coop_Model_Base, new()
    {
        T packet = new T();
        packet.packet_type = packetType;
        packet.dest_object_id = destinationId;
        return packet;
    }

    public static T CreatePacketAddressedToCoopManager<T>(PACKET_TYPE packetType) where T : Coop_Model_Base, new()
    {
        return CreatePacket<T>(packetType, (int)Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID);
    }
}
