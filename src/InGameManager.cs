/*
 * Runs one quest session in the game scene. Awake reads the generated quest and sets counters. The
 * Start coroutine then loads tables, asset data and stage maps in a fixed order, builds a Stage
 * for each stage id, creates the sub-managers, loads units and the in-game UI, and only then sets
 * isUpdate so Update begins driving the chain fade and the reward icons. The nested Data types
 * hold serializable per-object board state; CreateSavedata flattens them into a SaveData, and
 * Start copies them back in the same stage order when a quest is resumed. Every continue dialog
 * goes through RequestQuestContinue, and its server result decides whether a dead player is
 * revived.
 */
using App.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InGameManager : Singleton<InGameManager>
{
    /// <summary>
    /// SetupLogo indexes this array with (int)LogoType, so its order must match the enum:
    /// MissionStart uses "logo_start", MissionComplete uses "logo_missioncomplete", and so on for
    /// all five entries. Adding an enum value without adding a name here would make SetupLogo index
    /// past the end of the array.
    /// </summary>
    private static string[] logoNames = new string[] { "logo_start", "logo_missioncomplete", "logo_missionfaild", "logo_boss", "logo_victory" };
    public enum LogoType
    {
        MissionStart,
        MissionComplete,
        MissionFailed,
        BossApper,
        Victory
    };
    private const int subMissionMax = 3;
    /// <summary>
    /// PopAsyncPlayers stops spawning deck units when the index reaches this value. That keeps hand
    /// units in slots 0-3 and leaves slot 4 (HelperSlotNo) free for the helper.
    /// </summary>
    private const int HandUnitsMax = 4;

    /// <summary>
    /// Rewards and battle statistics gathered during the run. CatchItem adds gold, soul and item
    /// ids, and CountUpChain raises MaxChainNum. UpdateItemIcon shows the totals every frame, and
    /// CreateSavedata stores this same instance in a SaveData.
    /// </summary>
    [Serializable]
    public class Result
    {
        public int gold;
        public int soul;
        public List<int> cardIds = new List<int>();
        public List<int> weaponIds = new List<int>();
        public List<int> ornamentIds = new List<int>();
        public List<int> itemIds = new List<int>();
        public List<int> destroyEnemyIds = new List<int>();
        public List<int> destroyObjectIds = new List<int>();
        public List<int> openTreasureIds = new List<int>();
        public int TotalDamageNum { get; set; }
        public int TotalDamageNumFromPlacementObject { get; set; }
        public int TotalDamageAmount { get; set; }
        public int TotalDeadNum { get; set; }
        public int TotalHelperDeadNum { get; set; }
        public int TotalBadStatusNum { get; set; }
        public int MaxChainNum { get; set; }
        public int RouteId { get; set; }
    }

    /// <summary>
    /// Snapshot built by CreateSavedata. userPlayerHps and userPlayerSps only get entries for
    /// occupied slots 0-3, in slot order, so an empty slot shifts the later ones down. enemies and
    /// treasureBoxs hold every stage's entries joined together in stageIds order, and the resume
    /// code in Start splits them back using each stage's own counts.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public int helperPlayerHp;
        public int helperPlayerSp;
        public int helperUserInfoId;
        public int helperCardId;
        public int helperModelId;
        public int helperWeaponId;
        public QuestModel.Param currentQuest = new QuestModel.Param();
        public List<int> userPlayerHps = new List<int>();
        public List<int> userPlayerSps = new List<int>();
        public UnitModel.Param helper = new UnitModel.Param();
        public HelperInfo helperInfo = new HelperInfo();
        public List<int> stageIds = new List<int>();
        public List<InGameManager.Enemy> enemies = new List<InGameManager.Enemy>();
        public List<InGameManager.TreasureBox> treasureBoxs = new List<InGameManager.TreasureBox>();
        public InGameManager.Result result = new InGameManager.Result();
    }
    /// <summary>
    /// Common base for board objects. questData carries the hit points, max hit points and team id
    /// that the constructors below set up.
    /// </summary>
    [Serializable]
    public class Data
    {
        public StageObject.QuestData questData = new StageObject.QuestData();
    }

    [Serializable]
    public class Enemy : Data
    {
        public QuestGenerateModel.Stage.EnemyParam param = new QuestGenerateModel.Stage.EnemyParam();
        public QuestGenerateModel.Stage.Enemy data = new QuestGenerateModel.Stage.Enemy();
        public bool isPopComplete = false;
        public bool isNeedPop = false;
        public float deadTime = 0.0f;
        public int spawnPointId;

        public bool IsAlive
        {
            get { return questData.hp > 0; }
        }
        public Enemy() { }
        /// <summary>
        /// Starts the enemy at full health: both hp and maxHp come from param.hp. It goes on team
        /// 1, deadTime is cleared, and the spawn point is copied from data.spawnId. isPopComplete
        /// and isNeedPop stay at their false defaults until the spawn logic changes them.
        /// </summary>
        public Enemy(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy data)
        {
            this.param = param;
            this.data = data;
            questData = new StageObject.QuestData();
            questData.hp = param.hp;
            questData.maxHp = param.hp;
            questData.teamID = 1;
            deadTime = 0;
            spawnPointId = data.spawnId;
        }
    }

    [Serializable]
    public class TreasureBox : Data
    {
        public QuestGenerateModel.Stage.TreasureBox data = new QuestGenerateModel.Stage.TreasureBox();
        public bool isPopComplete = false;
        public bool isOpened = false;

        public TreasureBox() { }
        /// <summary>
        /// A new box starts unopened and not yet spawned, with hp and maxHp both set to 1.
        /// </summary>
        public TreasureBox(QuestGenerateModel.Stage.TreasureBox data)
        {
            this.data = data;
            isOpened = false;
            isPopComplete = false;
            questData = new StageObject.QuestData();
            questData.hp = questData.maxHp = 1;
        }
    }

    [Serializable]
    public class PlacementObject : Data
    {
        public bool isMain = false;
        public global::PlacementObject.SaveData mapData = new global::PlacementObject.SaveData();
        public QuestGenerateModel.Stage.PlacementObject generateData = new QuestGenerateModel.Stage.PlacementObject();

        /// <summary>
        /// generate can be null when the map object has no matching generate entry (see the Stage
        /// constructor). isMain marks the single instance chosen as main within its objectId group.
        /// </summary>
        public PlacementObject(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain)
        {
            mapData = map;
            generateData = data;
            this.isMain = isMain;
        }
    }

    [Serializable]
    public class Door : Data
    {
        public bool isOpen = false;
        public int openCount = 0;
        public int closeCount = 0;
        public global::Door.SaveData mapData = new global::Door.SaveData();
        public QuestGenerateModel.Stage.Door generateData = new QuestGenerateModel.Stage.Door();

        /// <summary>
        /// The starting open state comes from the map's isDefaultOpen. openCount and closeCount
        /// start at zero.
        /// </summary>
        public Door(global::Door.SaveData mapData, QuestGenerateModel.Stage.Door data)
        {
            generateData = data;
            this.mapData = mapData;
            isOpen = mapData.isDefaultOpen;
        }
    }

    [Serializable]
    public class Switch : global::InGameManager.PlacementObject
    {
        public SwitchBase.ColorType colorType;
        public bool isValid;

        /// <summary>
        /// Reuses the PlacementObject constructor unchanged, so colorType and isValid keep their
        /// default values after construction.
        /// </summary>
        public Switch(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain)
            : base(map, data, isMain)
        {
        }
    }

    /// <summary>
    /// Runtime board for one stage id. It pairs the generated quest data for that stage with the
    /// loaded StageData map. Stages that share a mapId share the same map instance.
    /// </summary>
    [Serializable]
    public class Stage
    {
        public QuestGenerateModel.Stage data = null;
        public bool isStartTalkCalled = false;
        public StageData map = new StageData();
        public List<InGameManager.Enemy> enemies = new List<Enemy>();
        public List<InGameManager.TreasureBox> treasureBoxs = new List<TreasureBox>();
        public List<InGameManager.PlacementObject> placementObjects = new List<PlacementObject>();
        public List<InGameManager.Door> doors = new List<Door>();
        public List<InGameManager.Switch> switchs = new List<Switch>();

        public Stage(QuestGenerateModel.Stage s, StageData map)
        {
            data = s;
            this.map = map;

            // 敵盤面情報を格納
            foreach (var enemy in data.stageEnemies)
            {
                // Uses the first param entry whose smonId matches. An enemy with no matching param
                // is logged and left out, so enemies can end up shorter than stageEnemies.
                QuestGenerateModel.Stage.EnemyParam param = null;
                foreach (var p in data.stageEnemyParams)
                {
                    if (p.smonId == enemy.smonId)
                    {
                        param = p;
                        break;
                    }
                }
                if (param != null)
                {
                    enemies.Add(new InGameManager.Enemy(param, enemy));
                }
                else
                {
                    Debug.LogError("No Found ! Enemy Param : " + enemy.smonId);
                }
            }

            // トレジャー盤面情報を格納
            foreach (var tresure in data.stageTreasures)
            {
                treasureBoxs.Add(new InGameManager.TreasureBox(tresure));
            }

            // 設置オブジェクト盤面情報を格納
            var mapPlaces = new Dictionary<int, List<global::PlacementObject.SaveData>>();
            // mapPlaces groups map objects by objectId and keeps map order inside each list.
            // stagePlaces indexes generate entries by spawnId; when spawnIds repeat, the first
            // entry is kept and later ones are skipped.
            var stagePlaces = new Dictionary<int, QuestGenerateModel.Stage.PlacementObject>();
            foreach (var place in map.Objects)
            {
                if (!mapPlaces.ContainsKey(place.objectId))
                {
                    mapPlaces.Add(place.objectId, new List<global::PlacementObject.SaveData>());
                }
                mapPlaces[place.objectId].Add(place);
            }
            foreach (var place in data.stageObjects)
            {
                if (!stagePlaces.ContainsKey(place.spawnId))
                {
                    stagePlaces.Add(place.spawnId, place);
                }
            }
            // Each objectId group is resolved against the generate entry whose spawnId equals that
            // objectId, and every map object in the group is added exactly once.
            foreach (var pair in mapPlaces)
            {
                var key = pair.Key;
                if (!stagePlaces.ContainsKey(key))
                {
                    // 一致した生成リストがない場合は、サブとして生成
                    foreach (var place in pair.Value)
                    {
                        // With no matching generate entry, every object in the group becomes a sub
                        // and carries null generate data.
                        AddPlacemetObject(place, null, false);
                    }
                    continue;
                }
                if (pair.Value.Count == 1)
                {
                    // 一致した盤面の生成リストがひとつしかない場合は、メインとして生成
                    AddPlacemetObject(pair.Value[0], stagePlaces[key], true);
                }
                else if (pair.Value.Count > 1)
                {
                    // ランダムで抽選
                    var randomSelect = UnityEngine.Random.Range(0, pair.Value.Count);
                    // Random.Range with int bounds excludes the upper bound, so randomSelect falls
                    // in 0..Count-1. For example, if three map objects share objectId 7 and
                    // randomSelect is 2, the third becomes main and the first two become subs, all
                    // linked to the same generate entry.
                    int index = 0;
                    foreach (var place in pair.Value)
                    {
                        if (index == randomSelect)
                        {
                            // メインとして生成
                            AddPlacemetObject(place, stagePlaces[key], true);
                        }
                        else
                        {
                            // サブとして生成
                            AddPlacemetObject(place, stagePlaces[key], false);
                        }
                        index++;
                    }
                }
            }

            // 扉盤面情報を格納
            foreach (var door in map.Doors)
            {
                // 生成リストを対で見つける
                var generate = data.stageDoors.Find((QuestGenerateModel.Stage.Door d) =>
                {
                    return (d.spawnId == door.doorId);
                });
                // generate holds the first stageDoors entry whose spawnId equals doorId, or the
                // element type's default value when none matches. Every map door is added either
                // way.
                doors.Add(new InGameManager.Door(door, generate));
            }
        }

        /// <summary>
        /// Picks the list by the placement data's script name: a script containing "Switch" goes to
        /// switchs, and anything else, including missing data or an empty script, goes to
        /// placementObjects. Start must load placement data before any Stage is built, because this
        /// lookup depends on it.
        /// </summary>
        private void AddPlacemetObject(global::PlacementObject.SaveData place, QuestGenerateModel.Stage.PlacementObject generate, bool isMain)
        {
            // データテーブルを参照して、処理を分ける
            var data = GlobalDataManager.I.GetPlacementObjectData(place.GetTypeId());
            if (data != null
                && !string.IsNullOrEmpty(data.script)
                && data.script.Contains("Switch"))
            {
                // スイッチを処理
                switchs.Add(new InGameManager.Switch(place, generate, isMain));
            }
            else
            {
                // それ以外の設置オブジェクト
                placementObjects.Add(new InGameManager.PlacementObject(place, generate, isMain));
            }
        }
    }

    /// <summary>
    /// Filled in by CreateInGameUI from the common UI. PopUserPlayer then hands it to the user's
    /// UserController.
    /// </summary>
    public VirtualStick virtualStick;
    public CutIn cutin;

    private CharacterManager characterManager;
    private StageManager stageManager;

    public GameObject objectRoot;
    private Logo logo;
    /// <summary>
    /// Set in Awake to the first generated stage's id, or 0 when the quest has no stages. It stays
    /// at -1 if GlobalDataManager was not valid at that point.
    /// </summary>
    public int currentStageId = -1;
    public QuestGenerateModel.Param generate = null;
    /// <summary>
    /// Keyed by mapId and filled by LoadAsyncStageMapData. Each map is loaded only once, even when
    /// several stages use it.
    /// </summary>
    private Dictionary<int, StageData> stageMaps = new Dictionary<int, StageData>();
    public Dictionary<int, StageData> StageMaps
    {
        get { return this.stageMaps; }
    }

    public UI_InGame InGameUI { get; private set; }
    public bool IsValidOperation { get; set; }
    /// <summary>
    /// Index into players of the unit the user controls. In solo play, PopAsyncPlayers uses it to
    /// decide which hand unit is spawned as the user; ApplyPlayerImpl updates it after a character
    /// change.
    /// </summary>
    public int CurrentCharacterSlotNo { get; set; }
    public int CharacterChangePower { get; set; }
    private int CharacterChangeMaxPower { get; set; }
    /// <summary>
    /// -1 means no chain is running. UpdateChain and CountUpChain explain how it counts up and runs
    /// out.
    /// </summary>
    public int ChainCount { get; set; }

    /// <summary>
    /// Start allocates five slots. Slots 0-3 hold deck or coop units and slot 4 (HelperSlotNo)
    /// holds the helper. An empty slot stays null, which is why the loops below check for null.
    /// </summary>
    public Player[] players;
    public List<Character> friends = new List<Character>();

    /// <summary>
    /// In coop this is the number of valid clients. In solo it is the hand unit count plus one for
    /// the helper.
    /// </summary>
    public int UnitNum { get; private set; }

    public bool isNpcThinking = true;
    private float recoverMpTimer = 0.0f;

    private EffectController charaChangeEffect;
    private float chainTimer;

    public InGameLeaderSkill InGameLeaderSkill { get; private set; }
    public Player LastPlayingPlayer { get; set; }

    private GameObject stageManagerObj;
    private GameObject characterManagerObj;
    private GameObject uiManagerObj;
    private GameObject cameraManagerObj;
    private GameObject effectManagerObj;
    private GameObject pathFindingManagerObj;
    private GameObject transitionManagerObj;

    [SerializeField]
    private GameObject fieldRoot;

    [SerializeField]
    private FieldCamera fieldCamera;

    /// <summary>
    /// Stays false until Start has built the UI and managers, so Update never touches InGameUI
    /// before it exists.
    /// </summary>
    private bool isUpdate = false;


    [SerializeField]
    private GameObject charaChangeSphere;
    private int latestPushedCharacterSlotNo;

    /// <summary>
    /// Runs before Start. It reads the generated quest, falls back to the deck's leader unit when
    /// no helper was chosen, and resets counters that Start and the UI read later.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (GlobalDataManager.IsValid())
        {
            // スタートデータの情報を参照してクエスト生成情報を取得する
            generate = GlobalDataManager.I.m_CurrentGeneratedQuest;
            currentStageId = generate.stageDatas.Count > 0 ? generate.stageDatas[0].stageId : 0;
        }

        if (GlobalDataManager.I.m_Helper == null)
        {
            // ヘルパー情報をマッチング情報から引用する
            GlobalDataManager.I.m_Helper = GlobalDataManager.I.m_Player.CurrentDeck.HandLeaderUnit;
        }

        IsValidOperation = true;

        // Character change power starts full, at 100 out of 100.
        CharacterChangeMaxPower = CharacterChangePower = 100;
        ChainCount = -1;

        isUpdate = false;
        playingTimer = 0.0f;

        // A coop session is never treated as a scenario quest. Solo play takes the scenario flag
        // from the generated quest, and FailedQuest later uses it to skip the failure logo.
        if (CoopManager.I.IsCoop)
        {
            UnitNum = CoopManager.I.GetValidClientCount();
            IsScenario = false;
        }
        else
        {
            UnitNum = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count + 1;//HandUnits + Helper      
            IsScenario = generate.scenarioFlag != 0;
        }

        timeCounter = 0.0f;

        LightmapSettings.lightmaps = new LightmapData[0]; //MEMO : ライトマップを無効化

        InGameLeaderSkill = new InGameLeaderSkill();
        LastPlayingPlayer = null;

        IsEnableContinue = true;
    }

    // ここから下は、ポーズメニューに入るためのデリゲート
    // ポーズメニューに入ったら、ハードウェアの戻るボタンを無効にしたい
    private void OnApplicationPause(bool pauseStatus)
    {
        AutoPause();
    }

    /// <summary>
    /// Losing or gaining focus, like pausing, leads to the same guarded AutoPause check.
    /// </summary>
    private void OnApplicationFocus(bool isFocus)
    {
        AutoPause();
    }

    // ゲーム中にアプリがバックグラウンドになると、自動で
    // ポーズメニューに入るように制御する関数
    // ユーザーが明示的にポーズメニューに入っていない時にポーズメニューが開かれていない場合に、
    // ポーズメニューに入る
    private void AutoPause()
    {
        // The guards are checked in order, and the dialog opens only when time is running, the
        // stage is in its playing state, the in-game UI is active, and no pause dialog is already
        // open.
        if (TimeManager.I.TimeScale <= 0.0f)
        {
            return;
        }
        if (!StageManager.IsValid())
        {
            // InGameシーンを抜けた後に来がちの動き。
            // とりあえずガードしとく
            return;
        }
        if (!(StageManager.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            // プレイ中以外だったら、ポーズメニューに入れるのはおかしい
            return;
        }
        if (!this.InGameUI.gameObject.activeInHierarchy)
        {
            // InGameUI が出ていない状態はミニゲーム中などのはず
            // ポーズしちゃ駄目，ゼッタイ
            return;
        }
        if (InGameUI.IsOpenPauseDialog)
        {
            // 即ちすでに PauseDialog が開かれているのでポーズしない
            return;
        }
        InGameUI.OpenPauseDialog();
    }

    /// <summary>
    /// The setup steps must run in this order, with each one awaited before the next. If any quest
    /// table is missing, the coroutine switches to the Fatal scene and stops.
    /// </summary>
    private IEnumerator Start()
    {
        //エリア移動時は、InGameシーンのロードでなければ、新規にシーンを表示するタイミングかビルドを行うようにしておく
        if (ResourceManager.I.IsInGameExec)
        {
            ResourceManager.I.CancelInGameGenerateQuest();
            // Cancelling a running quest generation is not immediate, so this polls once per frame
            // until ResourceManager reports it has stopped.
            while (ResourceManager.I.IsInGameExec)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        ResourceManager.I.CancelInGameAssetPreload();

        bool isSuccess = false;
        var isExec = true;
        // The response callback clears isExec, and the loop below waits for that. The asset bundle
        // version is refreshed only when the request came back with no error; a failed request
        // skips the refresh and setup continues.
        Singleton<NetworkManager>.I.Request<AssetBundleVersionModel>(AssetBundleVersionModel.URL, (AssetBundleVersionModel ret) =>
        {
            isSuccess = (ret.Error == App.Network.Error.None);
            isExec = false;
        }, string.Empty);

        while (isExec)
        {
            yield return new WaitForEndOfFrame();
        }
        if (isSuccess)
        {
            isExec = true;
            GlobalDataManager.I.UpdateAssetBundleVersionRequest(() =>
            {
                isExec = false;
            });
            while (isExec)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // ゲームスタート用の情報が存在するかチェック
        // システムエラー画面へ強制遷移
        if (GlobalDataManager.I.m_CurrentGeneratedQuest.actionSkills == null)
        {
            // Each table is checked just before its Setup call. A missing actionSkills, attacks or
            // monsters array sends the game to the Fatal scene, and the tables after it are never
            // set up.
            OutGameManager.I.ChangeScene(OutGameManager.Scene.Fatal, true);
            yield break;
        }

        ActionSkillTable.Setup(GlobalDataManager.I.m_CurrentGeneratedQuest);
        if (GlobalDataManager.I.m_CurrentGeneratedQuest.attacks == null)
        {
            OutGameManager.I.ChangeScene(OutGameManager.Scene.Fatal, true);
            yield break;
        }
        AttackTable.Setup(GlobalDataManager.I.m_CurrentGeneratedQuest);
        if (GlobalDataManager.I.m_CurrentGeneratedQuest.monsters == null)
        {
            OutGameManager.I.ChangeScene(OutGameManager.Scene.Fatal, true);
            yield break;
        }
        MonsterTable.Setup(GlobalDataManager.I.m_CurrentGeneratedQuest);

        // The local user is always team 0, which IsEnemy compares against. Team colors are
        // appended in the order green, red, blue, yellow and exposed through TeamColors.
        this.userTeamId = 0;
        this.teamColors.Add(Color.green);
        this.teamColors.Add(Color.red);
        this.teamColors.Add(Color.blue);
        this.teamColors.Add(Color.yellow);

        // デッキが変わるので最初にクリアしてロード
        GlobalDataManager.I.placementObjectDatas = null;
        GlobalDataManager.I.projectileWeapons.Clear();
        GlobalDataManager.I.stageEnvironments.Clear();

        // The three loads run one after another. Placement object data must be loaded before the
        // Stage constructors below, because AddPlacemetObject looks up each object's data.
        yield return StartCoroutine(GlobalDataManager.I.LoadPlacementObjectData(null));
        yield return StartCoroutine(GlobalDataManager.I.LoadProjectileWeaponData(null));
        yield return StartCoroutine(GlobalDataManager.I.LoadStageEnvironmentData(null));


        // 遷移先のステージ情報のリストと、盤面データを収集
        stages.Clear();
        var qg = GlobalDataManager.I.m_CurrentGeneratedQuest;
        foreach (var s in qg.stageDatas)
        {
            if (s.stageId <= 0)
            {
                // stageIdが存在しないステージは無視
                continue;
            }
            // A map is loaded only when its mapId is not cached yet, so stages that share a mapId
            // load it once.
            if (!stageMaps.ContainsKey(s.mapId))
            {
                // ステージを読み込む
                yield return StartCoroutine(LoadAsyncStageMapData(s.mapId));
            }
            // Stages are keyed by stageId; Dictionary.Add throws if the generated quest lists the
            // same stageId twice.
            var stage = new InGameManager.Stage(s, stageMaps[s.mapId]);
            stages.Add(s.stageId, stage);

            // 盤面に指定されているマップチップを読み込む
            string mapPath = AssetModel.FieldTable.GetAssetPath(stage.map.MapChipID);
            // The map chip asset is only pulled into the resource cache here, and its load
            // callback does nothing.
            if (!ResourceManager.I.IsLoaded(mapPath))
            {
                yield return StartCoroutine(
                    ResourceManager.I.LoadAsync(
                        mapPath,
                        this,
                        loaded_asset => { },
                        true
                    )
                );
            }
        }

        // CreateManagers has to run before these lines, because CharacterManager.I and
        // StageManager.I are read right after it. EffectManager data and the units load after the
        // managers exist.
        CreateManagers();
        characterManager = CharacterManager.I;
        stageManager = StageManager.I;

        if (!EffectManager.I.IsLoadedData())
        {
            yield return StartCoroutine(EffectManager.I.LoadDataAsync());
        }

        if (CoopManager.I.IsCoop)
        {
            yield return StartCoroutine(characterManager.LoadAsyncPortalUnit());
        }
        else
        {
            yield return StartCoroutine(characterManager.LoadAsyncHandUnitsForInGame());
            yield return StartCoroutine(characterManager.LoadAsyncFriendUnit());
        }
        players = new Player[5];

        CreateInGameUI();
        SetupLeaderSkill();

        // 緊急回避用カメラバックアップの取得
        var fieldCameraBackup = CameraManager.I.root3D.transform.FindChild("FieldCameraBackup");
        TransitionManager.I.ScreenBackCamera = fieldCameraBackup.camera;

        // Both flags are raised only after CreateInGameUI, because UpdateItemIcon reads InGameUI
        // every frame.
        stageManager.IsUpdate = true;
        isUpdate = true;

        // InGameシーンに復帰する時にステージ情報を最新にする
        if (GlobalDataManager.I.IsReturnQuest)
        {
            // The saved enemies and boxes are split back by running counters, in stageIds order,
            // using the counts of the freshly built stages. For example, with stageIds [10, 20],
            // where stage 10 has 3 enemies and stage 20 has 2, stage 10 gets saved enemies 0-2 and
            // stage 20 gets 3-4. The saved lists must match those counts exactly.
            GlobalDataManager.I.m_CurrentQuest = GlobalDataManager.I.inGame.currentQuest;

            int enemyNum = 0;
            int tresureNum = 0;
            for (int i = 0; i < Singleton<InGameManager>.I.stages.Count; ++i)
            {
                for (int j = 0; j < stages[GlobalDataManager.I.inGame.stageIds[i]].enemies.Count; ++j)
                {
                    stages[GlobalDataManager.I.inGame.stageIds[i]].enemies[j] = GlobalDataManager.I.inGame.enemies[enemyNum];
                    enemyNum++;
                }
                for (int j = 0; j < stages[GlobalDataManager.I.inGame.stageIds[i]].treasureBoxs.Count; ++j)
                {
                    stages[GlobalDataManager.I.inGame.stageIds[i]].treasureBoxs[j] = GlobalDataManager.I.inGame.treasureBoxs[tresureNum];
                    tresureNum++;
                }
            }

            // The resumed run keeps adding rewards to the saved Result object rather than to a new
            // one.
            Singleton<InGameManager>.I.result = GlobalDataManager.I.inGame.result;
        }
    }

    /// <summary>
    /// ステージマップの読み込みを開始するコルーチンメソッド
    /// </summary>
    private IEnumerator LoadAsyncStageMapData(int stageNo)
    {
        // The argument is used both to build the asset path and as the stageMaps key; Start passes
        // a mapId. On a failed load the error is logged and null is still stored under that key.
        string path = AssetModel.StageData.GetAssetPath(stageNo);

        yield return StartCoroutine(
            ResourceManager.I.LoadAsync(
                path,
                this
                )
            );

        StageData map = ResourceManager.I.Load(path) as StageData;
        if (map == null)
        {
            Debug.LogError("[Stage] Stage data load failed. stageNo = " + stageNo);
        }

        stageMaps.Add(stageNo, map);
    }

    /// <summary>
    /// Casts the id to SituationType; any value other than USUALLY or EYECATCH leaves the scene
    /// unchanged.
    /// </summary>
    public void SetupEpsodeSituation(int situationId)
    {
        switch ((QuestEventModel.SituationType)situationId)
        {
            case QuestEventModel.SituationType.USUALLY:
                // HPバー非表示
                Singleton<UIManager>.I.UIHpBars.SetActive(false);
                InGameUI.HideWithoutMap();
                break;

            case QuestEventModel.SituationType.EYECATCH:
                {
                    // アイキャッチ中の歩きアニメを変更
                    var characters = Singleton<CharacterManager>.I.GetEnemies();
                    // Only Player instances among GetEnemies are changed. Each one gets the extra
                    // clip played, has its controller and its Player component disabled, and is
                    // placed at local (0, 0, 2.55) with an identity world rotation.
                    foreach (var c in characters)
                    {
                        var p = c as Player;
                        if (p == null)
                        {
                            continue;
                        }

                        // 直立立ち状態から、腕組みして待機するモーションを付与
                        p.AddAnimationClip(Singleton<CharacterManager>.I.LoadCharacterAnimation("anm_02000007"));
                        p.animation.Stop();
                        p.animation.Play("anm_02000007");

                        if (p.controller != null)
                        {
                            p.controller.enabled = false;
                        }
                        p.enabled = false;
                        p.transform.localPosition = new Vector3(0, 0, 2.55f);
                        p.transform.rotation = Quaternion.identity;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Clears only the spawned flags on every enemy and treasure box in every stage. hp, isNeedPop
    /// and isOpened are left as they are.
    /// </summary>
    public void ResetSpawnCheck()
    {
        foreach (var stageData in stages)
        {
            foreach (var enemy in stageData.Value.enemies)
            {
                enemy.isPopComplete = false;
            }
            foreach (var tresure in stageData.Value.treasureBoxs)
            {
                tresure.isPopComplete = false;
            }
        }
    }

    /// <summary>
    /// Spを回復する
    /// </summary>
    /// <param name="addSp"></param>
    public void CureSp(int addSp)
    {
        // Skips empty slots and dead players, and caps Sp at MaxSp. For example, Sp 80 plus 30
        // with MaxSp 100 gives 100.
        foreach (var player in players)
        {
            if (player == null)
            {
                continue;
            }
            if (!player.IsAlive())
            {
                continue;
            }

            player.Sp += addSp;
            if (player.Sp >= player.MaxSp)
            {
                player.Sp = player.MaxSp;
            }
        }
    }

    /// <summary>
    /// Looks up the recast value for a skill id in ActionSkillTable. An unknown id is logged and
    /// returns 0.
    /// </summary>
    private float GetSkillRecast(int actionSkillId)
    {
        float result = 0.0f;

        if (ActionSkillTable.Datas.ContainsKey(actionSkillId))
        {
            result = ActionSkillTable.Datas[actionSkillId].recast;
        }
        else
        {
            Debug.LogError("Key not Found! : " + actionSkillId);
        }
        return result;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing runs until Start sets isUpdate. After that, the chain fade is updated before the
        // reward icons each frame.
        if (!this.isUpdate)
        {
            return;
        }
        UpdateChain();
        UpdateItemIcon();
    }
    private void OnDestroy()
    {
        // エラーで未ポーズ解除している可能性もあるので、ポーズ解除する
        if (Singleton<TimeManager>.IsValid())
        {
            Singleton<TimeManager>.I.SetTimeScale(1.0f);
        }
    }

    #region GenerateClasses
    /// <summary>
    /// CreateUIManager must come before CreateCameraManager, because the camera manager reads the
    /// UI camera from uiManagerObj. Every manager is parented under this object, so Unity destroys
    /// them along with it.
    /// </summary>
    private void CreateManagers()
    {
        CreateUIManager();
        CreateCameraManager();
        CreateTransitionManager();
        CreatePathFindingManager();
        CreateCharacterManager();
        CreateStageManager();
    }

    private void CreateUIManager()
    {
        uiManagerObj = Instantiate(Resources.Load("Common/Prefabs/UIManager")) as GameObject;
        uiManagerObj.transform.parent = this.gameObject.transform;
        uiManagerObj.name = "UIManager";
    }

    private void CreatePathFindingManager()
    {
        pathFindingManagerObj = Instantiate(Resources.Load("Common/Prefabs/PathFindingManager")) as GameObject;
        pathFindingManagerObj.transform.parent = this.gameObject.transform;
        pathFindingManagerObj.name = "PathFindingManager";
    }

    private void CreateCameraManager()
    {
        cameraManagerObj = Instantiate(Resources.Load("Common/Prefabs/CameraManager")) as GameObject;
        cameraManagerObj.transform.parent = this.gameObject.transform;

        // root3D is the scene's field camera and root2D is the UI manager's camera. Start later
        // looks for FieldCameraBackup under root3D.
        cameraManagerObj.GetComponent<CameraManager>().root3D = fieldCamera.camera;
        cameraManagerObj.GetComponent<CameraManager>().root2D = uiManagerObj.GetComponent<UIManager>().UICamera.camera;
        cameraManagerObj.name = "CameraManager";
    }

    private void CreateCharacterManager()
    {
        characterManagerObj = Instantiate(Resources.Load("Common/Prefabs/CharacterManager")) as GameObject;
        characterManagerObj.transform.parent = this.gameObject.transform;
        characterManagerObj.name = "CharacterManager";
    }

    private void CreateStageManager()
    {
        stageManagerObj = Instantiate(Resources.Load("Common/Prefabs/StageManager")) as GameObject;
        stageManagerObj.transform.parent = this.gameObject.transform;
        // The stage manager gets the serialized field root and field camera from this object's
        // inspector fields.
        stageManagerObj.GetComponent<StageManager>().fieldRoot = fieldRoot;
        stageManagerObj.GetComponent<StageManager>().mainCamera = fieldCamera;
        stageManagerObj.name = "StageManager";
    }

    private void CreateTransitionManager()
    {
        transitionManagerObj = Instantiate(Resources.Load("Common/Prefabs/TransitionManager")) as GameObject;
        transitionManagerObj.transform.parent = this.gameObject.transform;
        transitionManagerObj.name = "TransitionManager";

        TransitionManager.TransitionInfo t = new TransitionManager.TransitionInfo();
        t.time = 0.0f;
        t.isShowHint = true;
        // Starts the transition manager with a ColorOut that takes zero time and shows a hint.
        transitionManagerObj.GetComponent<TransitionManager>().ColorOut(t);
    }
    #endregion


    /// <summary>
    /// Fades the chain logo's alpha as chainTimer runs down from ChainTime. For example, with 2.5
    /// seconds left the alpha is 2.5 / 5 = 0.5. When the timer reaches zero, ChainCount goes back
    /// to -1 and the logo is updated. A count of 0 does not fade; it stays until the next
    /// CountUpChain.
    /// </summary>
    void UpdateChain()
    {
        if (ChainCount <= 0) //MEMO : -1=0、とりあえずする
        {
            return;
        }

        if (InGameUI == null)
        {
            return;
        }

        if (InGameUI.chainLogo == null)
        {
            return;
        }

        InGameUI.chainLogo.SetColor(new Color(1, 1, 0, chainTimer / ChainTime), Color.white);
        chainTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (chainTimer <= 0.0f)
        {
            ChainCount = -1;
            InGameUI.chainLogo.SetupNumber(ChainCount);
        }
    }

    void UpdateItemIcon()
    {
        // The item icon adds up items, cards, ornaments and weapons. Destroyed enemies, destroyed
        // objects and opened treasures are not counted.
        InGameUI.goldIcon.SetEndValue(result.gold);
        InGameUI.soulIcon.SetEndValue(result.soul);
        InGameUI.itemIcon.SetEndValue(result.itemIds.Count + result.cardIds.Count + result.ornamentIds.Count + result.weaponIds.Count);
    }

    public const int HelperSlotNo = 4;
    private const float ChainTime = 5.0f;
    /// <summary>
    /// Each hit adds one and restarts the five-second timer. Starting from -1, the first call shows
    /// 0 and the second shows 1, which is when UpdateChain starts fading. MaxChainNum keeps the
    /// highest count reached. Nothing changes while the UI or its chain logo is missing.
    /// </summary>
    public void CountUpChain()
    {
        if (InGameUI == null)
        {
            return;
        }

        if (InGameUI.chainLogo == null)
        {
            return;
        }

        ++ChainCount;
        InGameUI.chainLogo.SetupNumber(ChainCount);
        chainTimer = ChainTime;
        if (ChainCount > Singleton<InGameManager>.I.result.MaxChainNum)
        {
            Singleton<InGameManager>.I.result.MaxChainNum = ChainCount;
        }
    }

    public void CreateInGameUI()
    {
        GameObject uiObj = null;
        // A handedness value of 0 loads the right-handed layout; any other value loads the
        // left-handed one.
        if ((int)GlobalDataManager.I.m_Config.handednessType == 0)
        {
            uiObj = Instantiate(Resources.Load("UI/Prefabs/UI_InGame_Right")) as GameObject;
        }
        else
        {
            uiObj = Instantiate(Resources.Load("UI/Prefabs/UI_InGame_Left")) as GameObject;
        }
        uiObj.transform.parent = UIManager.I.UIParent.transform;
        uiObj.transform.localScale = Vector3.one;

        // The virtual stick is taken from the shared common UI, not from the new in-game prefab.
        virtualStick = UIManager.I.CommonUI.GetComponentInChildren<VirtualStick>();
        cutin = uiObj.GetComponentInChildren<CutIn>();
        InGameUI = uiObj.GetComponent<UI_InGame>();
        InGameUI.SetupPlayerInfos();
        InGameUI.SetupQuestInfos();
    }

    public void SetupPlayersUI()
    {
        SetupPlayerSlot();
        InGameUI.SetupTransforms(CurrentCharacterSlotNo);
    }

    /// <summary>
    /// Slots 0-3 go to the player info panels and slot 4 goes to the helper panel. SetupPlayersUI
    /// calls this before SetupTransforms, so players should already be spawned.
    /// </summary>
    private void SetupPlayerSlot()
    {
        for (int i = 0; i < 4; ++i)
        {
            InGameUI.playerInfos[i].AttachPlayer(players[i]);
        }
        InGameUI.uiInGameHelper.AttachPlayer(players[HelperSlotNo]);
    }

    /// <summary>
    /// A character change is refused while any player is still playing its entrance. Otherwise
    /// ApplyPlayerImpl runs as a coroutine.
    /// </summary>
    public void AppearPlayer(int pushedCharacterSlotNo)
    {
        foreach (var player in players)
        {
            if (player == null)
            {
                continue;
            }
            if (player.IsAppearing)
            {
                // 登場中のキャラがいる場合は交代しない
                return;
            }
        }
        StartCoroutine(ApplyPlayerImpl(pushedCharacterSlotNo));
    }

    private IEnumerator ApplyPlayerImpl(int pushedCharacterSlotNo)
    {
        // The pushed slot's button is locked and the entrance UI is played first. After a
        // quarter-second wait the control switch happens.
        InGameUI.playerInfos[pushedCharacterSlotNo].IsPlayerChangeable = false;
        var nextPlayer = players[pushedCharacterSlotNo];
        nextPlayer.IsAppearing = true;
        InGameUI.PlayAppearMyChara(nextPlayer);

        yield return new WaitForSeconds(0.25f);

        Singleton<InGameManager>.I.CurrentCharacterSlotNo = pushedCharacterSlotNo;
        // Three cases: an active new player just finishes the change. An inactive one is moved to
        // the old player's position, activated, has its controller destroyed and plays its
        // entrance action, finishing the change when that action completes. Pushing the current
        // character reactivates it with no previous player.
        if (characterManager.myChara != nextPlayer)
        {
            var oldPlayer = characterManager.myChara;
            characterManager.myChara = nextPlayer;
            if (nextPlayer.gameObject.activeInHierarchy)
            {
                nextPlayer.OnCompleteCharaChangeApper(oldPlayer);
            }
            else
            {
                // 交代前のキャラの位置に登場させる
                nextPlayer.myTransform.position = oldPlayer.myTransform.position;
                nextPlayer.gameObject.SetActive(true);
                Destroy(nextPlayer.controller);
                nextPlayer.animation.Stop("anm_00000009");
                var state = nextPlayer.PlayActionPath("act_00000009", Character.ActingActionMode.Normal, false);
                state.onCompleteAction = () =>
                {
                    nextPlayer.OnCompleteCharaChangeApper(oldPlayer);
                };
                state.ApplyFirstMotion();
            }
        }
        else
        {
            nextPlayer.gameObject.SetActive(true);
            Destroy(nextPlayer.controller);
            nextPlayer.OnCompleteCharaChangeApper(null);
        }
    }

    /// <summary>
    /// Marks the player as returning, drops its target, hides its HP bar, disables its
    /// CharacterController and plays the return action. The state is returned so the caller can
    /// keep track of it; OnCompleteCharaChangeReturn runs when the action finishes.
    /// </summary>
    public CharacterStateAction ReturnPlayer(Player player)
    {
        player.IsReturning = true;
        player.LostTarget();
        player.HideHpBar();
        player.characterController.enabled = false;
        player.PlayVoice(SoundManager.VoiceType.Return);

        var state = player.PlayActionPath("act_00000010", Character.ActingActionMode.Normal, false);
        state.onCompleteAction = () =>
        {
            player.OnCompleteCharaChangeReturn();
        };
        return state;
    }

    public void CatchItem(Item item)
    {
        switch (item.type)
        {
            case Refer.ItemType.Gold:
                // The leader-skill bonus is truncated to an int before it is added. For example,
                // 100 gold at GoldUpRate 0.2 gives 120, and 7 gold at 0.1 adds (int)0.7 = 0, so it
                // stays 7.
                result.gold += item.num + (int)(item.num * InGameLeaderSkill.GoldUpRate);
                SoundManager.I.Play(SoundManager.SE.gold, false);
                break;
            case Refer.ItemType.Soul:
                result.soul += item.num + (int)(item.num * InGameLeaderSkill.ExpUpRate);
                SoundManager.I.Play(SoundManager.SE.get1, false);
                break;
            case Refer.ItemType.Card:
                result.cardIds.Add(item.id);
                break;
            case Refer.ItemType.Weapon:
                AddItemGetLog("武器");
                result.weaponIds.Add(item.id);
                SoundManager.I.Play(SoundManager.SE.get2, false);
                break;
            case Refer.ItemType.TownDecoration:
                result.ornamentIds.Add(item.id);
                break;
            case Refer.ItemType.Item:
                AddItemGetLog("ルーン");
                result.itemIds.Add(item.id);
                SoundManager.I.Play(SoundManager.SE.lune_get, false);
                break;
            // Sp items go to every living player through CureSp, while Hp items heal only the
            // current character through CatchHp.
            case Refer.ItemType.Sp:
                CureSp(item.num);
                break;
            case Refer.ItemType.Hp:
                CatchHp(item.num);
                break;
        }
    }

    /// <summary>
    /// Heals only the character the user currently controls, and does nothing when there is none.
    /// </summary>
    private void CatchHp(int hp)
    {
        if (characterManager.myChara == null)
        {
            return;
        }
        var healData = new HealData(hp, true, Refer.AttackTarget.Myself);
        characterManager.myChara.Heal(healData);
        SoundManager.I.Play(SoundManager.SE.recover, false);
    }

    public void FailedQuest()
    {
        // The in-game key is saved and cleared, and the UI hidden, on every path. Scenario quests
        // then return to the Area scene at once, with no logo or fade.
        GlobalDataManager.I.SaveAndClearInGameKey();
        Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(false);

        float fadeDelay = 0.0f;
        if (Singleton<InGameManager>.I.IsScenario)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
            return;
        }

        fadeDelay = 2.0f;
        Singleton<InGameManager>.I.SetupLogo(LogoType.MissionFailed);
        // fadeDelay (2) and 3.0 are passed to FadeOut. In its callback, coop play stops the match
        // before going to the Portal scene, and solo play shows a hint dialog first.
        TransitionManager.I.FadeOut(fadeDelay, 3.0f, null, () =>
        {
            if (CoopManager.I.IsCoop)
            {
                CoopManager.I.StopMatch(() =>
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
                });
            }
            else
            {
                // 失敗時のヒントをランダムで表示
                string[] hints = new string[]
                {
                    MessageManager.I.GetMessage(Message.Common_msg.HINT_61),
                    MessageManager.I.GetMessage(Message.Common_msg.HINT_62),
                    MessageManager.I.GetMessage(Message.Common_msg.HINT_63),
                    MessageManager.I.GetMessage(Message.Common_msg.HINT_64)
                };
                // Random.Range with int bounds picks an index from 0 to 3, so any of the four
                // hints can appear.
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, hints[UnityEngine.Random.Range(0, hints.Length)], (r) =>
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                });
            }
        });
    }

    /// <summary>
    /// Runs in solo play only. The leader skill comes from HandUnits[0], so the deck must have at
    /// least one unit, and an lsId of -1 means the card has no leader skill. The helper's skill is
    /// registered as the friend leader skill by the same rule.
    /// </summary>
    private void SetupLeaderSkill()
    {
        if (!CoopManager.I.IsCoop)
        {
            // リーダースキル情報をゲーム中のスキル参照用に登録
            var cardParam = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits[0].Card;
            if (cardParam.lsId != -1)
            {
                InGameLeaderSkill.SetupMyLeaderSkill(
                    new LeaderSkill(
                        cardParam.lsId,
                        cardParam.name,
                        cardParam.desc,
                        cardParam.lsNum1,
                        cardParam.lsNum2,
                        cardParam.lsNum3,
                        cardParam.lsNum4
                    )
                );
            }

            // フレンドユニットリーダースキル情報をゲーム中のスキル参照用に登録
            if (GlobalDataManager.I.m_Helper != null)
            {
                var helperParam = GlobalDataManager.I.m_Helper.Card;
                if (helperParam.lsId != -1)
                {
                    InGameLeaderSkill.SetupFriendLeaderSkill(
                        new LeaderSkill(
                            helperParam.lsId,
                            helperParam.name,
                            helperParam.desc,
                            helperParam.lsNum1,
                            helperParam.lsNum2,
                            helperParam.lsNum3,
                            helperParam.lsNum4
                        )
                    );
                }
            }
        }
    }

    /// <summary>
    /// Returns the same Enemy instances that are stored in the stage, so changes to them change the
    /// board. stageId must be a key in stages, or the dictionary indexer throws.
    /// </summary>
    public List<Enemy> GetEnemyDatasFromGroup(int stageId, int groupId)
    {
        var stage = stages[stageId];
        var enemyList = new List<Enemy>();
        foreach (var enemy in stage.enemies)
        {
            // groupId が -1 の場合は全グループ対象
            if (groupId != -1 && enemy.data.group != groupId)
            {
                continue;
            }
            enemyList.Add(enemy);
        }
        return enemyList;
    }

    //ゲーム進行状態
    public Dictionary<int, Stage> stages = new Dictionary<int, Stage>();
    private int userTeamId = -1;
    private List<Color> teamColors = new List<Color>();
    /// <summary>
    /// TeamIDが引数と一致しているかチェック
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    public bool IsEnemy(StageObject target)
    {
        if (target == null)
        {
            return false;
        }
        return this.userTeamId != target.TeamID;
    }

    public int UserTeamId
    {
        get { return this.userTeamId; }
    }

    //パーティーメンバーの情報
    public List<Data> playerDatas = new List<Data>();
    /// <summary>
    /// Indexed by coop slot 0-3 and rotated by the start rotation in PopAsyncPlayers. For example,
    /// slot 2 stands 1.5 units along the start transform's local x.
    /// </summary>
    private List<Vector3> coopPlayerPopOffsets = new List<Vector3>
    {
        new Vector3(0.5f, 0.0f, 0.0f),
        new Vector3(-0.5f, 0.0f, 0.0f),
        new Vector3(1.5f, 0.0f, 0.0f),
        new Vector3(-1.5f, 0.0f, 0.0f)
    };

    public List<Color> TeamColors
    {
        get { return this.teamColors; }
    }

    [HideInInspector]
    public bool IsScenario { get; private set; }
    public bool IsEnableContinue { get; set; }
    /// <summary>
    /// Replaced by the saved Result when a quest is resumed in Start.
    /// </summary>
    public Result result = new Result();
    public float playingTimer = 0.0f;
    public float timeCounter = 0.0f;

    /// <summary>
    /// Created the first time a non-negative remaining time is drawn, and destroyed once the time
    /// goes negative.
    /// </summary>
    private UILabel remainingTimeLabel = null;
    /// <summary>
    /// Holds the whole second last shown, so the pulse animation plays only when the number
    /// changes.
    /// </summary>
    private int prevRemainingTime = -1;

    public SaveData CreateSavedata()
    {
        var saved = new SaveData();
        if (GlobalDataManager.I.m_CurrentQuest != null)
        {
            saved.currentQuest = GlobalDataManager.I.m_CurrentQuest;
        }
        else
        {
            Debug.LogWarning("GlobalDataManager.I.m_CurrentQuest is null");
        }
        // Only occupied slots 0-3 add HP and SP entries; slot 4 is stored separately as the
        // helper.
        for (int i = 0; i < 4; ++i)
        {
            if (players[i] != null)
            {
                saved.userPlayerHps.Add(players[i].Hp);
                saved.userPlayerSps.Add(players[i].Sp);
            }
        }
        if (players[4] != null)
        {
            saved.helperPlayerHp = players[4].Hp;
            saved.helperPlayerSp = players[4].Sp;
        }
        if (GlobalDataManager.I.m_Helper != null)
        {
            saved.helperCardId = GlobalDataManager.I.m_Helper.Card.cardId; // スキル設置オブジェクトで使用
            saved.helperModelId = GlobalDataManager.I.m_Helper.Card.modelId; // 絵の見た目はこれを使う
            saved.helperWeaponId = GlobalDataManager.I.m_Helper.Weapon.weaponId;
            // These store references to the current helper unit and helper info, not copies.
            saved.helper = GlobalDataManager.I.m_Helper;
        }
        else
        {
            Debug.LogWarning("GlobalDataManager.I.m_Helper is null");
        }


        if (GlobalDataManager.I.m_HelperInfo != null)
        {
            saved.helperUserInfoId = GlobalDataManager.I.m_HelperInfo.userInfo.id;
            saved.helperInfo = GlobalDataManager.I.m_HelperInfo;
        }
        else
        {
            Debug.LogWarning("GlobalDataManager.I.m_HelperInfo is null");
        }

        if (Singleton<InGameManager>.I.stages != null)
        {
            // The stage order comes from stages.Keys. Enemies and treasure boxes are then listed
            // in that order, which the resume code in Start depends on.
            saved.stageIds = stages.Keys.ToList<int>();
            foreach (var id in saved.stageIds)
            {
                foreach (var enemy in stages[id].enemies)
                {
                    saved.enemies.Add(enemy);
                }
            }
            foreach (var id in saved.stageIds)
            {
                foreach (var treasure in stages[id].treasureBoxs)
                {
                    saved.treasureBoxs.Add(treasure);
                }
            }
        }
        else
        {
            Debug.LogWarning("InGameManager.I.stages is null");
        }
        // The SaveData holds the same Result object, so rewards added after this call also appear
        // in the snapshot.
        saved.result = result;
        return saved;
    }

    public void DrawRemainingTime(float nowTime, float remainingTime)
    {
        // 残り制限時間を計算
        float renaming = 0;
        // A negative nowTime leaves the remaining time at 0, which still shows "00:00" and keeps
        // the label.
        if (nowTime >= 0)
        {
            renaming = remainingTime - nowTime;
        }

        if (renaming >= 0)
        {
            if (remainingTimeLabel == null)
            {
                var obj = new GameObject("RemainingTime");
                remainingTimeLabel = obj.AddComponent<UILabel>();
                remainingTimeLabel.transform.parent = InGameUI.leftTopAnchor.transform;
                remainingTimeLabel.bitmapFont = InGameUI.font;
                remainingTimeLabel.fontSize = 32;
                remainingTimeLabel.pivot = UIWidget.Pivot.TopLeft;
                remainingTimeLabel.transform.localScale = Vector3.one;
                remainingTimeLabel.transform.localPosition = new Vector3(20, -100, 0);
            }

            if (prevRemainingTime != (int)renaming)
            {
                remainingTimeLabel.transform.localScale = Vector3.one * 1.05f;
                iTween.ScaleTo(remainingTimeLabel.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
            }
            prevRemainingTime = (int)renaming;

            // Minutes and seconds come from the truncated value. For example, remainingTime 125
            // and nowTime 30 give 95, shown as "01:35".
            remainingTimeLabel.text = "残り時間 " + ((int)(renaming / 60)).ToString("00") + ":" + (((int)renaming % 60)).ToString("00");
        }
        else
        {
            if (remainingTimeLabel != null)
            {
                Destroy(remainingTimeLabel.gameObject);
                remainingTimeLabel = null;
            }
        }
    }

    private Character PopUserPlayer(UnitModel.Param unit, Transform startTransform, bool isTouchWarpBox)
    {
        // On a warp, the spawn point is moved backwards along the start transform's forward axis
        // by its z scale plus 0.42, and turned around 180 degrees. For example, a z scale of 1
        // places the player 1.42 units behind, facing back.
        Vector3 pos = startTransform.position;
        Quaternion rot = startTransform.rotation;
        if (isTouchWarpBox)
        {
            // ワープ床、ワープ扉の場合、逆に向いて脇にずれた位置に用意する
            pos += (-startTransform.forward).normalized * (startTransform.localScale.z + 0.42f);
            rot *= Quaternion.Euler(0, 180, 0);
        }

        CharacterManager.I.myChara = characterManager.PopUserPlayer<UserController>(unit, pos, rot);
        var userController = (UserController)CharacterManager.I.myChara.controller;
        userController.virtualStick = Singleton<InGameManager>.I.virtualStick;

        // In coop, the local character is the authoritative copy and gets a position sync emitter
        // with an interval of 3.0.
        if (CoopManager.I.IsCoop)
        {
            // 実態
            CharacterManager.I.myChara.CoopMode = StageObject.CoopModeType.ORIGINAL;
            var emitter = CharacterManager.I.myChara.gameObject.AddComponent<SyncPositionEventEmitter>();
            emitter.EmissionInterval = 3.0f;
        }
        return CharacterManager.I.myChara;
    }

    /// <summary>
    /// Remote players get a network controller, a new state context and an idle state, and are
    /// marked PUPPET so they mirror another client.
    /// </summary>
    private Character PopNetworkPlayer(UnitModel.Param unit, Transform startTransform)
    {
        Vector3 pos = startTransform.position;
        Quaternion rot = startTransform.rotation;

        var c = characterManager.PopUserPlayer<NetworkController>(unit, pos, rot);
        c.StateContext = new StateContext<Player>();
        c.Idle();

        // 分身体
        c.CoopMode = StageObject.CoopModeType.PUPPET;
        return c;
    }

    private Character PopAIPlayer(UnitModel.Param unit, Transform startTransform)
    {
        Vector3 pos = startTransform.position;
        Quaternion rot = startTransform.rotation;

        var p = this.characterManager.PopAIPlayer(unit, pos, rot);
        return p;
    }

    public IEnumerator PopAsyncPlayers(Transform startTransform, bool isTouchWarpBox)
    {
        Character p = null;

        // Coop fills slots 0-3 from the room slots. Only APPLIED slots spawn: the local client
        // becomes the user player, other present clients become puppets, and clients with LEAVE
        // status become standalone AI. Each spawn yields one frame.
        if (CoopManager.I.IsCoop)
        {
            var myAccessId = CoopManager.I.GetLocalAccessId();
            var aiPlayerList = new List<Character>();
            for (int i = 0; i < 4; ++i)
            {
                if (CoopManager.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
                {
                    continue;
                }
                var info = CoopManager.I.SlotList[i].clientInfo;
                var unit = info.UnitParam;
                if (info.accessId == myAccessId)
                {
                    // 自分ユーザー = マスターユーザー。自キャラ枠
                    p = PopUserPlayer(unit, startTransform, isTouchWarpBox);
                }
                else
                {
                    if (info.status != CoopManager.ClientStatus.LEAVE)
                    {
                        // 他の人間のユーザー。ただの分身
                        p = PopNetworkPlayer(unit, startTransform);
                    }
                    else
                    {
                        // 他の人間のユーザーのAI
                        p = PopAIPlayer(unit, startTransform);

                        // AIControllerに変更
                        var ai = p.gameObject.AddComponent<FriendAIController>();
                        ai.SetupAIController(p.EquipWeapon.type, 0);
                        p.controller = ai;
                        p.CoopMode = StageObject.CoopModeType.STANDALONE;
                        aiPlayerList.Add(p);

                    }
                }

                friends.Add(p);
                p.name += (i + 1).ToString();
                players[i] = p as Player;
                players[i].PlayerSlotNo = i;
                players[i].SetupName(info.userName);
                // Each coop player is offset from the shared start point by its slot's entry in
                // coopPlayerPopOffsets, so four players do not overlap.
                this.players[i].transform.position += startTransform.rotation * coopPlayerPopOffsets[i];

                yield return null;
            }

            // リーダーを設定しなし
            foreach (var aiPlayer in aiPlayerList)
            {
                var ai = aiPlayer.gameObject.GetComponent<FriendAIController>();
                ai.SetLeaderCharacter(CharacterManager.I.myChara);
            }
        }
        else
        {
            // HandUnitsを元に味方をポップ
            var handUnits = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits;
            for (int i = 0; i < handUnits.Count; ++i)
            {
                // Deck units past the fourth are logged and dropped, keeping slot 4 for the
                // helper.
                if (i == HandUnitsMax)
                {
                    Debug.LogError("HandUnits max over.");
                    break;
                }

                var unit = handUnits[i];
                if (i == CurrentCharacterSlotNo)
                {
                    p = PopUserPlayer(unit, startTransform, isTouchWarpBox);
                }
                else
                {
                    p = PopAIPlayer(unit, startTransform);
                }

                friends.Add(p);
                players[i] = p as Player;
                p.name += (i + 1).ToString();
                players[i].PlayerSlotNo = i;

                yield return null;
            }

            Character helper = null;
            var helperUnit = GlobalDataManager.I.m_Helper;
            if (helperUnit != null)
            {
                if (helperUnit.IsValid())
                {
                    helper = PopAIPlayer(helperUnit, startTransform);
                    // The helper stands 0.6 units out from the start point, in the start's forward
                    // direction turned 130 degrees around the vertical axis.
                    helper.myTransform.position = startTransform.transform.position
                        + startTransform.rotation * Quaternion.Euler(0, 130, 0) * Vector3.forward * 0.6f;

                    // AIControllerに変更
                    var ai = helper.gameObject.AddComponent<FriendAIController>();

                    // リーダーを設定しなし
                    ai.SetLeaderCharacter(CharacterManager.I.myChara);
                    var ev = stageManager.CurrentStage.data.ev;
                    // A stage whose event string contains "EscortHelper" gives the helper the
                    // escort AI; otherwise it gets the normal AI for its weapon type.
                    if (ev != null && ev.Contains("EscortHelper"))
                    {
                        ai.SetupEscortHelperAIController();
                    }
                    else
                    {
                        ai.SetupAIController(helper.EquipWeapon.type, 0);
                    }

                    friends.Add(helper);
                    players[HelperSlotNo] = helper as Player;
                    helper.name += "Helper";
                    players[HelperSlotNo].PlayerSlotNo = HelperSlotNo;
                    Singleton<CharacterManager>.I.helper = helper;

                    string name = GlobalDataManager.I.m_HelperInfo != null ? GlobalDataManager.I.m_HelperInfo.userInfo.name : string.Empty;
                    players[HelperSlotNo].SetupName(name);
                    yield return null;
                }
            }

            // 最後に、ユーザプレイヤーユニット以外を非表示
            foreach (var friend in friends)
            {
                // In solo play only the user's character and the helper stay active; the other
                // hand units wait hidden until a character change.
                if (Singleton<CharacterManager>.I.myChara != friend && helper != friend)
                {
                    friend.gameObject.SetActive(false);
                }
            }
        }

        // 同行者AIに同行者リストを通知する
        foreach (var friend in friends)
        {
            // Every friend that has a ControllerBase gets the complete list, including itself,
            // after all spawns are done.
            if (friend.GetComponent<global::ControllerBase>() != null)
            {
                friend.GetComponent<global::ControllerBase>().SetFriends(friends);
            }
        }

        // プレイヤーデータ配布
        foreach (var friend in friends)
        {
            playerDatas.Add(friend.baseData);
        }
    }

    public void CallDescriptionDialog(bool isEnableContinue)
    {
        // Stops time while the dialog is open and restores it when the OK button closes it. The
        // extra notice is added only when continuing is disabled.
        Singleton<TimeManager>.I.StopTimeScale();
        var message = "クリア条件\n\n\n" + GlobalDataManager.I.m_CurrentQuest.clearRequirement;
        if (!isEnableContinue)
        {
            message += "\n\n\n〜 注意 〜\nこのクエストはジュエルによる\n復活ができません。";
        }
        UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (result) => { Singleton<TimeManager>.I.ResetTimeScaleFromStop(); });
    }

    public void ShowCoopContinueDialog(int playerId, System.Action<bool> onComplete = null)
    {
        var isEnable =
            CoopManager.IsValid() &&
            CoopManager.I.IsCoop;
        // Does nothing outside a valid coop session.
        if (!isEnable)
        {
            return;
        }

        var clientInfo = CoopManager.I.GetLocalClientInfo();
        var slotNo = clientInfo.slotIndex;
        var name = clientInfo.userName;
        var oneContinueJewel = GlobalDataManager.I.m_CurrentGeneratedQuest.continueCostList.one;

        var remainContinueCount = CoopManager.I.GetRemainContinueCount();

        // A successful continue plays the jingle, revives the player and reports true. A failed
        // request reopens this same dialog, so a coop player keeps being asked until they continue
        // or retire.
        System.Action<bool> onContinueComplete = (bool bContinued) =>
        {
            if (bContinued)
            {
                SoundManager.I.Play(SoundManager.JINGLE.Continue_alone, false);
                var player = StageManager.I.RevivePlayer(playerId, true);
                if (onComplete != null)
                {
                    onComplete(true);
                }
            }
            else
            {
                // やっぱりコンティニューする
                ShowCoopContinueDialog(playerId, onComplete);
            }
        };

        // The retire confirmation text depends on whether the local client owns the room.
        Message.Common_msg confirmMessage = CoopManager.I.IsRoomOwner() ? Message.Common_msg.CONTINUE_COOP_ALL_OWNER : Message.Common_msg.CONTINUE_COOP_ALL_USER;

        System.Action<UI_CoopContinueDialog.ButtonType> onButtonTouchCircle = (buttonType) =>
        {
            switch (buttonType)
            {
                case UI_CoopContinueDialog.ButtonType.Yes:
                    RequestQuestContinueOne(onContinueComplete);
                    break;

                case UI_CoopContinueDialog.ButtonType.Retire:
                    UIManager.I.CommonUI.OpenContinueDialog(
                        MessageManager.I.GetMessage(confirmMessage),
                        (result) =>
                        {
                            if (result == Dialog.Result.Yes)
                            {
                                // The room owner has to confirm twice before onComplete(false)
                                // runs. A No at either step closes the dialog without calling
                                // onComplete.
                                if (CoopManager.I.IsRoomOwner())
                                {
                                    UIManager.I.CommonUI.OpenContinueDialog(
                                        MessageManager.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION),
                                        (result2) =>
                                        {
                                            if (result2 == Dialog.Result.Yes)
                                            {
                                                if (onComplete != null)
                                                {
                                                    onComplete(false);
                                                }
                                            }
                                        }
                                    );
                                }
                                else
                                {
                                    if (onComplete != null)
                                    {
                                        onComplete(false);
                                    }
                                }
                            }
                        }
                    );
                    break;
            }
        };

        UIManager.I.CommonUI.OpenCoopContinueDialog(name, oneContinueJewel, remainContinueCount, onButtonTouchCircle);
        return;
    }

    public void ShowContinueWithConfirmationDialog(int playerId, string continueMessage, string confirmMessage, System.Action<bool> onComplete = null)
    {
        // Returns at once if the player is still alive. A Yes that fails at the server, or a No
        // answered No on the confirmation, reopens this dialog. Only a confirmed retire reports
        // false.
        if (Singleton<InGameManager>.I.players[playerId].IsAlive())
        {
            return;
        }
        UIManager.I.CommonUI.OpenContinueDialog(
            continueMessage,
            (result) =>
            {
                if (result == Dialog.Result.Yes)
                {
                    // 一人用コンティニュー
                    this.RequestQuestContinueOne(
                        (bool bContinued) =>
                        {
                            if (bContinued)
                            {
                                SoundManager.I.Play(SoundManager.JINGLE.Continue_alone, false);
                                var player = StageManager.I.RevivePlayer(playerId, true);

                                // 協力プレイ以外では、最後に操作していたプレイヤーの位置へ移動させる
                                bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
                                // Only in solo play, when the last controlled player is known, is
                                // the revived player moved to that player's position.
                                if (!isCoop && player != null && Singleton<InGameManager>.I.LastPlayingPlayer != null)
                                {
                                    player.transform.position = Singleton<InGameManager>.I.LastPlayingPlayer.transform.position;
                                }

                                if (onComplete != null)
                                {
                                    onComplete(true);
                                }
                            }
                            else
                            {
                                // やっぱりコンティニューする
                                ShowContinueWithConfirmationDialog(playerId, continueMessage, confirmMessage, onComplete);
                            }
                        }
                    );
                }
                else
                {
                    // 誰か一人でも死んでいたらクエスト失敗な確認ダイアログ表示
                    UIManager.I.CommonUI.OpenContinueDialog(
                        confirmMessage,
                        (result_2) =>
                        {
                            if (result_2 == Dialog.Result.Yes)
                            {
                                // クエスト終了
                                if (onComplete != null)
                                {
                                    onComplete(false);
                                }
                            }
                            else
                            {
                                // やっぱりコンティニューする
                                ShowContinueWithConfirmationDialog(playerId, continueMessage, confirmMessage, onComplete);
                            }
                        }
                    );
                }
            }
        );
    }

    /// <summary>
    /// コンティニュー選択ダイアログを表示する
    /// </summary>
    /// <param name="playerId">死亡しているプレイヤーID</param>
    /// <param name="continueMessage">ダイアログ表示メッセージ</param>
    /// <param name="onComplete">コンティニューダイアログの結果（true:復活させた - false:リタイア）</param>
    public void ShowRevivePlayerDialog(int playerId, string continueMessage, System.Action<bool> onComplete = null)
    {
        // Asks only once. A Yes passes the server result straight to onComplete, and a No reports
        // false; a failed continue is not asked again.
        if (Singleton<InGameManager>.I.players[playerId].IsAlive())
        {
            return;
        }
        UIManager.I.CommonUI.OpenContinueDialog(
            continueMessage,
            (result) =>
            {
                if (result == Dialog.Result.Yes)
                {
                    // 一人用コンティニュー
                    this.RequestQuestContinueOne(
                        (bool bContinued) =>
                        {
                            if (bContinued)
                            {
                                SoundManager.I.Play(SoundManager.JINGLE.Continue_alone, false);
                                StageManager.I.RevivePlayer(playerId, true);
                            }

                            if (onComplete != null)
                            {
                                onComplete(bContinued);
                            }
                        }
                    );
                }
                else
                {
                    if (onComplete != null)
                    {
                        onComplete(false);
                    }
                }
            }
        );
    }

    /// <summary> 
    /// 個人でコンティニューを行う
    /// onComplete には、
    /// - 個人で復活した場合は true を
    /// - 個人の復活が拒否された場合は false を返す
    ///
    /// このメソッドは、ネットワーク通信が必要なコンティニューを行うため、
    /// 遅延実行，ダイアログ表示が必要になる。
    ///
    /// onComplete が必要なのは、その間ゲームの制御を行うため。
    /// </summary>
    /// <param name="onComplete"></param>
    public void RequestQuestContinueOne(System.Action<bool> onComplete)
    {
        // Always uses the single-player continue URL.
        this.RequestQuestContinue(QuestContinueModel.URL_ONE, onComplete);
    }

    /// <summary>
    /// コンティニューリクエストを送る
    /// 各自復活か、クエスト再開リクエストを URL で指定する
    /// </summary>
    /// <param name="url"></param>
    /// <param name="onComplete"></param>
    private void RequestQuestContinue(string url, System.Action<bool> onComplete)
    {
        // The continue token sent is ct once the server has supplied one, and qt before that. The
        // crystal count sent is the locally known count.
        var sendParam = new QuestContinueSendParam();
        sendParam.qt = GlobalDataManager.I.m_CurrentGeneratedQuest.qt;
        // ct は初めて取得するときは qt を代入し、以降はサーバから得られた ct を使う
        sendParam.ct = string.IsNullOrEmpty(GlobalDataManager.I.m_CurrentGeneratedQuest.ct) ?
            GlobalDataManager.I.m_CurrentGeneratedQuest.qt : GlobalDataManager.I.m_CurrentGeneratedQuest.ct;
        sendParam.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
        Singleton<NetworkManager>.I.Request<QuestContinueSendParam, QuestContinueModel>(
            url,
            sendParam,
            (QuestContinueModel ret) =>
            {
                switch (ret.Error)
                {
                    // ERR_CRYSTAL_USED_ERR is handled exactly like success: the new ct and crystal
                    // count are stored and true is reported.
                    case Error.ERR_CRYSTAL_USED_ERR:
                    case Error.None:
                        GlobalDataManager.I.m_CurrentGeneratedQuest.ct = ret.result.ct;
                        GlobalDataManager.I.m_Player.status.crystal = ret.result.crystal;
                        onComplete(true);
                        break;

                    case Error.ERR_CRYSTAL_NOT_ENOUGH:
                        SoundManager.I.Play(SoundManager.SE.cancel, false);
                        UIManager.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            "ジュエルが不足しています。購入しますか？",
                            (result) =>
                            {
                                if (result == Dialog.Result.Yes)
                                {
                                    var purchaseObj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                                    purchaseObj.transform.parent = UIManager.I.SystemGUICamera.transform;
                                    purchaseObj.transform.localScale = Vector3.one;
                                    purchaseObj.transform.localPosition = Vector3.zero;
                                    var purchase = purchaseObj.GetComponent<UI_Purchase>();
                                    // After the purchase screen closes, the result is false
                                    // whether or not anything was bought. The calling dialogs then
                                    // ask again.
                                    purchase.m_OnClose = (bPurchased) =>
                                    {
                                        Destroy(purchase.gameObject);
                                        onComplete(false);
                                    };
                                }
                                else
                                {
                                    onComplete(false);
                                }
                            }
                        );
                        break;

                    // Once the coop continue limit is reached, an OK dialog is shown and the
                    // result is false.
                    case Error.ERR_COOP_OVER_MAX_CONTINUE_COUNT:
                        UIManager.I.CommonUI.OpenDialog(
                            Dialog.Type.OK,
                            MessageManager.I.GetMessage(Message.Common_msg.CONTINUE_NO_CONTINUE_COUNT),
                            (result) =>
                            {
                                onComplete(false);
                            }
                        );
                        break;

                    default:
                        UIManager.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            ret.Error,
                            (result) =>
                            {
                                if (result == Dialog.Result.Yes)
                                {
                                    // Retrying goes through RequestQuestContinueOne, so a retry
                                    // always uses the single-player URL. Declining goes to the
                                    // Fatal scene.
                                    RequestQuestContinueOne(onComplete);
                                }
                                else
                                {
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            }
                        );
                        break;
                }
            },
            string.Empty
        );
    }

    /// <summary>
    /// Adds a line to the in-game event log with the item name followed by the fixed "obtained"
    /// suffix.
    /// </summary>
    public void AddItemGetLog(string itemName)
    {
        InGameUI.AddEventLog(itemName + "を手に入れた！");
    }

    public void AddEmotionLog(string actorName, Refer.EmotionType em)
    {
        string result = string.Empty;
        // An emotion without a case here leaves the suffix empty, so only the actor's name is
        // logged.
        switch (em)
        {
            case Refer.EmotionType.Banzai:
                result = " は バンザイした！";
                break;
            case Refer.EmotionType.Bowing:
                result = " は おじぎした！";
                break;
            case Refer.EmotionType.Distress:
                result = " は 頭をかかえた！";
                break;
            case Refer.EmotionType.Dogeza:
                result = " は 土下座した！";
                break;
            case Refer.EmotionType.Handwaving:
                result = " は 手を振った！";
                break;
            case Refer.EmotionType.HighFive:
                result = " は ハイタッチ！";
                break;
        }

        InGameUI.AddEventLog(actorName + result);
    }

    public void AddAppearLog(Character monster)
    {
        string result = string.Empty;
        // When the monster has no stage enemy data, an empty line is still added to the log.
        if (monster.stageEnemyData != null)
        {
            result = string.Format(MessageManager.I.GetMessage(Message.Common_msg.INGAME_EVENT_ENEMYAPPEAR), monster.stageEnemyData.param.level, MonsterTable.Datas[monster.stageEnemyData.param.monsterId].monsterName);
        }
        InGameUI.AddEventLog(result);
    }

    public UI_BossAppearLog AddBossAppearLog(Transform parent, int id, Character monster, float delay)
    {
        UI_BossAppearLog log = ((GameObject)(Instantiate(Resources.Load("UI/Prefabs/UI_BossAppearLog")))).GetComponent<UI_BossAppearLog>();
        log.transform.parent = parent;
        // Each log is stacked 32 units per id. It gets a start delay of id * 0.3 plus delay, the
        // value -(id * 32), and a flag that is true for even ids. For example, id 2 with delay 0.5
        // sits at y 64 with delay 1.1.
        log.transform.localPosition = new Vector3(0.0f, id * 32, 0);
        log.transform.localScale = Vector3.one;
        log.parentPanel = UIManager.I.UICamera.GetComponent<UIPanel>();

        string msg = string.Empty;
        if (monster.stageEnemyData != null)
        {
            msg = string.Format(MessageManager.I.GetMessage(Message.Common_msg.INGAME_EVENT_ENEMYAPPEAR), monster.stageEnemyData.param.level, MonsterTable.Datas[monster.stageEnemyData.param.monsterId].monsterName);
        }
        log.Appear(msg, id * 0.3f + delay, -(id * 32f), id % 2 == 0);

        return log;

    }

    public void SetupLogo(LogoType logoType)
    {
        // Only one logo exists at a time; the previous one is destroyed before the new one is
        // created.
        CleanupLogo();

        GameObject obj = (GameObject)(Instantiate(Resources.Load("Logo/Prefabs/" + logoNames[(int)logoType])));
        logo = obj.GetComponent<Logo>();
        logo.transform.parent = UIManager.I.UICamera.transform;
        logo.transform.localPosition = Vector3.zero;
        logo.transform.localRotation = Quaternion.identity;
        // Scaling by the inverse of the UI root's x scale cancels that scale. For example, a root
        // scale of 0.002 gives the logo a local scale of 500.
        logo.transform.localScale = Vector3.one * (1.0f / UIManager.I.UIRoot.transform.localScale.x);
    }

    public bool IsPlayingLogo()
    {
        // Returns false when there is no logo or its logo has no animation set; otherwise it
        // reports whether that animation is playing.
        if (logo != null && logo.targetAnimation != null)
        {
            return logo.targetAnimation.isPlaying;
        }
        return false;
    }

    public void CleanupLogo()
    {
        // Safe to call repeatedly: it destroys the logo's GameObject and clears the reference, so
        // a later call does nothing.
        if (logo != null)
        {
            Destroy(logo.gameObject);
            logo = null;
        }
    }
}
