using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the stage of a battle. Its state context takes the stage through first setting (loading
/// every stage's assets), setting (building the current stage: field, events, placement objects,
/// doors, switches, the party and the camera), stage in, playing, stage change, clear, fail,
/// continue and result. While playing it pops the enemies and treasure boxes as they appear,
/// keeps the stage's play time, sends the party on at a warp box, and ends the stage when the
/// boss falls, the stage event says so or the party is wiped out. It keeps the stage's objects
/// (the coop ids are their places in its lists) and the drop items.
/// </summary>
public class StageManager : Singleton<StageManager>
{
	/// <summary>
	/// Enemy appearance (QuestGenerateModel.Stage.Enemy.appear; val1 says when or what).
	/// </summary>
	private enum Appear
	{
		StageIn = 0,			// ステージ開始時
		Time = 1,				// ステージ経過時間 val1 秒
		GroupDestroyed = 2,		// グループ val1 の全滅時
		EventTouched = 3,		// イベント val1 を踏んだ時
		EventAttacked = 4,		// イベント val1 を攻撃した時
	}

	private const int CharacterIdOffset = 10000;
	private const float DefaultCameraDistance = 10f;
	private const float StageClearDelay = 2f;
	private const string StageEventAIPath = "AISystem/StageEvent/";

	public GameObject fieldRoot;
	public FieldCamera mainCamera;

	public List<StageObject> stageObjects = new List<StageObject>();
	public List<DropItem> dropItems = new List<DropItem>();
	public Dictionary<string, Object> chips = new Dictionary<string, Object>();

	private InGameManager.Stage currentStage;
	private GameObject stageRoot;
	private float stageTime;
	private bool isKeepTime;
	private float clearTimer = -1f;
	private HashSet<int> touchedEvents = new HashSet<int>();
	private HashSet<int> attackedEvents = new HashSet<int>();
	private HashSet<InGameManager.Enemy> appearedEnemies = new HashSet<InGameManager.Enemy>();

	public StageManagerStateContext StateContext { get; private set; }

	/// <summary>
	/// Set once the in-game manager has everything loaded; the stage runs from then on.
	/// </summary>
	public bool IsUpdate { get; set; }

	public bool IsFirstStage { get; set; }
	public bool IsWhileStageChange { get; set; }

	/// <summary>
	/// The warp box (its box id) the party comes out of in the next stage; -1 for the player start.
	/// </summary>
	public int StartEventId { get; set; }

	public InGameManager.Stage CurrentStage
	{
		get { return currentStage; }
	}

	public StageData Map
	{
		get { return (currentStage != null) ? currentStage.map : null; }
	}

	public FieldModel FieldModel { get; private set; }
	public StageEventListener StageEventListener { get; private set; }

	/// <summary>
	/// Scale of the HP bars and names over the characters: larger when the stage's camera is near.
	/// </summary>
	public float HpBarScale { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		IsUpdate = false;
		IsFirstStage = true;
		IsWhileStageChange = false;
		StartEventId = -1;
		HpBarScale = 1f;
		StateContext = new StageManagerStateContext();
		StateContext.SetState(new StageManagerStateFirstSetting(this), false);
	}

	private void Update()
	{
		if (!IsUpdate)
		{
			return;
		}
		StateContext.Update();
		if (isKeepTime && StateContext.CurrentState is StageManagerStatePlaying)
		{
			stageTime += Singleton<TimeManager>.I.DeltaTime3D;
		}
		UpdateMiniMap();
	}

	#region Loading
	/// <summary>
	/// Loads what every stage of the quest needs (stage objects, map chips, enemies and their AI,
	/// monster motions, stage events, the models of the drops), then calls onComplete.
	/// </summary>
	public void LoadAsyncStageDataRequest(Action onComplete)
	{
		StartCoroutine(LoadAsyncStageData(onComplete));
	}

	private IEnumerator LoadAsyncStageData(Action onComplete)
	{
		QuestGenerateModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest;
		List<StageData> maps = new List<StageData>();
		foreach (StageData map in Singleton<InGameManager>.I.StageMaps.Values)
		{
			if (map != null)
			{
				maps.Add(map);
			}
		}
		List<string> paths = GetStageDataAssetsList(maps);
		foreach (string path in CharacterManager.GetEnemyAssetPaths(quest))
		{
			AddPath(paths, path);
		}
		List<int> modelIds = new List<int>();
		foreach (QuestGenerateModel.Stage stage in quest.stageDatas)
		{
			if (!string.IsNullOrEmpty(stage.ev))
			{
				AddPath(paths, StageEventAIPath + stage.ev + ".asset");
			}
			// the models of what its enemies, boxes and objects drop
			foreach (int itemId in stage.DropItemIds())
			{
				AddPath(paths, ItemModel.GetModelPath(itemId));
			}
			foreach (int weaponId in stage.DropWeaponIds())
			{
				AddPath(paths, WeaponModel.GetModelPath(weaponId));
			}
			foreach (QuestGenerateModel.Stage.EnemyParam param in stage.stageEnemyParams)
			{
				MonsterTable.Data data;
				if (!param.IsHuman && MonsterTable.Datas.TryGetValue(param.monsterId, out data) && !modelIds.Contains(data.modelId))
				{
					modelIds.Add(data.modelId);
				}
			}
		}
		if (modelIds.Count > 0)
		{
			yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadMonsterMotions(modelIds, null));
		}
		if (paths.Count > 0)
		{
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// The assets the given stages need: their field tables and map chips (prefabs and textures),
	/// placement objects, doors and treasure boxes.
	/// </summary>
	public static List<string> GetStageDataAssetsList(List<StageData> stageDatas)
	{
		List<string> paths = new List<string>();
		foreach (StageData map in stageDatas)
		{
			string fieldTablePath = AssetModel.FieldTable.GetAssetPath(map.MapChipID);
			AddPath(paths, fieldTablePath);
			TextAsset fieldTable = Singleton<ResourceManager>.I.Load(fieldTablePath) as TextAsset;
			if (fieldTable != null)
			{
				int xSize;
				int zSize;
				List<int> mapChips = FieldModel.ParseMapChipData(fieldTable, out xSize, out zSize);
				if (mapChips != null)
				{
					foreach (int chip in mapChips)
					{
						if (chip < 0)
						{
							continue;
						}
						if (NetworkManager.UseAssetBundle)
						{
							AddPath(paths, AssetModel.MapChip.GetCommonAssetPath(chip / 10000));
						}
						AddPath(paths, AssetModel.MapChip.GetPrefabAssetPath(chip));
						AddPath(paths, AssetModel.MapChip.GetAttributeTextureAssetPath(chip));
						AddPath(paths, AssetModel.MapChip.GetMiniMapTextureAssetPath(chip));
						AddPath(paths, AssetModel.MapChip.GetMiniMapLineTextureAssetPath(chip));
					}
				}
			}
			foreach (PlacementObject.SaveData obj in map.Objects)
			{
				AddPath(paths, AssetModel.PlacementObject.GetPrefabAssetPath(obj.GetTypeId()));
			}
			foreach (Door.SaveData door in map.Doors)
			{
				AddPath(paths, AssetModel.PlacementObject.GetPrefabAssetPath(door.GetTypeId()));
			}
			if (map.TreasureBoxs.Count > 0)
			{
				// 宝箱はレア度 + 1 の設置オブジェクト
				for (int rarity = 0; rarity <= 2; rarity++)
				{
					AddPath(paths, AssetModel.PlacementObject.GetPrefabAssetPath(rarity + 1));
				}
			}
		}
		return paths;
	}

	/// <summary>
	/// The look of a stage (its category, time and weather; the second set on the hard level).
	/// </summary>
	public static GlobalDataManager.StageEnvironment GetEnvironment(StageData stageData)
	{
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard)
		{
			return Singleton<GlobalDataManager>.I.GetStageEnvironment(stageData.StageCategory2, stageData.TimeZone2, stageData.Weather2);
		}
		return Singleton<GlobalDataManager>.I.GetStageEnvironment(stageData.StageCategory1, stageData.TimeZone1, stageData.Weather1);
	}

	/// <summary>
	/// Builds the given stage, then calls onComplete.
	/// </summary>
	public void CreateAsyncStageRequest(InGameManager.Stage stage, Action onComplete)
	{
		StartCoroutine(CreateAsyncStage(stage, onComplete));
	}

	private IEnumerator CreateAsyncStage(InGameManager.Stage stage, Action onComplete)
	{
		currentStage = stage;
		StageData map = stage.map;
		stageRoot = new GameObject("StageRoot");
		stageRoot.transform.parent = transform;
		clearTimer = -1f;

		// フィールド
		yield return StartCoroutine(CreateField(map));

		// イベント
		Transform startTransform = null;
		bool isTouchWarpBox = false;
		if (map.PlayerStart != null)
		{
			startTransform = CreateEvent<PlayerStart>(map.PlayerStart).myTransform;
		}
		foreach (TouchWarpBox.SaveData data in map.TouchWarpBoxies)
		{
			TouchWarpBox box = CreateEvent<TouchWarpBox>(data);
			box.boxId = data.boxId;
			if (StartEventId != -1 && box.boxId == StartEventId)
			{
				startTransform = box.myTransform;
				isTouchWarpBox = true;
			}
		}
		foreach (EnemySpawnPoint.SaveData data in map.EnemySpawns)
		{
			CreateEvent<EnemySpawnPoint>(data).spawnId = data.spawnId;
		}
		foreach (TreasureBoxSpawnPoint.SaveData data in map.TreasureBoxs)
		{
			CreateEvent<TreasureBoxSpawnPoint>(data).treasureId = data.treasureId;
		}
		foreach (StageEvent.SaveData data in map.Events)
		{
			CreateEvent<StageEvent>(data);
		}
		if (startTransform == null)
		{
			startTransform = stageRoot.transform;
		}

		// 設置オブジェクト
		List<int> destroyObjectIds = Singleton<InGameManager>.I.result.destroyObjectIds;
		foreach (InGameManager.PlacementObject data in stage.placementObjects)
		{
			if (data.isMain && data.generateData != null && destroyObjectIds.Contains(data.generateData.id))
			{
				continue;
			}
			PlacementObject obj = PopPlacementObject(data.mapData.GetTypeId(), data.mapData.position, data.mapData.rotation, data.mapData.scale, data.mapData.eventID, data.mapData.objectId) as PlacementObject;
			if (obj != null)
			{
				obj.SetupQuestData(data);
			}
		}
		foreach (InGameManager.Switch data in stage.switchs)
		{
			PlacementObject obj = PopPlacementObject(data.mapData.GetTypeId(), data.mapData.position, data.mapData.rotation, data.mapData.scale, data.mapData.eventID, data.mapData.objectId) as PlacementObject;
			if (obj != null)
			{
				obj.SetupQuestData(data);
			}
		}
		foreach (InGameManager.Door data in stage.doors)
		{
			Door door = PopPlacementObject(data.mapData.GetTypeId(), data.mapData.position, data.mapData.rotation, data.mapData.scale, data.mapData.eventID, data.mapData.objectId) as Door;
			if (door != null)
			{
				door.doorId = data.mapData.doorId;
				door.isDefaultOpen = data.mapData.isDefaultOpen;
				door.SetupQuestData(data);
			}
		}

		// ステージイベント
		CreateStageEventListener(stage);

		// パーティ
		if (IsFirstStage)
		{
			yield return StartCoroutine(Singleton<InGameManager>.I.PopAsyncPlayers(startTransform, isTouchWarpBox));
			Singleton<InGameManager>.I.SetupPlayersUI();
		}
		else
		{
			PlaceParty(startTransform, isTouchWarpBox);
		}

		// カメラ
		if (mainCamera != null)
		{
			mainCamera.Init(Singleton<CharacterManager>.I.myChara, map.CameraDegH, map.CameraDegV, map.CameraDistanceDefault, map.CameraDistanceMin, map.CameraDistanceMax, map.CameraOffset);
			mainCamera.obliqueness = map.Obliqueness;
		}
		HpBarScale = (map.CameraDistanceDefault > 0f) ? Mathf.Clamp(DefaultCameraDistance / map.CameraDistanceDefault, 0.5f, 1.5f) : 1f;

		SetupMiniMap();

		if (onComplete != null)
		{
			onComplete();
		}
	}

	private IEnumerator CreateField(StageData map)
	{
		chips.Clear();
		TextAsset fieldTable = Singleton<ResourceManager>.I.Load(AssetModel.FieldTable.GetAssetPath(map.MapChipID)) as TextAsset;
		if (fieldTable != null)
		{
			int xSize;
			int zSize;
			List<int> mapChips = FieldModel.ParseMapChipData(fieldTable, out xSize, out zSize);
			if (mapChips != null)
			{
				foreach (int chip in mapChips)
				{
					string path = AssetModel.MapChip.GetPrefabAssetPath(chip);
					if (!chips.ContainsKey(path))
					{
						chips.Add(path, (chip >= 0) ? Singleton<ResourceManager>.I.Load(path) : null);
					}
				}
			}
		}
		GameObject fieldObject = Instantiate(Resources.Load("Common/Prefabs/FieldModel")) as GameObject;
		if (fieldObject == null)
		{
			fieldObject = new GameObject("FieldModel");
		}
		fieldObject.name = "FieldModel";
		fieldObject.transform.parent = (fieldRoot != null) ? fieldRoot.transform : stageRoot.transform;
		FieldModel = fieldObject.GetComponent<FieldModel>();
		if (FieldModel == null)
		{
			FieldModel = fieldObject.AddComponent<FieldModel>();
		}
		bool isSuccess = false;
		yield return StartCoroutine(FieldModel.SetupFromMapChip(map.MapChipID, FieldModel.outsideSize, result => isSuccess = result));
		if (!isSuccess)
		{
			Debug.LogError("[Stage] field setup failed. mapChipId = " + map.MapChipID);
		}
		FieldModel.SetupMaterials();
		FieldModel.UpdateMaterials(map);
		GlobalDataManager.StageEnvironment env = GetEnvironment(map);
		if (env != null)
		{
			RenderSettings.fog = env.isFog;
			if (mainCamera != null && mainCamera.camera != null)
			{
				mainCamera.camera.backgroundColor = env.backColor;
			}
		}
	}

	private T CreateEvent<T>(StageEvent.SaveData data) where T : StageEvent
	{
		GameObject obj = new GameObject(string.IsNullOrEmpty(data.name) ? typeof(T).Name : data.name);
		obj.transform.parent = stageRoot.transform;
		obj.transform.position = data.position;
		obj.transform.rotation = data.rotation;
		obj.transform.localScale = data.scale;
		// 踏破判定の範囲
		BoxCollider area = obj.AddComponent<BoxCollider>();
		area.isTrigger = true;
		T ev = obj.AddComponent<T>();
		ev.EventID = data.eventID;
		stageObjects.Add(ev);
		return ev;
	}

	private void CreateStageEventListener(InGameManager.Stage stage)
	{
		GameObject obj = new GameObject("StageEventListener");
		obj.transform.parent = transform;
		AIRuntimeController ai = obj.AddComponent<AIRuntimeController>();
		StageEventListener = obj.AddComponent<StageEventListener>();
		StageEventListener.aiRuntimeController = ai;
		string ev = stage.data.ev;
		if (!string.IsNullOrEmpty(ev))
		{
			if (NetworkManager.UseAssetBundle || Singleton<ResourceManager>.I.Load(StageEventAIPath + ev + ".asset") is AISystem.AIController)
			{
				StageEventListener.Setup(ev, stage.data.evArg);
			}
		}
		obj.SetActive(false);
	}

	/// <summary>
	/// Puts the party on the field at the stage's start (beside a warp box: behind it, facing away).
	/// </summary>
	private void PlaceParty(Transform startTransform, bool isTouchWarpBox)
	{
		Vector3 pos = startTransform.position;
		Quaternion rot = startTransform.rotation;
		if (isTouchWarpBox)
		{
			pos += (-startTransform.forward).normalized * (startTransform.localScale.z + 0.42f);
			rot *= Quaternion.Euler(0f, 180f, 0f);
		}
		int count = 0;
		foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
		{
			if (!friend.gameObject.activeSelf)
			{
				continue;
			}
			Vector3 offset = Vector3.zero;
			if (friend != Singleton<CharacterManager>.I.myChara)
			{
				count++;
				offset = rot * Quaternion.Euler(0f, 130f * ((count % 2 == 0) ? -1f : 1f), 0f) * Vector3.forward * (0.6f * ((count + 1) / 2));
			}
			friend.myTransform.position = pos + offset;
			friend.myTransform.rotation = rot;
			friend.TargetRotate = rot;
			friend.LostTarget();
		}
	}
	#endregion

	#region Stage flow
	/// <summary>
	/// Each frame while playing (and once at stage in): pops the enemies whose time has come and
	/// at stage in the treasure boxes, and ends the stage when it is over.
	/// </summary>
	public void UpdateEventTrigger(bool isFirst)
	{
		if (currentStage == null)
		{
			return;
		}
		if (isFirst)
		{
			PopTreasureBoxes();
		}
		foreach (InGameManager.Enemy enemy in currentStage.enemies)
		{
			if (enemy.isPopComplete || !enemy.IsAlive)
			{
				continue;
			}
			if (IsAppear(enemy, isFirst))
			{
				PopEnemy(enemy, isFirst);
			}
		}
		if (!isFirst && StateContext.CurrentState is StageManagerStatePlaying)
		{
			CheckStageEnd();
		}
	}

	private bool IsAppear(InGameManager.Enemy enemy, bool isFirst)
	{
		if (enemy.isNeedPop)
		{
			return true;
		}
		// 一度出現した敵はステージに戻った時に最初からいる
		if (isFirst && appearedEnemies.Contains(enemy))
		{
			return true;
		}
		switch ((Appear)enemy.data.appear)
		{
		case Appear.StageIn:
			return isFirst;
		case Appear.Time:
			return GetNowTime() >= enemy.data.val1;
		case Appear.GroupDestroyed:
			return Singleton<InGameManager>.I.GetEnemyDatasFromGroup(currentStage.data.stageId, enemy.data.val1).TrueForAll(e => !e.IsAlive);
		case Appear.EventTouched:
			return touchedEvents.Contains(enemy.data.val1);
		case Appear.EventAttacked:
			return attackedEvents.Contains(enemy.data.val1);
		}
		return false;
	}

	private void PopEnemy(InGameManager.Enemy enemy, bool isFirst)
	{
		EnemySpawnPoint spawnPoint = GetEnemySpawnPoint(enemy.spawnPointId);
		Character chara;
		if (spawnPoint != null)
		{
			chara = spawnPoint.PopEnemy(enemy);
		}
		else
		{
			Debug.LogWarning("[Stage] no spawn point " + enemy.spawnPointId + " for enemy " + enemy.data.id);
			chara = Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(enemy, Vector3.zero, Quaternion.identity);
		}
		enemy.isPopComplete = true;
		enemy.isNeedPop = false;
		appearedEnemies.Add(enemy);
		if (!isFirst && chara != null && MonsterTable.Datas.ContainsKey(enemy.param.monsterId))
		{
			Singleton<InGameManager>.I.AddAppearLog(chara);
		}
	}

	private void PopTreasureBoxes()
	{
		foreach (InGameManager.TreasureBox box in currentStage.treasureBoxs)
		{
			if (box.isOpened || box.isPopComplete)
			{
				continue;
			}
			foreach (StageObject obj in stageObjects)
			{
				TreasureBoxSpawnPoint spawnPoint = obj as TreasureBoxSpawnPoint;
				if (spawnPoint != null && spawnPoint.treasureId == box.data.spawnId)
				{
					spawnPoint.PopTreasureBox(box);
					box.isPopComplete = true;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Ends the stage: the party wiped out goes to continue (or fails), a fallen boss or the stage
	/// event's result 1 clears it. In coop the coop manager sees to wipe-outs and the room owner
	/// decides the clear.
	/// </summary>
	private void CheckStageEnd()
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		CharacterManager characterManager = Singleton<CharacterManager>.I;
		if (!isCoop && characterManager.myChara == null && characterManager.SearchAliveFriends().Count == 0)
		{
			if (Singleton<InGameManager>.I.IsEnableContinue)
			{
				StateContext.SetState(new StageManagerStateContinue(this));
			}
			else
			{
				StateContext.SetState(new StageManagerStateStageFail(this));
			}
			return;
		}
		if (isCoop && !Singleton<CoopManager>.I.IsRoomOwner())
		{
			return;
		}
		bool isClear = (StageEventListener != null && StageEventListener.result == 1);
		if (Map.IsBoss && currentStage.enemies.Count > 0 && currentStage.enemies.TrueForAll(e => !e.IsAlive))
		{
			isClear = true;
		}
		if (!isClear)
		{
			clearTimer = -1f;
			return;
		}
		if (clearTimer < 0f)
		{
			clearTimer = 0f;
		}
		clearTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if (clearTimer >= StageClearDelay)
		{
			clearTimer = -1f;
			StateContext.SetState(new StageManagerStateStageClear(this));
		}
	}

	/// <summary>
	/// The party touched a warp box: on to the stage it leads to, or the quest is cleared when it
	/// leads nowhere (the goal).
	/// </summary>
	public void OnTouchWarpBox(TouchWarpBox box)
	{
		if (IsWhileStageChange || !(StateContext.CurrentState is StageManagerStatePlaying))
		{
			return;
		}
		QuestGenerateModel.Stage.Warp warp = currentStage.data.stageWarps.Find(w => w.spawnId == box.boxId);
		if (warp == null || !Singleton<InGameManager>.I.stages.ContainsKey(warp.warpStageId))
		{
			StateContext.SetState(new StageManagerStateStageClear(this));
			return;
		}
		StageManagerStateStageChange state = new StageManagerStateStageChange(this);
		state.StageId = warp.warpStageId;
		state.EventId = warp.moveId;
		state.Direction = box.myTransform.forward;
		StateContext.SetState(state);
	}

	/// <summary>
	/// Takes the stage down before the next one (or at the end): its objects, enemies, drop items,
	/// field and stage event. The party stays.
	/// </summary>
	public void Cleanup()
	{
		foreach (DropItem item in dropItems)
		{
			if (item != null)
			{
				Destroy(item.gameObject);
			}
		}
		dropItems.Clear();
		foreach (StageObject obj in stageObjects)
		{
			if (obj != null)
			{
				Destroy(obj.gameObject);
			}
		}
		stageObjects.Clear();
		foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies())
		{
			Singleton<CharacterManager>.I.DePopCharacter(enemy);
		}
		if (FieldModel != null)
		{
			Destroy(FieldModel.gameObject);
			FieldModel = null;
		}
		if (StageEventListener != null)
		{
			Destroy(StageEventListener.gameObject);
			StageEventListener = null;
		}
		if (stageRoot != null)
		{
			Destroy(stageRoot);
			stageRoot = null;
		}
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null && Singleton<InGameManager>.I.InGameUI.MiniMap != null)
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.Cleanup();
		}
		chips.Clear();
		touchedEvents.Clear();
		attackedEvents.Clear();
		clearTimer = -1f;
	}

	/// <summary>
	/// The user gives up the quest.
	/// </summary>
	public void RetireMission()
	{
		StateContext.SetState(new StageManagerStateStageFail(this));
	}

	/// <summary>
	/// Brings a dead party member (a slot of the in-game players) back with full HP and no bad
	/// status; in coop the member shows up on the field again, and isSendPacket tells the others.
	/// </summary>
	public Player RevivePlayer(int playerId, bool isSendPacket)
	{
		InGameManager inGame = Singleton<InGameManager>.I;
		if (inGame.players == null || playerId < 0 || inGame.players.Length <= playerId)
		{
			return null;
		}
		Player player = inGame.players[playerId];
		if (player == null)
		{
			return null;
		}
		player.Hp = player.MaxHp;
		player.Sp = player.MaxSp;
		player.RecoverAllAbnormalStatus();
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop)
		{
			player.gameObject.SetActive(true);
		}
		if (player.gameObject.activeInHierarchy)
		{
			player.Idle();
		}
		if (playerId < UI_InGame.maxPlayerNum && inGame.InGameUI != null)
		{
			inGame.InGameUI.playerInfos[playerId].IsPlayerChangeable = true;
		}
		if (isCoop && isSendPacket)
		{
			Coop_Model_Continue model = new Coop_Model_Continue();
			model.playerId = playerId;
			model.dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters;
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
		}
		return player;
	}

	/// <summary>
	/// Whether the user may move now (the current state takes input).
	/// </summary>
	public bool IsUserControlable()
	{
		StageManagerStateBase state = StateContext.CurrentState as StageManagerStateBase;
		return state != null && state.IsInputEnable();
	}

	/// <summary>
	/// Plays the stage's music (its second one on the hard level).
	/// </summary>
	public void PlayBGM()
	{
		if (Map == null)
		{
			return;
		}
		string bgmName = Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard ? Map.DefaultBgmID2 : Map.DefaultBgmID;
		SoundManager.BGM bgm;
		if (Enum.TryParse<SoundManager.BGM>(bgmName, out bgm) && bgm != SoundManager.BGM.None)
		{
			Singleton<SoundManager>.I.Play(bgm, true);
		}
	}

	/// <summary>
	/// Starts over the stage's play time.
	/// </summary>
	public void ClearKeepTime()
	{
		stageTime = 0f;
		isKeepTime = false;
	}

	/// <summary>
	/// Keeps the stage's play time counting while playing.
	/// </summary>
	public void KeepTime()
	{
		isKeepTime = true;
	}

	/// <summary>
	/// Seconds played in this stage.
	/// </summary>
	public float GetNowTime()
	{
		return stageTime;
	}
	#endregion

	#region Stage objects
	/// <summary>
	/// Puts a placement object of the type id (obj_XXXXXXXX) on the stage: its prefab with the
	/// script the placement object data names, and the data's target/attack flags.
	/// </summary>
	public StageObject PopPlacementObject(int typeId, Vector3 pos, Quaternion rot, Vector3 scale, int eventId = -1, int objectId = -1)
	{
		string name = "obj_" + typeId.ToString("00000000");
		Object prefab = LoadAsset(AssetModel.PlacementObject.GetPrefabAssetPath(typeId));
		GameObject obj = (prefab != null) ? (Instantiate(prefab, pos, rot) as GameObject) : null;
		if (obj == null)
		{
			obj = new GameObject(name);
			obj.transform.position = pos;
			obj.transform.rotation = rot;
		}
		if (!obj.name.Contains(name))
		{
			obj.name = name;
		}
		obj.transform.parent = (stageRoot != null) ? stageRoot.transform : transform;
		obj.transform.localScale = scale;

		GlobalDataManager.PlacementObjectData data = GetPlacementObjectData(typeId);
		StageObject stageObject = obj.GetComponent<StageObject>();
		if (stageObject == null)
		{
			Type script = (data != null && !string.IsNullOrEmpty(data.script)) ? Type.GetType(data.script) : null;
			if (script == null || !typeof(PlacementObject).IsAssignableFrom(script))
			{
				script = typeof(PlacementObject);
			}
			stageObject = (StageObject)obj.AddComponent(script);
		}
		PlacementObject placementObject = stageObject as PlacementObject;
		if (placementObject != null)
		{
			placementObject.EventID = eventId;
			placementObject.objectId = objectId;
			if (data != null)
			{
				placementObject.IsTargetable = data.isTargetable;
				placementObject.IsAttackable = data.isAttackable;
			}
			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
			{
				placementObject.CoopMode = Singleton<CoopManager>.I.IsRoomOwner() ? StageObject.CoopModeType.ORIGINAL : StageObject.CoopModeType.MIRROR;
			}
			if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null && Singleton<InGameManager>.I.InGameUI.MiniMap != null)
			{
				Singleton<InGameManager>.I.InGameUI.MiniMap.AddPlacementObject(placementObject);
			}
		}
		stageObjects.Add(stageObject);
		return stageObject;
	}

	/// <summary>
	/// Takes a stage object off the stage and destroys it.
	/// </summary>
	public void DestroyObject(StageObject obj)
	{
		if (obj == null)
		{
			return;
		}
		stageObjects.Remove(obj);
		Destroy(obj.gameObject);
	}

	/// <summary>
	/// The id the coop packets name a stage object or a character by.
	/// </summary>
	public int GetStageObjectId(StageObject obj)
	{
		Character chara = obj as Character;
		if (chara != null)
		{
			int index = Singleton<CharacterManager>.I.characters.IndexOf(chara);
			return (index < 0) ? -1 : CharacterIdOffset + index;
		}
		return stageObjects.IndexOf(obj);
	}

	public StageObject GetStageObject(int id)
	{
		if (id >= CharacterIdOffset)
		{
			List<Character> charas = Singleton<CharacterManager>.I.characters;
			int index = id - CharacterIdOffset;
			return (index < charas.Count) ? charas[index] : null;
		}
		if (id < 0 || stageObjects.Count <= id)
		{
			return null;
		}
		return stageObjects[id];
	}

	/// <summary>
	/// Stage objects with the event id.
	/// </summary>
	public List<StageObject> GetObjects(int eventId)
	{
		return SearchEvents(eventId).ToList<StageObject>();
	}

	/// <summary>
	/// Events (and placement objects) with the event id.
	/// </summary>
	public List<StageEvent> SearchEvents(int eventId)
	{
		return stageObjects.OfType<StageEvent>().Where(ev => ev != null && ev.EventID == eventId).ToList();
	}

	public StageEvent GetEvent(int eventId)
	{
		return SearchEvents(eventId).FirstOrDefault();
	}

	public EnemySpawnPoint GetEnemySpawnPoint(int spawnId)
	{
		return stageObjects.OfType<EnemySpawnPoint>().FirstOrDefault(spawnPoint => spawnPoint != null && spawnPoint.spawnId == spawnId);
	}

	/// <summary>
	/// The switches of an object id (they work together).
	/// </summary>
	public List<SwitchBase> GetSwitchs(int objectId)
	{
		return stageObjects.OfType<SwitchBase>().Where(sw => sw != null && sw.objectId == objectId).ToList();
	}

	/// <summary>
	/// The objects the party defends (target 1) that still stand.
	/// </summary>
	public List<StageObject> GetAliveDefenceTargetObject()
	{
		List<StageObject> targets = new List<StageObject>();
		foreach (StageObject obj in stageObjects)
		{
			PlacementObject placementObject = obj as PlacementObject;
			if (placementObject == null || !placementObject.IsTarget || !placementObject.IsAlive())
			{
				continue;
			}
			InGameManager.PlacementObject data = placementObject.baseData as InGameManager.PlacementObject;
			if (data.generateData.target == 1)
			{
				targets.Add(placementObject);
			}
		}
		return targets;
	}

	/// <summary>
	/// An event object started: it belongs to the stage.
	/// </summary>
	public void OnStartEvent(StageEvent ev)
	{
		if (!stageObjects.Contains(ev))
		{
			stageObjects.Add(ev);
		}
	}

	/// <summary>
	/// The party stepped on an event: enemies waiting for it appear.
	/// </summary>
	public void OnTouchEvent(StageEvent ev)
	{
		touchedEvents.Add(ev.EventID);
	}

	/// <summary>
	/// The party hit an event: enemies waiting for it appear.
	/// </summary>
	public void OnAttackEvent(StageEvent ev)
	{
		attackedEvents.Add(ev.EventID);
	}

	/// <summary>
	/// A treasure box was opened: it stays open for the rest of the quest.
	/// </summary>
	public void OnOpenTreasureBox(TreasureBox box)
	{
		if (box.inGameTreasureBox != null)
		{
			box.inGameTreasureBox.isOpened = true;
		}
		Singleton<InGameManager>.I.InGameUI.AddEventLog("宝箱を開けた！");
	}
	#endregion

	#region MiniMap
	/// <summary>
	/// Fills the minimap anew: the field's pictures and size, the characters, the goals and the
	/// placement objects.
	/// </summary>
	public void SetupMiniMap()
	{
		if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.InGameUI == null)
		{
			return;
		}
		MiniMap miniMap = Singleton<InGameManager>.I.InGameUI.MiniMap;
		if (miniMap == null)
		{
			return;
		}
		miniMap.Cleanup();
		if (FieldModel != null)
		{
			if (miniMap.mat != null)
			{
				miniMap.SetTexture(FieldModel.MiniMapTexture, FieldModel.MiniMapLineTexture);
			}
			Rect rect = FieldModel.GetRect();
			if (rect.width > 0f && rect.height > 0f)
			{
				miniMap.fieldSize = new Vector2(rect.width, rect.height);
			}
		}
		CharacterManager characterManager = Singleton<CharacterManager>.I;
		foreach (Character friend in characterManager.GetFriends())
		{
			miniMap.AddChara(friend, (friend == characterManager.myChara) ? MiniMap.CursorType.User : MiniMap.CursorType.Friend);
		}
		foreach (Character enemy in characterManager.GetEnemies())
		{
			miniMap.AddChara(enemy, MiniMap.CursorType.Enemy);
		}
		foreach (StageObject obj in stageObjects)
		{
			if (obj is TouchWarpBox)
			{
				miniMap.AddGoal((TouchWarpBox)obj);
			}
			else if (obj is PlacementObject)
			{
				miniMap.AddPlacementObject((PlacementObject)obj);
			}
		}
	}

	private void UpdateMiniMap()
	{
		if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.InGameUI == null)
		{
			return;
		}
		MiniMap miniMap = Singleton<InGameManager>.I.InGameUI.MiniMap;
		Character myChara = Singleton<CharacterManager>.I.myChara;
		if (miniMap == null || myChara == null)
		{
			return;
		}
		miniMap.targetPosition = myChara.myTransform.position;
		if (mainCamera != null)
		{
			miniMap.samplingRotation = mainCamera.transform.rotation.eulerAngles.y;
		}
	}
	#endregion

	private static GlobalDataManager.PlacementObjectData GetPlacementObjectData(int typeId)
	{
		GlobalDataManager.PlacementObjectData[][] datas = Singleton<GlobalDataManager>.I.placementObjectDatas;
		int category = typeId / 10000;
		int number = typeId % 10000;
		if (datas == null || category < 0 || datas.Length <= category || datas[category] == null || datas[category].Length <= number)
		{
			return null;
		}
		return datas[category][number];
	}

	private static Object LoadAsset(string path)
	{
		Object asset = Singleton<ResourceManager>.I.Load(path);
		if (asset == null)
		{
			int dot = path.LastIndexOf('.');
			asset = Resources.Load((dot > path.LastIndexOf('/')) ? path.Substring(0, dot) : path);
		}
		return asset;
	}

	private static void AddPath(List<string> paths, string path)
	{
		if (!string.IsNullOrEmpty(path) && !paths.Contains(path))
		{
			paths.Add(path);
		}
	}
}
