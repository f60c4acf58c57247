/*
 * Holds game-wide state on one singleton component: the player, config, account and common save
 * data, the current quest context, and tables decoded from binary assets. On Awake it restores
 * account, config and common save data from SaveData, or creates and writes fresh ones when the
 * account key is missing or reading throws. Config and common save data are written back whenever
 * the app pauses or quits. The Load coroutines request bytes assets from ResourceManager, parse
 * length-prefixed records into shared lists, arrays or dictionaries, and then call onComplete; a
 * missing asset or a parse error sends the game to the Fatal out-game scene.
 * GetPlacementObjectData and GetStageEnvironment read those tables, so the matching load has to
 * finish first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Other code reaches this instance through Singleton&lt;GlobalDataManager&gt;.I, as Awake does
/// when it reads the frame rate from m_Config.
/// </summary>
public class GlobalDataManager : Singleton<GlobalDataManager>
{
	/// <summary>
	/// One record of the ProjectileWeapon bytes asset, built by LoadProjectileWeaponData.
	/// isPerforate is not part of that record, so loaded entries keep it false.
	/// </summary>
	public class ProjectileWeapon
	{
		public int prefabId;

		public bool isPerforate;

		public bool isTrail;

		public SoundManager.SE se;

		public string scriptName;

		public float lifeTime;

		public int burstEffectId;

		public float burstRange;

		public bool isHorizontal;

		public bool isStartCenter;

		public bool isTargetDirection;
	}

	/// <summary>
	/// One record of the Environment bytes asset. The field defaults apply only to instances built
	/// elsewhere, because LoadStageEnvironmentData assigns every field from the file.
	/// </summary>
	public class StageEnvironment
	{
		public string screenPrefabName;

		public int spaceEffectId;

		public bool isSkyDome;

		public bool isCloudDome;

		public string projectorName;

		public float projectorSpeed;

		public Color mulColor = Color.white;

		public Color topColor = Color.white;

		public Color backColor = Color.white;

		public bool isFog = true;

		public Color projectorColor = new Color(1f, 1f, 1f, 0.15f);
	}

	/// <summary>
	/// Lives in the static m_UID, so it is shared across the class rather than per instance.
	/// CreateSaveData replaces it with a new instance whose counters are zero.
	/// </summary>
	public class UID
	{
		public ulong m_CardUID;

		public ulong m_WeaponUID;

		public ulong m_BuildingUID;
	}

	/// <summary>
	/// Stored under SaveData.Key.Account. Whether that key exists decides whether LoadSaveData
	/// tries to load at all. Fields start as empty strings rather than null.
	/// </summary>
	[System.Serializable]
	public class Account
	{
		public string token = string.Empty;
		public string userHash = string.Empty;

		public string mailAddress = string.Empty;

		public string gmailAddress = string.Empty;
	}

	/// <summary>
	/// CreateSaveData replaces this with a new instance.
	/// </summary>
	[System.Serializable]
	public class Environment
	{
		public DefaultWeaponModel.Param defaultWeapons = new DefaultWeaponModel.Param();
	}

	/// <summary>
	/// Values double as indices into colors, in the order Awake fills it. Max equals that array's
	/// length, so GetDefaultColor(Max) falls back to white.
	/// </summary>
	public enum ColorType
	{
		PlayerHp = 0,
		EnemyHp = 1,
		PlayerSp = 2,
		Max = 3
	}

	/// <summary>
	/// Serialized under SaveData.Key.CommonSaveData. SaveApplicationData and SaveProc put it into
	/// the save data, and LoadSaveData reads it back.
	/// </summary>
	[System.Serializable]
	public class CommonSaveData
	{
		[System.Serializable]
		public class ShowParam
		{
			public int hint;

			public int unitEdit;

			public int unitDetail;

			public int weaponDetail;
		}

		[System.Serializable]
		public class Sort
		{
			public ConfigModel.Param.SortType unitEditType;

			public ConfigModel.Param.SortOrder unitEditOrder;

			public ConfigModel.Param.SortType unitEnhanceType;

			public ConfigModel.Param.SortOrder unitEnhanceOrder;

			public ConfigModel.Param.SortType unitSellType;

			public ConfigModel.Param.SortOrder unitSellOrder;
		}

		/// <summary>
		/// Records what the player has already seen as plain lists. Every Set method calls the
		/// matching Is method first, so the lists never hold a duplicate. String checks treat null
		/// or empty as already seen, so those values are never stored. Integer ids are wrapped in
		/// sInt and matched on its n field.
		/// </summary>
		[System.Serializable]
		public class Read
		{
			public bool movie;

			public List<string> areaTalk = new List<string>();

			public List<string> locationTalk = new List<string>();

			public List<sInt> areaSpawn = new List<sInt>();

			public List<sInt> locationSpawn = new List<sInt>();

			public List<sInt> locationSpawnHard = new List<sInt>();

			public List<string> tutorial = new List<string>();

			public List<string> townBuilding = new List<string>();

			public List<sInt> townDecoration = new List<sInt>();

			/// <summary>
			/// Calling SetAreaTalk("a") twice leaves a single "a" in areaTalk, because the second
			/// call sees IsAreaTalk return true.
			/// </summary>
			public void SetAreaTalk(string name)
			{
				if (IsAreaTalk(name))
				{
					return;
				}
				areaTalk.Add(name);
			}

			public bool IsAreaTalk(string name)
			{
				// Null or empty reports as already read, which both blocks SetAreaTalk from
				// storing it and makes callers treat a missing talk name as done.
				if (string.IsNullOrEmpty(name))
				{
					return true;
				}
				return areaTalk.Contains(name);
			}

			public void SetLocationTalk(string name)
			{
				if (IsLocationTalk(name))
				{
					return;
				}
				locationTalk.Add(name);
			}

			public bool IsLocationTalk(string name)
			{
				if (string.IsNullOrEmpty(name))
				{
					return true;
				}
				return locationTalk.Contains(name);
			}

			public void SetAreaSpawn(int aId)
			{
				if (IsAreaSpawn(aId))
				{
					return;
				}
				areaSpawn.Add(new sInt(aId));
			}

			/// <summary>
			/// This is a linear search with List.Find; a non-null result means some entry has n
			/// equal to aId.
			/// </summary>
			public bool IsAreaSpawn(int aId)
			{
				return areaSpawn.Find(delegate(sInt i)
				{
					return i.n == aId;
				}) != null;
			}

			public void SetLocationSpawn(int lId)
			{
				if (IsLocationSpawn(lId))
				{
					return;
				}
				locationSpawn.Add(new sInt(lId));
			}

			public bool IsLocationSpawn(int lId)
			{
				return locationSpawn.Find(delegate(sInt i)
				{
					return i.n == lId;
				}) != null;
			}

			/// <summary>
			/// Kept in its own list apart from locationSpawn, so the same location id is tracked
			/// separately for hard difficulty.
			/// </summary>
			public void SetLocationSpawnHard(int lId)
			{
				if (IsLocationSpawnHard(lId))
				{
					return;
				}
				locationSpawnHard.Add(new sInt(lId));
			}

			public bool IsLocationSpawnHard(int lId)
			{
				return locationSpawnHard.Find(delegate(sInt i)
				{
					return i.n == lId;
				}) != null;
			}

			public void SetTutorial(string name)
			{
				if (IsTutorial(name))
				{
					return;
				}
				tutorial.Add(name);
			}

			public bool IsTutorial(string name)
			{
				if (string.IsNullOrEmpty(name))
				{
					return true;
				}
				return tutorial.Contains(name);
			}

			public void SetTownBuilding(string name)
			{
				if (IsTownBuilding(name))
				{
					return;
				}
				townBuilding.Add(name);
			}

			public bool IsTownBuilding(string name)
			{
				if (string.IsNullOrEmpty(name))
				{
					return true;
				}
				return townBuilding.Contains(name);
			}

			public void SetTownDecoration(int id)
			{
				if (IsTownDecoration(id))
				{
					return;
				}
				townDecoration.Add(new sInt(id));
			}

			public bool IsTownDecoration(int id)
			{
				return townDecoration.Find(delegate(sInt i)
				{
					return i.n == id;
				}) != null;
			}

			/// <summary>
			/// Each IsMet and IsLeave check only asks whether one fixed location talk key was
			/// recorded through SetLocationTalk. Renaming those talk keys changes the result of
			/// these checks.
			/// </summary>
			public bool IsMetKyle()
			{
				return IsLocationTalk("talk_quest_0001_after");
			}

			public bool IsMetHelena()
			{
				return IsLocationTalk("talk_quest_0002_before");
			}

			public bool IsMetBaron()
			{
				return IsLocationTalk("talk_quest_0003_after");
			}

			public bool IsMetRune()
			{
				return IsLocationTalk("talk_quest_0002_after");
			}

			public bool IsMetAiris()
			{
				return IsLocationTalk("talk_quest_0005_after");
			}

			public bool IsLeaveKyle()
			{
				return IsLocationTalk("talk_quest_0109_after");
			}
		}

		public int deckNo;

		public bool isLastDifficultHard;

		public bool isGameCenterSignedin;

		/// <summary>
		/// New save data starts these at -1 before any world, area or location is stored.
		/// </summary>
		public int lastWorldId = -1;

		public int lastAreaId = -1;

		public int lastLocationId = -1;

		public bool hasFirstRainbow = true;

		public ShowParam showParam = new ShowParam();

		public Sort sort = new Sort();

		public Read read = new Read();

		public ResourceSaveData res = new ResourceSaveData();

		/// <summary>
		/// 共通セーブデータを保存データに置く (端末へは SaveCache / SaveData.Save で書き出す)
		/// </summary>
		public void SaveProc()
		{
			SaveData.SetData(SaveData.Key.CommonSaveData, this);
		}
	}

	/// <summary>
	/// An entry of placementObjectDatas, addressed as [category][number] and decoded by
	/// LoadPlacementObjectData.
	/// </summary>
	public class PlacementObjectData
	{
		public string script;

		public bool isTargetable;

		public bool isBreakable;

		public bool isAttackable;
	}

	public const int HandUnitMaxNum = 4;

	public const int CardId_Hero = 10100000;

	public const int CardId_Heroine = 20600000;

	public const int CardId_Rival = 10400010;

	/// <summary>
	/// Built in Awake in ColorType order: PlayerHp green, EnemyHp red, PlayerSp magenta.
	/// </summary>
	public Color[] colors;

	/// <summary>
	/// Awake sets the first two team colors from colors[0] and colors[1], then adds blue and
	/// yellow.
	/// </summary>
	public Color[] TeamColors;

	public PlayerModel.Param m_Player = new PlayerModel.Param();

	public ConfigModel.Param m_Config = new ConfigModel.Param();

	public Environment m_Environment = new Environment();

	public Account m_Account = new Account();

	public CommonSaveData m_CommonSaveData = new CommonSaveData();

	/// <summary>
	/// The current quest context fields have no initializer, so they stay null until other code
	/// assigns them.
	/// </summary>
	public QuestEventListModel.Param m_CurrentEvent;

	public WorldModel.Param m_CurrentWorld;

	public AreaModel.Param m_CurrentArea;

	public LocationModel.Param m_CurrentLocation;

	public QuestModel.Param m_CurrentQuest;

	public QuestGenerateModel.Param m_CurrentGeneratedQuest;

	public Tutorual m_Tutorial = new Tutorual();

	/// <summary>
	/// Static, so it is not cleared when the component is rebuilt. Only CreateSaveData replaces it
	/// here.
	/// </summary>
	public static UID m_UID = new UID();

	/// <summary>
	/// Each entry's name becomes one version file path in UpdateAssetBundleVersionRequest.
	/// </summary>
	public List<BaseModel.AssetVersionInfo> m_AssetVersionInfos = new List<BaseModel.AssetVersionInfo>();

	/// <summary>
	/// Maps a key to an integer version. UpdateAssetBundleVersionRequest adds keys or overwrites
	/// their values.
	/// </summary>
	public Dictionary<string, int> m_AssetVersions = new Dictionary<string, int>();

	public Dictionary<string, StageData> m_StageDatas = new Dictionary<string, StageData>();

	public Dictionary<string, TextAsset> m_Maps = new Dictionary<string, TextAsset>();

	public Dictionary<string, UnityEngine.Object> m_MapchipPrefabs = new Dictionary<string, UnityEngine.Object>();

	public Dictionary<string, Texture2D> m_MapchipAttributeTextures = new Dictionary<string, Texture2D>();

	public InGameManager.SaveData inGame = new InGameManager.SaveData();

	public HelperInfo m_HelperInfo = new HelperInfo();

	public TownModel.Param m_FriendCity = new TownModel.Param();

	public TownMasterModel.Param townMaster = new TownMasterModel.Param();

	public List<ProjectileWeapon> projectileWeapons = new List<ProjectileWeapon>();

	public List<StageEnvironment> stageEnvironments = new List<StageEnvironment>();

	/// <summary>
	/// Maps a monster id to its motion names. LoadMonsterMotions clears it at the start of every
	/// call.
	/// </summary>
	public Dictionary<int, List<string>> monsterMotions = new Dictionary<int, List<string>>();

	/// <summary>
	/// Jagged array indexed [category][number]. It stays null until LoadPlacementObjectData
	/// succeeds, and rows for categories missing from the file stay null.
	/// </summary>
	public PlacementObjectData[][] placementObjectDatas;

	/// <summary>
	/// Holds Unity's Screen.sleepTimeout codes: -2 (SleepTimeout.SystemSetting) when sleep is
	/// allowed, -1 (SleepTimeout.NeverSleep) when it is not.
	/// </summary>
	private int sleepTimeout = -2;

	/// <summary>
	/// Delay in seconds that SetSleepTimeOutEnableCoroutine waits before applying sleepTimeout.
	/// </summary>
	private float sleepTimeoutChangeTimer;

	/// <summary>
	/// Forwards to m_HelperInfo.Unit. It reads as null and ignores assignments when m_HelperInfo is
	/// null.
	/// </summary>
	public UnitModel.Param m_Helper
	{
		get
		{
			return (m_HelperInfo != null) ? m_HelperInfo.Unit : null;
		}
		set
		{
			if (m_HelperInfo != null)
			{
				m_HelperInfo.Unit = value;
			}
		}
	}

	public bool IsReturnQuest
	{
		get;
		set;
	}

	/// <summary>
	/// Save data is loaded before the frame rate is set, so the rate comes from the saved config,
	/// or from a fresh ConfigModel.Param after CreateSaveData.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Debug.Log((object)"[System] awake mutual data manager");
		if (!LoadSaveData())
		{
			Debug.LogWarning((object)"[System] save data load failed. create new save data.");
			CreateSaveData();
		}
		else
		{
			Debug.Log((object)"[System] save data load success.");
		}
		Application.targetFrameRate = Singleton<GlobalDataManager>.I.m_Config.GetTargetFrameRate();
		// With enable true and no delay, the device goes back to its system sleep setting on the
		// next frame.
		SetSleepTimeOutEnable(true);
		colors = new Color[3]
		{
			Color.green,
			Color.red,
			Color.magenta
		};
		// Index 0 and 1 copy the default player and enemy HP colors. The array is built after
		// colors, because it reads from it.
		TeamColors = new Color[4]
		{
			colors[0],
			colors[1],
			Color.blue,
			Color.yellow
		};
		IsReturnQuest = false;
	}

	/// <summary>
	/// Example: EnemyHp is 1, which is below colors.Length 3, so the result is red. Max is 3, which
	/// fails the check, so the result is white.
	/// </summary>
	public Color GetDefaultColor(ColorType colorType)
	{
		int num = (int)colorType;
		if (num < colors.Length)
		{
			return colors[num];
		}
		return Color.white;
	}

	/// <summary>
	/// Each URL is NetworkManager.APP_HOST with a fixed path appended. No separator is inserted, so
	/// the host string has to end with one.
	/// </summary>
	public static string NotificationUrl_News
	{
		get
		{
			return NetworkManager.APP_HOST + "news";
		}
	}

	public static string NotificationUrl_Help
	{
		get
		{
			return NetworkManager.APP_HOST + "help";
		}
	}

	public static string NotificationUrl_Agreement_Play
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/terms";
		}
	}

	public static string NotificationUrl_Agreement_Crystal
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/currency";
		}
	}

	public static string NotificationUrl_Agreement_Syotori
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/commercial";
		}
	}

	public static string NotificationUrl_Agreement_Kessai
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/found";
		}
	}

	public void AdjustmentItems()
	{
	}

	/// <summary>
	/// Returns false without touching any field when no account is stored. Any exception from
	/// GetData also returns false, and Awake then calls CreateSaveData. Fields assigned before the
	/// exception stay in place until CreateSaveData overwrites them.
	/// </summary>
	private bool LoadSaveData()
	{
		if (!SaveData.HasKey(SaveData.Key.Account))
		{
			return false;
		}
		try
		{
			m_Account = SaveData.GetData<Account>(SaveData.Key.Account);
			// NetworkManager's temporary token is cleared whenever the account is loaded here or
			// recreated in CreateSaveData.
			Singleton<NetworkManager>.I.m_TokenTemp = null;
			m_Config = SaveData.GetData<ConfigModel.Param>(SaveData.Key.Config);
			m_CommonSaveData = SaveData.GetData<CommonSaveData>(SaveData.Key.CommonSaveData);
		}
		catch
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The new Account is written at once, and SaveApplicationData then writes config and common
	/// data and flushes. The next LoadSaveData therefore finds the account key. Player, UID and
	/// Environment are reset in memory only.
	/// </summary>
	public void CreateSaveData()
	{
		m_Account = new Account();
		Singleton<NetworkManager>.I.m_TokenTemp = null;
		SaveData.SetData(SaveData.Key.Account, m_Account);
		m_UID = new UID();
		m_Config = new ConfigModel.Param();
		m_CommonSaveData = new CommonSaveData();
		m_Environment = new Environment();
		m_Player = new PlayerModel.Param();
		SaveApplicationData();
	}

	private void OnApplicationQuit()
	{
		ApplicationSuspend();
	}

	/// <summary>
	/// Both pausing and quitting save through ApplicationSuspend. Resuming calls ApplicationResume,
	/// which does nothing.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			ApplicationSuspend();
		}
		else
		{
			ApplicationResume();
		}
	}

	private void ApplicationSuspend()
	{
		SaveApplicationData();
	}

	/// <summary>
	/// Only Config and CommonSaveData are put into the save data here; Account is not included.
	/// SaveData.Save is called last, after both SetData calls.
	/// </summary>
	public void SaveApplicationData()
	{
		SaveData.SetData(SaveData.Key.Config, m_Config);
		SaveData.SetData(SaveData.Key.CommonSaveData, m_CommonSaveData);
		SaveData.Save();
	}

	/// <summary>
	/// 保存データを端末に書き出す: url is the key of the local cache entry (T) being saved, whose
	/// content was put in the save data before (e.g. CommonSaveData.SaveProc for LocalCommonSaveData).
	/// </summary>
	public static void SaveCache<T>(string url) where T : BaseModel
	{
		// SaveData.Save takes no key, so T and url are used only in this log line.
		Debug.Log("[Save] " + typeof(T).Name + ": " + url);
		SaveData.Save();
	}

	/// <summary>
	/// Deletes the InGame key, sets inGame to null and flushes. Code that reads inGame afterwards
	/// has to handle null.
	/// </summary>
	public void SaveAndClearInGameKey()
	{
		SaveData.DeleteKey(SaveData.Key.InGame);
		Singleton<GlobalDataManager>.I.inGame = null;
		SaveData.Save();
	}

	private void ApplicationResume()
	{
	}

	/// <summary>
	/// Saves first, then loads EmptyScene by the enum's name. ClearCache and SoftReset differ only
	/// in the IsClearCache flag that EmptyScene reads.
	/// </summary>
	public void ClearCache()
	{
		SaveApplicationData();
		EmptyScene.IsClearCache = true;
		Application.LoadLevel(SceneManager.Scene.EmptyScene.ToString());
	}

	public void SoftReset()
	{
		SaveApplicationData();
		EmptyScene.IsClearCache = false;
		Application.LoadLevel(SceneManager.Scene.EmptyScene.ToString());
	}

	public void LoadPlacementObjectDataRequest(Action onComplete)
	{
		// The coroutine runs on this component, so Unity stops it if this object is disabled or
		// destroyed.
		StartCoroutine(LoadPlacementObjectData(onComplete));
	}

	/// <summary>
	/// Each record is an int32 category, an int32 number, an int32 script length followed by that
	/// many UTF-8 bytes, then three one-byte bools. With isPreload the callback returns before
	/// parsing, so nothing is stored and onComplete is not called.
	/// </summary>
	public IEnumerator LoadPlacementObjectData(Action onComplete, bool isPreload = false)
	{
		string path = AssetModel.Data.GetBytesAssetPath("PlacementObject");
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, delegate(AssetModel asset)
		{
			if (isPreload)
			{
				return;
			}
			if (asset == null)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
			else if ((UnityEngine.Object)asset.asset == (UnityEngine.Object)null)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
			else
			{
				TextAsset textAsset2 = (TextAsset)asset.asset;
				try
				{
					using (System.IO.Stream input = new System.IO.MemoryStream(textAsset2.bytes))
					{
						using (System.IO.BinaryReader reader = new System.IO.BinaryReader(input))
						{
							// rp mirrors the bytes consumed, and the loop ends when it reaches the
							// stream length. A truncated record makes a read throw, the catch
							// sends the game to Fatal, and onComplete is skipped.
							int rp = 0;
							int end = (int)reader.BaseStream.Length;
							Dictionary<int, Dictionary<int, PlacementObjectData>> datas = new Dictionary<int, Dictionary<int, PlacementObjectData>>();
							int max = 0;
							while (rp < end)
							{
								int category = reader.ReadInt32();
								rp += 4;
								int number = reader.ReadInt32();
								rp += 4;
								int scriptLength = reader.ReadInt32();
								rp += 4;
								byte[] scriptBytes = reader.ReadBytes(scriptLength);
								rp += scriptLength;
								// Converting UTF-8 bytes to UTF-16 and decoding them as UTF-16
								// gives the same string as decoding the UTF-8 directly.
								byte[] sjisBytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, scriptBytes);
								string script = System.Text.Encoding.Unicode.GetString(sjisBytes);
								// max records the highest category seen, so the row array can be
								// sized to reach it.
								if (!datas.ContainsKey(category))
								{
									datas.Add(category, new Dictionary<int, PlacementObjectData>());
									if (max < category)
									{
										max = category;
									}
								}
								if (!datas[category].ContainsKey(number))
								{
									datas[category].Add(number, new PlacementObjectData());
								}
								// If a category and number repeat, the later record overwrites the
								// fields of the same object.
								datas[category][number].script = script;
								datas[category][number].isTargetable = reader.ReadBoolean();
								rp++;
								datas[category][number].isBreakable = reader.ReadBoolean();
								rp++;
								datas[category][number].isAttackable = reader.ReadBoolean();
								rp++;
							}
							// Example: categories 0 and 3 give max 3, raised here to 4 rows, and
							// rows 1 and 2 stay null. A row whose numbers are 1 and 5 gets 6
							// slots, with slots 0, 2, 3 and 4 left null.
							max++;
							placementObjectDatas = new PlacementObjectData[max][];
							for (int i = 0; i < max; i++)
							{
								Dictionary<int, PlacementObjectData> dic2;
								if (!datas.TryGetValue(i, out dic2))
								{
									continue;
								}
								int num2 = 0;
								foreach (int key in dic2.Keys)
								{
									if (num2 < key)
									{
										num2 = key;
									}
								}
								placementObjectDatas[i] = new PlacementObjectData[num2 + 1];
								foreach (KeyValuePair<int, PlacementObjectData> kvp2 in dic2)
								{
									placementObjectDatas[i][kvp2.Key] = kvp2.Value;
								}
							}
						}
					}
				}
				catch
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}, true, isPreload));
	}

	public PlacementObjectData GetPlacementObjectData(int id)
	{
		// The id packs the category above 10000 and the number below it. Example: 30012 gives
		// category 3 and number 12. The result is null when that category row is null; the
		// indexing needs the data loaded and both parts inside the array bounds.
		int num = id / 10000;
		int num2 = id % 10000;
		if (placementObjectDatas[num] != null)
		{
			return placementObjectDatas[num][num2];
		}
		return null;
	}

	public void LoadProjectileWeaponDataRequest(Action onComplete)
	{
		StartCoroutine(LoadProjectileWeaponData(onComplete));
	}

	public IEnumerator LoadProjectileWeaponData(Action onComplete, bool isPreload = false)
	{
		// The list is cleared before the request. With isPreload the callback returns before
		// parsing, so the list stays empty.
		projectileWeapons.Clear();
		string path = AssetModel.Data.GetBytesAssetPath("ProjectileWeapon");
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, delegate(AssetModel asset)
		{
			if (isPreload)
			{
				return;
			}
			if (asset == null)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
			else if ((UnityEngine.Object)asset.asset == (UnityEngine.Object)null)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
			else
			{
				TextAsset textAsset2 = (TextAsset)asset.asset;
				try
				{
					using (System.IO.Stream input = new System.IO.MemoryStream(textAsset2.bytes))
					{
						using (System.IO.BinaryReader data = new System.IO.BinaryReader(input))
						{
							int rp = 0;
							int end = (int)data.BaseStream.Length;
							while (rp < end)
							{
								// Field order: int32 prefabId, bool isTrail, a length-prefixed SE
								// name, a length-prefixed script name, float lifeTime, int32
								// burstEffectId, float burstRange, then three bools.
								int prefabId = data.ReadInt32();
								rp += 4;
								bool isTrail = data.ReadBoolean();
								rp++;
								int length = data.ReadInt32();
								rp += 4;
								byte[] bytes = data.ReadBytes(length);
								rp += length;
								byte[] asSJIS = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, bytes);
								string se = System.Text.Encoding.Unicode.GetString(asSJIS);
								length = data.ReadInt32();
								rp += 4;
								bytes = data.ReadBytes(length);
								rp += length;
								asSJIS = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, bytes);
								string scriptName = System.Text.Encoding.Unicode.GetString(asSJIS);
								float lifeTime = data.ReadSingle();
								rp += 4;
								int burstEffectId = data.ReadInt32();
								rp += 4;
								float burstRange = data.ReadSingle();
								rp += 4;
								bool isHorizontal = data.ReadBoolean();
								rp++;
								bool isStartCenter = data.ReadBoolean();
								rp++;
								bool isTargetDirection = data.ReadBoolean();
								rp++;
								ProjectileWeapon projectileWeapon = new ProjectileWeapon();
								projectileWeapon.prefabId = prefabId;
								projectileWeapon.isTrail = isTrail;
								// An SE name that does not parse is swallowed, and se keeps the
								// enum's default value instead of failing the whole load.
								try
								{
									projectileWeapon.se = (SoundManager.SE)Enum.Parse(typeof(SoundManager.SE), se);
								}
								catch
								{
								}
								projectileWeapon.scriptName = scriptName;
								projectileWeapon.lifeTime = lifeTime;
								projectileWeapon.burstEffectId = burstEffectId;
								projectileWeapon.burstRange = burstRange;
								projectileWeapon.isHorizontal = isHorizontal;
								projectileWeapon.isStartCenter = isStartCenter;
								projectileWeapon.isTargetDirection = isTargetDirection;
								projectileWeapons.Add(projectileWeapon);
							}
						}
					}
				}
				catch
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}, true, isPreload));
	}

	public void LoadStageEnvironmentDataRequest(Action onComplete)
	{
		StartCoroutine(LoadStageEnvironmentData(onComplete));
	}

	public IEnumerator LoadStageEnvironmentData(Action onComplete, bool isPreload = false)
	{
		// Like the projectile loader, this clears the list first, so a preload call leaves it
		// empty.
		stageEnvironments.Clear();
		string path = AssetModel.Data.GetBytesAssetPath("Environment");
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, delegate(AssetModel asset)
		{
			if (isPreload)
			{
				return;
			}
			if (asset == null)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
			else if ((UnityEngine.Object)asset.asset == (UnityEngine.Object)null)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
			else
			{
				TextAsset textAsset2 = (TextAsset)asset.asset;
				try
				{
					using (System.IO.Stream input = new System.IO.MemoryStream(textAsset2.bytes))
					{
						using (System.IO.BinaryReader data = new System.IO.BinaryReader(input))
						{
							int rp = 0;
							int end = (int)data.BaseStream.Length;
							while (rp < end)
							{
								// Each record holds three RGB triples of int32 values for mul, top
								// and back, then screen prefab name, spaceEffectId, the sky, cloud
								// and fog bools, projector name and speed, and finally an RGBA
								// projector color.
								StageEnvironment env = new StageEnvironment();
								int r = data.ReadInt32();
								rp += 4;
								int g = data.ReadInt32();
								rp += 4;
								int b = data.ReadInt32();
								rp += 4;
								// Components are divided by 255. Example: 255, 128, 0 becomes (1,
								// about 0.502, 0) with alpha fixed at 1.
								env.mulColor = new Color((float)r / 255f, (float)g / 255f, (float)b / 255f, 1f);
								r = data.ReadInt32();
								rp += 4;
								g = data.ReadInt32();
								rp += 4;
								b = data.ReadInt32();
								rp += 4;
								env.topColor = new Color((float)r / 255f, (float)g / 255f, (float)b / 255f, 1f);
								r = data.ReadInt32();
								rp += 4;
								g = data.ReadInt32();
								rp += 4;
								b = data.ReadInt32();
								rp += 4;
								env.backColor = new Color((float)r / 255f, (float)g / 255f, (float)b / 255f, 1f);
								env.screenPrefabName = GetStringAndStep(data, ref rp);
								env.spaceEffectId = data.ReadInt32();
								rp += 4;
								env.isSkyDome = data.ReadBoolean();
								rp++;
								env.isCloudDome = data.ReadBoolean();
								rp++;
								env.isFog = data.ReadBoolean();
								rp++;
								env.projectorName = GetStringAndStep(data, ref rp);
								env.projectorSpeed = data.ReadSingle();
								rp += 4;
								r = data.ReadInt32();
								rp += 4;
								g = data.ReadInt32();
								rp += 4;
								b = data.ReadInt32();
								rp += 4;
								int a = data.ReadInt32();
								rp += 4;
								env.projectorColor = new Color((float)r / 255f, (float)g / 255f, (float)b / 255f, (float)a / 255f);
								stageEnvironments.Add(env);
							}
						}
					}
				}
				catch
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}, true, isPreload));
	}

	/// <summary>
	/// Reads an int32 length and then that many UTF-8 bytes, advancing pos by 4 plus length.
	/// Example: a length of 5 moves pos by 9.
	/// </summary>
	private string GetStringAndStep(System.IO.BinaryReader br, ref int pos)
	{
		int length = br.ReadInt32();
		pos += 4;
		byte[] bytes = br.ReadBytes(length);
		pos += length;
		byte[] asSJIS = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, bytes);
		return System.Text.Encoding.Unicode.GetString(asSJIS);
	}

	public StageEnvironment GetStageEnvironment(Refer.StageCategory category, Refer.TimeZone timeZone, Refer.Weather weather)
	{
		// The table is laid out as 6 weathers per time zone and 36 entries per category. Example:
		// category 1, time zone 2, weather 3 gives 3 + 12 + 36 = 51. Indices past the loaded count
		// return null.
		int num = (int)weather + (int)timeZone * 6 + (int)category * 36;
		if (num < stageEnvironments.Count)
		{
			return stageEnvironments[num];
		}
		return null;
	}

	public IEnumerator LoadMonsterMotions(List<int> monsterIds, Action onComplete, bool isPreload = false)
	{
		monsterMotions.Clear();
		List<string> paths = new List<string>();
		foreach (int monsterId in monsterIds)
		{
			// Ids are zero-padded to eight digits, so 1234 becomes "anim_00001234".
			paths.Add(AssetModel.Data.GetBytesAssetPath("anim_" + monsterId.ToString("00000000")));
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel assets)
		{
			if (isPreload)
			{
				return;
			}
			if (assets == null)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
			else
			{
				int num = 0;
				foreach (string path in paths)
				{
					// paths was built in the same order as monsterIds, so num pairs each asset
					// with its id. A missing asset or empty asset goes to Fatal and stops without
					// calling onComplete.
					AssetModel asset = assets.results[path];
					if (asset == null)
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						return;
					}
					if ((UnityEngine.Object)asset.asset == (UnityEngine.Object)null)
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						return;
					}
					List<string> list = new List<string>();
					TextAsset textAsset2 = (TextAsset)asset.asset;
					using (System.IO.Stream input = new System.IO.MemoryStream(textAsset2.bytes))
					{
						using (System.IO.BinaryReader br = new System.IO.BinaryReader(input))
						{
							int rp = 0;
							// Each motion file is an int32 count followed by that many
							// length-prefixed strings.
							int motionCount = br.ReadInt32();
							rp += 4;
							for (int i = 0; i < motionCount; i++)
							{
								list.Add(GetStringAndStep(br, ref rp));
							}
						}
					}
					// monsterIds must not repeat, because Dictionary.Add throws on a second copy
					// of the same id.
					monsterMotions.Add(monsterIds[num], list);
					num++;
				}
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}, true, isPreload));
	}

	public void SetSleepTimeOutEnable(bool enable, float time = 0f)
	{
		// The coroutine is stopped and restarted by name, so only the latest request takes effect.
		// StopCoroutine with a string only stops coroutines started with a string, which is why
		// both calls here use one. Example: (false, 3) sets Screen.sleepTimeout to -1 after three
		// seconds.
		base.StopCoroutine("SetSleepTimeOutEnableCoroutine");
		sleepTimeout = ((!enable) ? (-1) : (-2));
		sleepTimeoutChangeTimer = time;
		base.StartCoroutine("SetSleepTimeOutEnableCoroutine");
	}

	private IEnumerator SetSleepTimeOutEnableCoroutine()
	{
		yield return new WaitForSeconds(sleepTimeoutChangeTimer);
		Screen.sleepTimeout = sleepTimeout;
	}

	public void UpdateAssetBundleVersionRequest(Action onComplete)
	{
		List<string> pathes = new List<string>();
		foreach (BaseModel.AssetVersionInfo a in m_AssetVersionInfos)
		{
			// Each version info name maps to the file "_Version/i/<name>.txt".
			string item = "_Version/i/" + a.name + ".txt";
			pathes.Add(item);
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(pathes, this, delegate(AssetsModel assets)
		{
			foreach (KeyValuePair<string, AssetModel> result in assets.results)
			{
				TextAsset textAsset = (result.Value.asset as TextAsset);
				string text = textAsset.text;
				// Each line is read as "key,version". Lines with fewer than two fields, or a
				// version that is not an integer, are skipped. Example: "ui,12" stores 12 under
				// "ui", and a later line with the same key overwrites it.
				string[] array = text.Split('\n');
				for (int i = 0; i < array.Length; i++)
				{
					string[] array2 = array[i].Split(',');
					if (array2.Length > 1)
					{
						string key = array2[0];
						int result2 = 0;
						string text2 = array2[1];
						if (int.TryParse(text2, out result2))
						{
							if (m_AssetVersions.ContainsKey(key))
							{
								m_AssetVersions[key] = result2;
							}
							else
							{
								m_AssetVersions.Add(key, result2);
							}
						}
					}
				}
			}
			// onComplete is called after every loaded file has been merged into m_AssetVersions.
			onComplete();
		}, true, false);
	}

	public UnitModel.Param GetCurrentEquipment(string ucId)
	{
		// Returns null when there is no player or no deck list.
		UnitModel.Param param = null;
		if (m_Player == null)
		{
			return null;
		}
		if (m_Player.decks == null)
		{
			return null;
		}
		List<UnitModel.Param> equipments = new List<UnitModel.Param>();
		// Collects units from every deck whose uwId is not "0", keeping deck order.
		m_Player.decks.ForEach(delegate(DeckModel.Param deck)
		{
			IEnumerable<UnitModel.Param> collection = from u in deck.units
			where u.uwId != "0"
			select u;
			equipments.AddRange(collection);
		});

		// If the same ucId appears in several decks, the first match in that order is returned;
		// otherwise the result is null.
		var query = from u in equipments where u.ucId == ucId select u;
		if (query.Count() > 0)
		{
			param = LinqEx.First(query);
		}
		return param;
	}
}
