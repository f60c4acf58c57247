using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps every character of the scene: loads their models (through ResourceManager), pops the
/// user's and the party's players, the helper, monsters and human enemies in battle, the
/// characters of the out-game screens, the town's citizens and carpenters and the gacha's, and
/// answers searches over friends and enemies. Also holds the character shaders and loads
/// animation clips and action tables.
/// </summary>
public class CharacterManager : Singleton<CharacterManager>
{
	private const string PlayerAnimationPath = "Character/Animations/Player";
	private const string ActionPath = "Character/Actions";
	private const string MonsterModelPathFormat = "Character/Prefabs/Monster/mns_{0:d8}.prefab";
	private const int CarpenterModelId = 80;

	public Shader outlineShader;
	public Shader stealthShader;

	private List<Character> charas = new List<Character>();
	private List<Character> friends = new List<Character>();
	private List<Character> enemies = new List<Character>();
	private Dictionary<string, AnimationClip> animationClips = new Dictionary<string, AnimationClip>();
	private Dictionary<string, Object> actions = new Dictionary<string, Object>();
	private GameObject friendRoot;
	private GameObject enemyRoot;

	/// <summary>
	/// The character the user moves.
	/// </summary>
	public Character myChara { get; set; }

	/// <summary>
	/// The friend's unit lent for the quest.
	/// </summary>
	public Character helper { get; set; }

	public List<Character> characters
	{
		get
		{
			charas.RemoveAll(c => c == null);
			return charas;
		}
	}

	/// <summary>
	/// Parent of the players (in battle under the in-game object root).
	/// </summary>
	public GameObject FriendRoot
	{
		get
		{
			if (friendRoot == null)
			{
				friendRoot = CreateRoot("FriendRoot");
			}
			return friendRoot;
		}
	}

