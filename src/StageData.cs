/*
 * Holds one stage's authored settings as a Unity ScriptableObject asset. These cover map chip and
 * BGM IDs, base scale, a ten-slot int property array, camera angles, distances and offset, outline
 * sizes, obliqueness, and two sets of category, time zone and weather. It also stores serialized
 * records for the player start, warp boxes, enemy and treasure spawns, placed objects, doors and
 * stage events, plus named action lists, attachments and an OrderingActionTable. Fields are
 * private apart from that table and are reached through properties, several of them get-only.
 * CopyFrom overwrites every stored value from another instance, giving each list a new container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StageData : ScriptableObject {
    /// <summary>
    /// A named list of OrderingActionTable executers. CopyFrom puts the same Action instances into
    /// the copy's list instead of cloning them, so editing an Action changes it in both assets.
    /// </summary>
    [Serializable]
    public class Action {
        public string name = string.Empty;
        public List<OrderingActionTable.Executer> events = new List<OrderingActionTable.Executer>();
    }

    /// <summary>
    /// Links actionId to a trigger and obj. All three start at -1, since Trigger.None is -1.
    /// CopyFrom shares Attach instances between source and copy.
    /// </summary>
    [Serializable]
    public class Attach {
        /// <summary>
        /// Create through EnemyZero take 0 to 4, Max follows as 5, equal to the count of those
        /// triggers, and None is pinned to -1 outside that range.
        /// </summary>
        public enum Trigger {
            Create,
            Touch,
            Attack,
            Destroy,
            EnemyZero,
            Max,

            None = -1
        }

        public int actionId = -1;
        public Trigger trigger = Trigger.None;
        public int obj = -1;
    }

    [SerializeField]
    private string stageName;
    [SerializeField]
    private int mapChipID;
    [SerializeField]
    private bool isBoss;
    [SerializeField]
    private string defaultBgmID = "None";
    [SerializeField]
    private string defaultBgmID2 = "None";
    [SerializeField]
    private Vector3 baseScale = Vector3.one;
    /// <summary>
    /// Ten slots by default. The Properties getter hands out this same array, and CopyFrom copies
    /// into it element by element rather than replacing it.
    /// </summary>
    [SerializeField]
    private int[] properties = new int[10];

    [SerializeField]
    private float cameraDegH = -20f;
    [SerializeField]
    private float cameraDegV = 55f;
    [SerializeField]
    private float cameraDistanceMin = 5f;
    /// <summary>
    /// The default of 10 lies between the min of 5 and the max of 15. The setters do not check this
    /// order, so callers must keep min &lt;= default &lt;= max themselves.
    /// </summary>
    [SerializeField]
    private float cameraDistanceMax = 15f;
    [SerializeField]
    private float cameraDistanceDefault = 10f;
    [SerializeField]
    private Vector3 cameraOffset = Vector3.zero;

    [SerializeField]
    private float outLineSizeMin = 0.003f;
    [SerializeField]
    private float outLineSizeMax = 0.0025f;

    [SerializeField]
    private Vector2 obliqueness = new Vector2(0f, -0.3f);

    [SerializeField]
    private PlayerStart.SaveData playerStart;
    [SerializeField]
    private List<TouchWarpBox.SaveData> touchWarpBoxies = new List<TouchWarpBox.SaveData>();
    [SerializeField]
    private List<EnemySpawnPoint.SaveData> enemySpawns = new List<EnemySpawnPoint.SaveData>();
    [SerializeField]
    private List<TreasureBoxSpawnPoint.SaveData> treasureBoxs = new List<TreasureBoxSpawnPoint.SaveData>();
    [SerializeField]
    private List<PlacementObject.SaveData> objects = new List<PlacementObject.SaveData>();
    [SerializeField]
    private List<Door.SaveData> doors = new List<Door.SaveData>();
    [SerializeField]
    private List<StageEvent.SaveData> events = new List<StageEvent.SaveData>();
    [SerializeField]
    private List<Action> actions = new List<Action>();
    [SerializeField]
    private List<Attach> attachs = new List<Attach>();
    /// <summary>
    /// Public and serialized, and read directly rather than through a property. CopyFrom assigns it
    /// as is.
    /// </summary>
    [SerializeField]
    public OrderingActionTable orderingActionTable;

    /// <summary>
    /// The two sets are independent. Both time zones default to Day, while categories and weather
    /// take their enums' zero value.
    /// </summary>
    [SerializeField]
    private Refer.StageCategory stageCategory1;
    [SerializeField]
    private Refer.TimeZone timeZone1 = Refer.TimeZone.Day;
    [SerializeField]
    private Refer.Weather weather1;

    [SerializeField]
    private Refer.StageCategory stageCategory2;
    [SerializeField]
    private Refer.TimeZone timeZone2 = Refer.TimeZone.Day;
    [SerializeField]
    private Refer.Weather weather2;

    public string StageName {
        get { return this.stageName; }
        set { this.stageName = value; }
    }
    public int MapChipID {
        get { return this.mapChipID; }
        set { this.mapChipID = value; }
    }
    public string DefaultBgmID {
        get { return this.defaultBgmID; }
        set { this.defaultBgmID = value; }
    }
    public string DefaultBgmID2
    {
        get { return this.defaultBgmID2; }
        set { this.defaultBgmID2 = value; }
    }
    public Vector3 BaseScale {
        get { return this.baseScale; }
        set { this.baseScale = value; }
    }
    /// <summary>
    /// Get-only, so callers can change elements but cannot swap the array.
    /// </summary>
    public int[] Properties {
        get { return this.properties; }
    }
    public bool IsBoss {
        get { return this.isBoss; }
        set { this.isBoss = value; }
    }

    public float CameraDegH {
        get { return this.cameraDegH; }
        set { this.cameraDegH = value; }
    }
    public float CameraDegV {
        get { return this.cameraDegV; }
        set { this.cameraDegV = value; }
    }
    public float CameraDistanceMin {
        get { return this.cameraDistanceMin; }
        set { this.cameraDistanceMin = value; }
    }
    public float CameraDistanceMax {
        get { return this.cameraDistanceMax; }
        set { this.cameraDistanceMax = value; }
    }
    public float CameraDistanceDefault {
        get { return this.cameraDistanceDefault; }
        set { this.cameraDistanceDefault = value; }
    }
    public Vector3 CameraOffset {
        get { return this.cameraOffset; }
        set { this.cameraOffset = value; }
    }

    public float OutLineSizeMin {
        get { return this.outLineSizeMin; }
        set { this.outLineSizeMin = value; }
    }
    public float OutLineSizeMax {
        get { return this.outLineSizeMax; }
        set { this.outLineSizeMax = value; }
    }

    public Vector2 Obliqueness {
        get { return this.obliqueness; }
        set { this.obliqueness = value; }
    }

    public PlayerStart.SaveData PlayerStart {
        get { return this.playerStart; }
        set { this.playerStart = value; }
    }
    public List<TouchWarpBox.SaveData> TouchWarpBoxies {
        get { return this.touchWarpBoxies; }
        set { this.touchWarpBoxies = value; }
    }
    public List<EnemySpawnPoint.SaveData> EnemySpawns {
        get { return this.enemySpawns; }
        set { this.enemySpawns = value; }
    }
    public List<TreasureBoxSpawnPoint.SaveData> TreasureBoxs {
        get { return this.treasureBoxs; }
        set { this.treasureBoxs = value; }
    }
    /// <summary>
    /// Objects, Events, Actions and Attachs have no setter, so only CopyFrom replaces these lists.
    /// A list fetched before a CopyFrom keeps pointing at the old container.
    /// </summary>
    public List<PlacementObject.SaveData> Objects {
        get { return this.objects; }
    }
    public List<Door.SaveData> Doors {
        get { return this.doors; }
        set { this.doors = value; }
    }
    public List<StageEvent.SaveData> Events {
        get { return this.events; }
    }
    public List<Action> Actions {
        get { return this.actions; }
    }
    public List<Attach> Attachs {
        get { return this.attachs; }
    }

    public Refer.StageCategory StageCategory1 {
        get { return stageCategory1; }
        set { stageCategory1 = value; }
    }
    public Refer.TimeZone TimeZone1 {
        get { return timeZone1; }
        set { timeZone1 = value; }
    }
    public Refer.Weather Weather1 {
        get { return weather1; }
        set { weather1 = value; }
    }

    public Refer.StageCategory StageCategory2 {
        get { return stageCategory2; }
        set { stageCategory2 = value; }
    }
    public Refer.TimeZone TimeZone2 {
        get { return timeZone2; }
        set { timeZone2 = value; }
    }
    public Refer.Weather Weather2 {
        get { return weather2; }
        set { weather2 = value; }
    }

    /// <summary>
    /// Overwrites this asset with src's values. Single values are assigned directly, properties is
    /// filled in place, and every list is rebuilt as a new List of src's entries. Adding or
    /// removing entries on one asset afterwards does not affect the other, but the entries
    /// themselves are not cloned.
    /// </summary>
    public void CopyFrom(StageData src) {
        {
            this.stageName = src.StageName;
            this.mapChipID = src.MapChipID;
            this.defaultBgmID = src.DefaultBgmID;
            this.defaultBgmID2 = src.DefaultBgmID2;
            this.baseScale = src.BaseScale;
            // Copies src.Properties.LongLength elements into the existing array. this.properties
            // must be at least that long or Array.Copy throws, and with a shorter source the
            // trailing slots keep their old values.
            Array.Copy(src.Properties, this.properties, src.Properties.LongLength);
            this.isBoss = src.IsBoss;

            this.cameraDegH = src.CameraDegH;
            this.cameraDegV = src.CameraDegV;
            this.cameraDistanceMin = src.CameraDistanceMin;
            this.cameraDistanceMax = src.CameraDistanceMax;
            this.cameraDistanceDefault = src.CameraDistanceDefault;
            this.cameraOffset = src.CameraOffset;

            this.outLineSizeMin = src.OutLineSizeMin;
            this.outLineSizeMax = src.OutLineSizeMax;

            this.obliqueness = src.Obliqueness;
        }

        this.playerStart = src.PlayerStart;

        // Each list goes through a temporary array sized to the source count: CopyTo fills it and
        // a new List is built from it. For example, three warp boxes give a three-entry array and
        // a new three-entry list.
        TouchWarpBox.SaveData[] tempWarp = new TouchWarpBox.SaveData[src.TouchWarpBoxies.Count];
        src.TouchWarpBoxies.CopyTo(tempWarp);
        this.touchWarpBoxies = new List<TouchWarpBox.SaveData>(tempWarp);

        EnemySpawnPoint.SaveData[] tempEnemy = new EnemySpawnPoint.SaveData[src.EnemySpawns.Count];
        src.EnemySpawns.CopyTo(tempEnemy);
        this.enemySpawns = new List<EnemySpawnPoint.SaveData>(tempEnemy);

        TreasureBoxSpawnPoint.SaveData[] tempTreasure = new TreasureBoxSpawnPoint.SaveData[src.TreasureBoxs.Count];
        src.TreasureBoxs.CopyTo(tempTreasure);
        this.treasureBoxs = new List<TreasureBoxSpawnPoint.SaveData>(tempTreasure);
        Door.SaveData[] tempDoor = new Door.SaveData[src.Doors.Count];
        src.Doors.CopyTo(tempDoor);
        this.doors = new List<Door.SaveData>(tempDoor);
        StageEvent.SaveData[] tempEvent = new StageEvent.SaveData[src.Events.Count];
        src.Events.CopyTo(tempEvent);
        this.events = new List<StageEvent.SaveData>(tempEvent);

        this.stageCategory1 = src.StageCategory1;
        this.timeZone1 = src.timeZone1;
        this.weather1 = src.Weather1;

        this.stageCategory2 = src.StageCategory2;
        this.timeZone2 = src.timeZone2;
        this.weather2 = src.Weather2;

        this.orderingActionTable = src.orderingActionTable;
        PlacementObject.SaveData[] tempObjects = new PlacementObject.SaveData[src.Objects.Count];
        Action[] tempActions = new Action[src.Actions.Count];
        Attach[] tempAttachs = new Attach[src.Attachs.Count];
        src.Objects.CopyTo(tempObjects);
        src.Actions.CopyTo(tempActions);
        src.Attachs.CopyTo(tempAttachs);
        this.objects = new List<PlacementObject.SaveData>(tempObjects);
        this.actions = new List<Action>(tempActions);
        this.attachs = new List<Attach>(tempAttachs);
    }
}