	private GameObject EnemyRoot
	{
		get
		{
			if (enemyRoot == null)
			{
				enemyRoot = CreateRoot("EnemyRoot");
			}
			return enemyRoot;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		if (outlineShader == null)
		{
			outlineShader = Shader.Find("Custom/Character/ToonOutline");
		}
		if (stealthShader == null)
		{
			stealthShader = Shader.Find("Custom/Character/Stealth");
		}
	}

	/// <summary>
	/// Starts a new set of characters: forgets the ones that are gone and who was the user's and
	/// the helper.
	/// </summary>
	public void Init()
	{
		charas.RemoveAll(c => c == null);
		friends.RemoveAll(c => c == null);
		enemies.RemoveAll(c => c == null);
		myChara = null;
		helper = null;
	}

	#region Load
	/// <summary>
	/// Loads the model, the weapon and the voices of one unit.
	/// </summary>
	public IEnumerator LoadUnit(UnitModel.Param unit)
	{
		List<UnitModel.Param> units = new List<UnitModel.Param>();
		units.Add(unit);
		yield return StartCoroutine(LoadUnits(units));
	}

	public IEnumerator LoadUnits(List<UnitModel.Param> units)
	{
		List<string> paths = new List<string>();
		foreach (UnitModel.Param unit in units)
		{
			AddUnitPaths(paths, unit, true);
		}
		yield return StartCoroutine(LoadPaths(paths));
	}

	/// <summary>
	/// Loads the models of cards, each with its weapon type's default weapon.
	/// </summary>
	public IEnumerator LoadCardModels(List<CardModel.Param> cards, Action onComplete = null)
	{
		List<string> paths = new List<string>();
		foreach (CardModel.Param card in cards)
		{
			if (card == null)
			{
				continue;
			}
			AddPath(paths, CardModel.Param.GetModelPath(card.modelId));
			WeaponModel.Param weapon = WeaponModel.GetDefaultWeapon(card.WeaponType);
			if (weapon != null)
			{
				AddPath(paths, WeaponModel.GetModelPath(weapon.weaponId));
			}
		}
		yield return StartCoroutine(LoadPaths(paths));
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Loads the town carpenter's model and motions.
	/// </summary>
	public IEnumerator LoadCarpenter()
	{
		List<string> paths = new List<string>();
		AddPath(paths, GetMonsterModelPath(CarpenterModelId));
		yield return StartCoroutine(LoadPaths(paths));
	}

	/// <summary>
	/// Loads the units of the current deck.
	/// </summary>
	public IEnumerator LoadAsyncHandUnits()
	{
		yield return StartCoroutine(LoadUnits(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits));
	}

	/// <summary>
	/// Loads the units of the current deck for a battle.
	/// </summary>
	public IEnumerator LoadAsyncHandUnitsForInGame()
	{
		List<string> paths = new List<string>();
		foreach (UnitModel.Param unit in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
		{
			AddUnitPaths(paths, unit, true);
		}
		yield return StartCoroutine(LoadPaths(paths));
	}

	/// <summary>
	/// Loads the helper's unit and the AI it acts by (FriendAIController: its weapon type's AI 00).
	/// </summary>
	public IEnumerator LoadAsyncFriendUnit()
	{
		UnitModel.Param helperUnit = Singleton<GlobalDataManager>.I.m_Helper;
		if (helperUnit == null || !helperUnit.IsValid())
		{
			yield break;
		}
		yield return StartCoroutine(LoadUnit(helperUnit));
		yield return StartCoroutine(LoadPaths(new List<string> { "AISystem/Player/FriendAI_" + ((int)helperUnit.Weapon.WeaponType).ToString("0000") + "00.asset" }));
	}

	/// <summary>
	/// Loads the units of everyone in the coop room.
	/// </summary>
	public IEnumerator LoadAsyncPortalUnit()
	{
		List<string> paths = new List<string>();
		foreach (CoopManager.SlotInfo slot in Singleton<CoopManager>.I.SlotList)
		{
			if (slot == null || slot.clientInfo == null || slot.status != RoomModel.SlotInfo.Status.APPLIED)
			{
				continue;
			}
			AddUnitPaths(paths, slot.clientInfo.UnitParam, true);
		}
		yield return StartCoroutine(LoadPaths(paths));
	}

	/// <summary>
	/// Loads the model of one gacha card (its card id is its model id).
	/// </summary>
	public void RequestLoadGachaChara(int cId, Action<AssetsModel> onComplete)
	{
		List<string> paths = new List<string>();
		AddPath(paths, CardModel.Param.GetModelPath(cId));
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, onComplete);
	}

	/// <summary>
	/// Loads the models of every card the gachas show.
	/// </summary>
	public void RequestLoadGachaAllChara(GachaInfoModel.Param info, Action<AssetsModel> onComplete)
	{
		List<string> paths = new List<string>();
		if (info != null)
		{
			foreach (GachaMaster master in info.gachaMasterList)
			{
				foreach (GachaMaster.CardAd card in master.cardAds)
				{
					AddPath(paths, CardModel.Param.GetModelPath(card.cId));
				}
			}
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, onComplete);
	}

	public Object LoadPlayerPrefab(int modelId)
	{
		return LoadAsset(CardModel.Param.GetModelPath(modelId));
	}

	/// <summary>
	/// A player animation clip by name ("anm_02000007").
	/// </summary>
	public AnimationClip LoadCharacterAnimation(string name)
	{
		return LoadAnimationClip(PlayerAnimationPath + "/" + name, name);
	}

	/// <summary>
	/// An action (ActionObjectTable) by its path ("act_00000009").
	/// </summary>
	public Object LoadAction(string actionPath)
	{
		Object action;
		if (actions.TryGetValue(actionPath, out action) && action != null)
		{
			return action;
		}
		Object asset = Resources.Load(ActionPath + "/" + actionPath);
		GameObject prefab = asset as GameObject;
		action = asset;
		if (prefab != null || asset == null)
		{
			// The table is a data asset (ScriptableObject): where none ships, a blank table, whose action ends at once.
			action = ScriptableObject.CreateInstance<ActionObjectTable>();
		}
		actions[actionPath] = action;
		return action;
	}

	/// <summary>
	/// Adds the character's animation clips to the Animation of obj; animeSet 0 keeps it animating
	/// off screen (battle and close views), 1 only when seen.
	/// </summary>
	public void AttachPlayerAnimation(GameObject obj, Character chara, int animeSet)
	{
		Animation anime = obj.GetComponent<Animation>();
		if (anime == null)
		{
			anime = obj.AddComponent<Animation>();
		}
		foreach (string name in new List<string>(chara.animationNames))
		{
			if (anime.GetClip(name) != null)
			{
				continue;
			}
			AnimationClip clip = LoadCharacterAnimation(name);
			if (clip != null)
			{
				anime.AddClip(clip, name);
			}
		}
		anime.cullingType = (animeSet == 0) ? AnimationCullingType.AlwaysAnimate : AnimationCullingType.BasedOnRenderers;
	}

	/// <summary>
	/// Gives a town character the emotion clips (anm_0X0000YY of the emotion motions) it plays in the
	/// town.
	/// </summary>
	public void AttachPlayerEmotionAnime(GameObject obj, TownCharacter chara)
	{
		foreach (Refer.EmotionType emotion in Enum.GetValues(typeof(Refer.EmotionType)))
		{
			string name = "anm_" + Motion.GetId(30 + (int)emotion, chara.motionType, (int)Motion.DefineFile.WeaponAnimType.NONE).ToString("00000000");
			chara.AddAnimationClip(LoadCharacterAnimation(name), name);
		}
		AttachPlayerAnimation(obj, chara, 1);
	}
	#endregion

	#region Pop
	/// <summary>
	/// Pops the unit the user moves, driven by a controller of type T.
	/// </summary>
	public Character PopUserPlayer<T>(UnitModel.Param unit, Vector3 pos, Quaternion rot) where T : ControllerBase
	{
		Player player = CreateInGamePlayer(unit, pos, rot, LayerMask.NameToLayer("Player"));
		player.controller = player.gameObject.AddComponent<T>();
		return player;
	}

	/// <summary>
	/// Pops a party unit that the user does not move (a friend to the user).
	/// </summary>
	public Character PopAIPlayer(UnitModel.Param unit, Vector3 pos, Quaternion rot)
	{
		return CreateInGamePlayer(unit, pos, rot, LayerMask.NameToLayer("Friend"));
	}

	/// <summary>
	/// Pops an enemy of the stage: a monster (its class by its model, Monster_SXXX), or a human
	/// enemy with a player model; it thinks with the enemy AI named by its size, type and AI
	/// number.
	/// </summary>
	public Character PopEnemyMonsterCharacter(InGameManager.Enemy enemy, Vector3 pos, Quaternion rot)
	{
		MonsterTable.Data data = null;
		MonsterTable.Datas.TryGetValue(enemy.param.monsterId, out data);
		int modelId = (data != null) ? data.modelId : 0;
		Character chara;
		if (enemy.param.IsHuman)
		{
			chara = CreateEnemyPlayer(enemy, modelId, pos, rot);
		}
		else
		{
			chara = CreateMonster(modelId, pos, rot);
		}
		chara.name = "Enemy_" + enemy.data.id;
		chara.myTransform.parent = EnemyRoot.transform;
		chara.TargetRotate = rot;
		SetLayer(chara.gameObject, LayerMask.NameToLayer("Enemy"));
		chara.baseData = enemy;
		chara.stageEnemyData = enemy;
		chara.GroupID = enemy.data.group;
		if (data != null)
		{
			chara.SetupParameterFromEnemyData(enemy);
		}
		chara.SetupItems(enemy.param, enemy.data);
		if (enemy.param.scale > 0f)
		{
			chara.baseScale = enemy.param.scale;
			chara.myTransform.localScale = chara.myTransform.localScale * enemy.param.scale;
		}
		Monster monster = chara as Monster;
		if (monster != null)
		{
			monster.MonsterAi = enemy.param.ai;
		}
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			chara.CoopMode = Singleton<CoopManager>.I.IsRoomOwner() ? StageObject.CoopModeType.ORIGINAL : StageObject.CoopModeType.MIRROR;
		}
		EnemyAIController ai = chara.gameObject.AddComponent<EnemyAIController>();
		chara.controller = ai;
		string aiPath = GetEnemyAIPath(chara, enemy);
		if (NetworkManager.UseAssetBundle || Singleton<ResourceManager>.I.Load(aiPath + ".asset") is AISystem.AIController)
		{
			ai.SetupAIController(aiPath);
		}
		else
		{
			Debug.LogError("[Character] no enemy AI: " + aiPath);
		}
		chara.SetupHpBar();
		// down at the end of its death, it leaves the stage
		chara.DepopCharacter = DePopCharacter;
		if (enemy.data.IsBoss())
		{
			chara.SetupIcon(UI_Life.IconType.Boss);
		}
		enemies.Add(chara);
		charas.Add(chara);
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null)
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.AddChara(chara, MiniMap.CursorType.Enemy);
		}
		return chara;
	}

	/// <summary>
	/// Pops a unit for an out-game screen, on the given layer, without a controller.
	/// </summary>
	public Player PopOutGameCharacter(UnitModel.Param unit, Vector3 pos, Quaternion rot, int layer)
	{
		Player player = CreatePlayer<Player>(unit.Card.modelId, pos, rot, layer);
		player.SetupParameterFromUnitModel(unit);
		player.motionType = unit.Card.motionType;
		charas.Add(player);
		return player;
	}

	/// <summary>
	/// Pops a card's model holding the given weapon (the weapon equip screens).
	/// </summary>
	public Player PopWeaponEquipPlayer(CardModel.Param card, WeaponModel.Param weapon)
	{
		Player player = CreatePlayer<Player>(card.modelId, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
		player.motionType = card.motionType;
		player.SetupParameterFromCardModel(card);
		player.SetupWeapon(weapon);
		charas.Add(player);
		return player;
	}

	/// <summary>
	/// Pops a gacha card's model (its card id is its model id), without a weapon.
	/// </summary>
	public Player PopGachaPlayer(int cId, int motionType)
	{
		Player player = CreatePlayer<Player>(cId, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
		player.motionType = motionType;
		charas.Add(player);
		return player;
	}

	/// <summary>
	/// Pops a unit walking in the town.
	/// </summary>
	public TownCharacter PopTownCharacter(UnitModel.Param unit, Vector3 pos, Quaternion rot)
	{
		if (unit == null || unit.Card == null)
		{
			return null;
		}
		TownCharacter chara = CreatePlayer<TownCharacter>(unit.Card.modelId, pos, rot, LayerMask.NameToLayer("Friend"));
		chara.baseData = new InGameManager.Data();
		chara.motionType = unit.Card.motionType;
		chara.SetupParameterFromUnitModel(unit);
		chara.myTransform.parent = FriendRoot.transform;
		friends.Add(chara);
		charas.Add(chara);
		return chara;
	}

	/// <summary>
	/// Pops a town carpenter (the carpenter monster).
	/// </summary>
	public Character PopTownCarpenter(Vector3 pos, Quaternion rot)
	{
		Character carpenter = CreateMonster(CarpenterModelId, pos, rot);
		carpenter.baseData = new InGameManager.Data();
		carpenter.myTransform.parent = FriendRoot.transform;
		charas.Add(carpenter);
		return carpenter;
	}

	/// <summary>
	/// Takes a character off the stage and destroys it.
	/// </summary>
	public void DePopCharacter(Character chara)
	{
		if (chara == null)
		{
			return;
		}
		RemoveCharacter(chara);
		Destroy(chara.gameObject);
	}

	/// <summary>
	/// Destroys every character.
	/// </summary>
	public void CleanupAllCharacter()
	{
		foreach (Character chara in new List<Character>(charas))
		{
			if (chara != null)
			{
				Destroy(chara.gameObject);
			}
		}
		charas.Clear();
		friends.Clear();
		enemies.Clear();
		myChara = null;
		helper = null;
	}
	#endregion

	#region Search
	public List<Character> GetCharas()
	{
		return new List<Character>(characters);
	}

	/// <summary>
	/// Characters on the field and alive.
	/// </summary>
	public List<Character> GetValidCharas()
	{
		return characters.FindAll(c => c.gameObject.activeInHierarchy && c.IsAlive());
	}

	public List<Character> GetFriends()
	{
		friends.RemoveAll(c => c == null);
		return new List<Character>(friends);
	}

	/// <summary>
	/// Friends on the field.
	/// </summary>
	public List<Character> GetActiveFriends()
	{
		return GetFriends().FindAll(c => c.gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Friends on the field and alive: those an enemy can go for.
	/// </summary>
	public List<Character> SearchValidFriends()
	{
		return GetFriends().FindAll(c => c.gameObject.activeInHierarchy && c.IsAlive());
	}

	/// <summary>
	/// The user's own units still alive, on the field or waiting (not the helper).
	/// </summary>
	public List<Character> SearchAliveFriends()
	{
		return GetFriends().FindAll(c => c != helper && c.IsAlive());
	}

	public List<Character> GetEnemies()
	{
		enemies.RemoveAll(c => c == null);
		return new List<Character>(enemies);
	}

	/// <summary>
	/// Enemies of a group (-1: all).
	/// </summary>
	public List<Character> GetEnemiesFromGroup(int groupId)
	{
		return GetEnemies().FindAll(c => groupId == -1 || c.GroupID == groupId);
	}

	/// <summary>
	/// Whether an enemy of the group is on the stage and alive.
	/// </summary>
	public bool IsAliveEnemyGroup(int groupId)
	{
		return GetEnemiesFromGroup(groupId).Exists(c => c.IsAlive());
	}
	#endregion

	#region Create
	/// <summary>
	/// A player of the battle party, with its quest data, HP bar, camera and minimap cursor.
	/// </summary>
	private Player CreateInGamePlayer(UnitModel.Param unit, Vector3 pos, Quaternion rot, int layer)
	{
		Player player = CreatePlayer<Player>(unit.Card.modelId, pos, rot, layer);
		player.baseData = new InGameManager.Data();
		player.TeamID = (int)Relationship.Team.Player;
		player.motionType = unit.Card.motionType;
		player.SetupParameterFromUnitModel(unit);
		player.myTransform.parent = FriendRoot.transform;
		if (Singleton<StageManager>.IsValid())
		{
			player.MainCamera = Singleton<StageManager>.I.mainCamera;
		}
		player.SetupHpBar();
		friends.Add(player);
		charas.Add(player);
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null)
		{
			MiniMap.CursorType type = (layer == LayerMask.NameToLayer("Player")) ? MiniMap.CursorType.User : MiniMap.CursorType.Friend;
			Singleton<InGameManager>.I.InGameUI.MiniMap.AddChara(player, type);
		}
		return player;
	}

	private Character CreateEnemyPlayer(InGameManager.Enemy enemy, int modelId, Vector3 pos, Quaternion rot)
	{
		Player player = CreatePlayer<Player>(modelId, pos, rot, LayerMask.NameToLayer("Enemy"));
		if (enemy.param.weaponId > 0)
		{
			player.SetupWeapon(enemy.param.weaponId);
		}
		return player;
	}

	/// <summary>
	/// A monster of a model id S000TTTV (size S, type TTT): the class Monster_STTT where src has it,
	/// else the one of its size; its motions as GlobalDataManager read them.
	/// </summary>
	private Monster CreateMonster(int modelId, Vector3 pos, Quaternion rot)
	{
		int size = modelId / 10000000 % 10;
		int type = modelId / 10 % 10000;
		GameObject obj = InstantiateModel(modelId == 0 ? null : LoadAsset(GetMonsterModelPath(modelId)), pos, rot, "mns_" + modelId.ToString("00000000"));
		Monster monster = obj.GetComponent<Monster>();
		if (monster == null)
		{
			Type monsterClass = Type.GetType("Monster_" + size + type.ToString("000"));
			if (monsterClass == null || !typeof(Monster).IsAssignableFrom(monsterClass))
			{
				monsterClass = (size == 0) ? typeof(LowMonster) : (size == 1) ? typeof(MiddleMonster) : typeof(BossMonster);
			}
			monster = (Monster)obj.AddComponent(monsterClass);
		}
		monster.sizeType = (Monster.SizeType)Mathf.Clamp(size, 0, (int)Monster.SizeType.Max - 1);
		monster.MonsterType = type;
		monster.MonsterId = modelId;
		List<string> motions;
		if (Singleton<GlobalDataManager>.I.monsterMotions.TryGetValue(modelId, out motions))
		{
			foreach (string name in motions)
			{
				monster.AddAnimationClip(LoadAnimationClip(monster.GetAnimePath() + "/" + name, name), name);
			}
		}
		return monster;
	}

	private T CreatePlayer<T>(int modelId, Vector3 pos, Quaternion rot, int layer) where T : Player
	{
		GameObject obj = InstantiateModel(LoadAsset(CardModel.Param.GetModelPath(modelId)), pos, rot, "ply_" + modelId.ToString("00000000"));
		SetLayer(obj, layer);
		T player = obj.GetComponent<T>();
		if (player == null)
		{
			player = obj.AddComponent<T>();
		}
		return player;
	}

	private GameObject InstantiateModel(Object prefab, Vector3 pos, Quaternion rot, string name)
	{
		GameObject obj = (prefab != null) ? (Instantiate(prefab, pos, rot) as GameObject) : null;
		if (obj == null)
		{
			obj = new GameObject(name);
			// no model: the bare object carries the animation every model carries
			obj.AddComponent<Animation>();
			obj.transform.position = pos;
			obj.transform.rotation = rot;
		}
		return obj;
	}

	private GameObject CreateRoot(string name)
	{
		GameObject root = new GameObject(name);
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.objectRoot != null)
		{
			root.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;
		}
		else
		{
			root.transform.parent = transform;
		}
		return root;
	}

	private void RemoveCharacter(Character chara)
	{
		charas.Remove(chara);
		friends.Remove(chara);
		enemies.Remove(chara);
		if (myChara == chara)
		{
			myChara = null;
		}
		if (helper == chara)
		{
			helper = null;
		}
	}

	private static void SetLayer(GameObject obj, int layer)
	{
		if (layer < 0)
		{
			return;
		}
		foreach (Transform t in obj.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// The enemy AI asset: AISystem/Monster/AI + size + type (000) + AI number (00); a human enemy
	/// counts as size 3.
	/// </summary>
	private static string GetEnemyAIPath(Character chara, InGameManager.Enemy enemy)
	{
		Monster monster = chara as Monster;
		int size = (monster != null) ? (int)monster.sizeType : 3;
		int type = (monster != null) ? monster.MonsterType : 0;
		return "AISystem/Monster/AI" + size.ToString("0") + type.ToString("000") + enemy.param.ai.ToString("00");
	}
	#endregion

	#region Assets
	public static string GetMonsterModelPath(int modelId)
	{
		return string.Format(MonsterModelPathFormat, modelId);
	}

	/// <summary>
	/// The assets a battle needs for the enemies of a quest: models and their AI.
	/// </summary>
	public static List<string> GetEnemyAssetPaths(QuestGenerateModel.Param quest)
	{
		List<string> paths = new List<string>();
		foreach (QuestGenerateModel.Stage stage in quest.stageDatas)
		{
			foreach (QuestGenerateModel.Stage.EnemyParam param in stage.stageEnemyParams)
			{
				MonsterTable.Data data;
				if (!MonsterTable.Datas.TryGetValue(param.monsterId, out data))
				{
					continue;
				}
				int size = param.IsHuman ? 3 : data.modelId / 10000000 % 10;
				int type = param.IsHuman ? 0 : data.modelId / 10 % 10000;
				AddPath(paths, param.IsHuman ? CardModel.Param.GetModelPath(data.modelId) : GetMonsterModelPath(data.modelId));
				AddPath(paths, "AISystem/Monster/AI" + size.ToString("0") + type.ToString("000") + param.ai.ToString("00") + ".asset");
				if (param.IsHuman && param.weaponId > 0)
				{
					AddPath(paths, WeaponModel.GetModelPath(param.weaponId));
				}
			}
		}
		return paths;
	}

	private IEnumerator LoadPaths(List<string> paths)
	{
		if (paths.Count == 0)
		{
			yield break;
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	private static void AddUnitPaths(List<string> paths, UnitModel.Param unit, bool withVoice)
	{
		if (unit == null || unit.Card == null)
		{
			return;
		}
		AddPath(paths, CardModel.Param.GetModelPath(unit.Card.modelId));
		if (unit.Weapon != null)
		{
			AddPath(paths, WeaponModel.GetModelPath(unit.Weapon.weaponId));
		}
		if (withVoice)
		{
			foreach (string voice in SoundManager.GetAssetVoicePaths(unit.Card.cardId))
			{
				AddPath(paths, voice);
			}
		}
	}

	private static void AddPath(List<string> paths, string path)
	{
		if (!string.IsNullOrEmpty(path) && !paths.Contains(path))
		{
			paths.Add(path);
		}
	}

	/// <summary>
	/// A loaded asset; one that was not loaded through ResourceManager comes from Resources.
	/// </summary>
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

	private AnimationClip LoadAnimationClip(string path, string name)
	{
		AnimationClip clip;
		if (animationClips.TryGetValue(path, out clip) && clip != null)
		{
			return clip;
		}
		clip = Resources.Load(path, typeof(AnimationClip)) as AnimationClip;
		if (clip != null)
		{
			clip.name = name;
		}
		animationClips[path] = clip;
		return clip;
	}
	#endregion
}
