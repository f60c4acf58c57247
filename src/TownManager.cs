/*
 * Runs the town scene: Awake builds the UI panels, Start loads the sky, ship and cut-scene assets,
 * and Setup loads master data, the town to show (the player's own or a friend's), the models, the
 * buildings, the field, the path grid and the citizens before handing control to a StateContext.
 * The shared state includes Data, the buildings list, the road and region cell lists, the
 * character lists and a nesting counter that blocks UI input. Server calls share one pattern:
 * InRegulateUI before the request, OutRegulateUI in the callback, and on error a Yes/No dialog
 * that either retries the whole method or switches to the Fatal scene. Suspend tears the scene
 * down and Resume rebuilds it through Setup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

// 町管理
public class TownManager : Singleton<TownManager>
{
	/// <summary>
	/// Request payload that pairs a server path with one id; the path is static, so every instance
	/// shares it.
	/// </summary>
	public class RequestObjectDelete
	{
		public static string path = "ajax/city/delete";
		public int id;
	}

	/// <summary>
	/// Selected by Setup: MyHome loads the player's own town into Data, and Odekake loads the
	/// friend named by OdekakeFriendInfo. Touch input, MainMenu and the carpenter menu respond only
	/// in MyHome.
	/// </summary>
	public enum PlayingMode
	{
		MyHome = 0,
		Odekake,
		Max
	}

	/// <summary>
	/// ChangeScene stores one of these in nextScene before entering TownStateCleanup, so the
	/// destination is already set when that state runs.
	/// </summary>
	public enum NextScene
	{
		OutGame = 0,
		Odekake,
		ResetSaveData,
		Max
	}

	/// <summary>
	/// OnTouchDown compares CurrentState.GetID() with (int)StateID.Idle, so the integer values
	/// matter; reordering the members would change which state accepts taps.
	/// </summary>
	public enum StateID
	{
		Setup = 0,
		Idle,
		Walking,
		ActionMove,
		Cleanup,
		InTheBath,
		AppearEvent,
		Max
	}

	/// <summary>
	/// Read from Building.Data.actionMode in OnActionComplete: InAjitoMove may switch to the Inn
	/// scene, InBathMove enters TownStateInTheBath, and any other value does nothing.
	/// </summary>
	public enum ActionMode
	{
		None = 0,
		InAjitoMove,
		InBathMove,
		Max
	}

	/// <summary>
	/// Read from Building.Data.actionParam when the action is InAjitoMove; only Town has a branch,
	/// so other values end the action without a scene change.
	/// </summary>
	public enum InHouseMoveParam
	{
		None = 0,
		Town,
		Max
	}

	/// <summary>
	/// Six sizes, numbered 0 to 5, the same count as the entries in each of the three model-name
	/// arrays below.
	/// </summary>
	public enum BuildingModelSize 
	{
		Size1x1 = 0,
		Size2x2,
		Size3x2,
		Size3x3,
		Size4x3,
		Size4x4,
		Max
	}

	/// <summary>
	/// Outline distances written to CameraManager: the edit pair is applied by SetupEditMode,
	/// CleanupWalkingMode and CleanupBath, and the walk pair by SetupWalkingMode and SetupBath.
	/// </summary>
	const float outlineEditMinDistanceSize = 0.0005f;
	const float outlineEditMaxDistanceSize = 0.0001f;
	const float outlineWalkMinDistanceSize = 0.001f;
	const float outlineWalkMaxDistanceSize = 0.002f;

	/// <summary>
	/// Created in Awake under UIManager.UIParent; every town menu is found as a named child of it,
	/// and Cleanup, Suspend and Resume toggle it as a whole.
	/// </summary>
	public GameObject TownPanel { get; private set; }

	/// <summary>
	/// Instantiated in Awake and destroyed only in OnDestroy; Cleanup and Suspend leave it alive.
	/// </summary>
	GameObject fieldPanel;
	/// <summary>
	/// Parent transform for every Building instantiated by Build.
	/// </summary>
	[SerializeField] GameObject buildingRoot;
	public GameObject BuildingRoot { get { return buildingRoot; } }
	[SerializeField] TownCamera townCamera;
	public TownCamera MainCamera { get { return townCamera; } }
	public Camera BuildingCamera;
	public Camera PlayerCanera;
	public TownMainMenu MainMenu { get; private set; }
	public BuildingMenu BuildingMenu { get; private set; }
	public BuildingInfoMenu BuildingInfoMenu { get; private set; }
	public UI_BuildingConfirm BuildingConfirmMenu { get; private set; }
	public BuildingMoveMenu MoveMenu { get; private set; }
	/// <summary>
	/// Opened by SetupData only in Odekake mode, with OdekakeFriendInfo; closed in MyHome mode.
	/// </summary>
	OdekakeMenu odekakeMenu;
	CarpenterMenu carpenterMenu;
	public UI_GiftMenu GiftMenu { get; private set; }

	/// <summary>
	/// Full-screen overlay parented to SystemGUIParent; InRegulateUI shows it and OutRegulateUI
	/// hides it once the nesting counter drops to zero.
	/// </summary>
	public GameObject OverAllObject;

	UI_RegionUpgrade regionUpgradeMenu;

	/// <summary>
	/// Carpenters spawned by GetCarpenter. Update destroys and removes each one whose controller
	/// has reached StepID.Idle, and GetWorkCarpenters counts the entries that are not returning.
	/// </summary>
	List<Character> carpenterList = new List<Character>();

	/// <summary>
	/// Every placed building. The inner Build adds one only after its model has loaded, and
	/// DestroyBuilding removes it; placement checks and tap hit tests walk this list.
	/// </summary>
	List<Building> buildings = new List<Building>();
	public List<Building> Buildings { get { return buildings; } set { buildings = value; } }
	/// <summary>
	/// Set by Build to the building whose bId is 0. It is the spawn point for carpenters and
	/// region-upgrade carpenters, and, when set, for the walking-mode player.
	/// </summary>
	public Building CityBases { get; private set; }

	/// <summary>
	/// Assigned in Setup from GlobalDataManager: m_Player.town in MyHome mode, m_FriendCity
	/// otherwise.
	/// </summary>
	public TownModel.Param Data { get; private set; }
	public FriendInfo OdekakeFriendInfo { get; set; }

	/// <summary>
	/// Character scale used in edit mode; walking mode and the bath use Vector3.one instead.
	/// </summary>
	Vector3 walkCharactorScale = new Vector3(2.0f, 2.0f, 2.0f);
	/// <summary>
	/// Last scale applied by SetCharactorScale; AddCitizen, GetCarpenter and the region-upgrade
	/// carpenters copy it so new characters match the current mode.
	/// </summary>
	public Vector3 CharactorScale { get; private set; }

	/// <summary>
	/// Town state machine; Update drives it each frame, and Setup, ChangeScene, OnAction and
	/// OnActionComplete replace its state.
	/// </summary>
	StateContext<TownManager> state = new StateContext<TownManager>();
	public StateContext<TownManager> State { get { return state; } }

	/// <summary>
	/// A building that is being placed and is not yet confirmed. SetConstructBuilding destroys the
	/// previous one first, while ClearConstructBuilding only forgets it and leaves the object
	/// alive.
	/// </summary>
	Building constructBuilding;
	/// <summary>
	/// Building found under the finger on touch down. OnTouchUp selects a building only if the same
	/// one is under the finger on touch up.
	/// </summary>
	Building tapTarget = null;
	/// <summary>
	/// Screen position of the last accepted touch down; OnTouchUp centres its 16-pixel tolerance
	/// box on it and then resets it to zero.
	/// </summary>
	Vector2  tapPos    = Vector2.zero;

	// 道の位置
	public List<TownMasterModel.RegionPos> RoadPosList = new List<TownMasterModel.RegionPos>();
	// 正常な領域
	public List<TownMasterModel.RegionPos> RegionPosList = new List<TownMasterModel.RegionPos>();

	/// <summary>
	/// While true, both touch handlers return at once, so buildings can't be selected during
	/// walking.
	/// </summary>
	bool isWalkingMode; // 探索モード（歩き回るモード）
	public bool IsWalkingMode { get { return isWalkingMode; } set { isWalkingMode = value; } }
	public PlayingMode NowPlayingMode;
	public NextScene nextScene;

	/// <summary>
	/// Bounding box, in grid coordinates, of the unlocked cells found by SetupFieldModel.
	/// </summary>
	public Rect FieldValidRect { get; private set; }

	/// <summary>
	/// Characters created by SetupBath; CleanupBath destroys them and clears the list.
	/// </summary>
	List<TownCharacter> bathCharas = new List<TownCharacter>();
	/// <summary>
	/// Citizens created by AddCitizen; each one's Index is its position in this list at creation
	/// time.
	/// </summary>
	List<TownCharacter> walkCharas = new List<TownCharacter>();

	public bool IsFirstTown = true;

	/// <summary>
	/// Kept in fields so Suspend can destroy a logo whose presentation coroutine was cut short.
	/// </summary>
	GameObject completeLogo;
	GameObject rankUpLogo;

	GameObject skyModel;
	GameObject shipModel;
	GameObject fieldMode;

	//-----------------------------
	//m_Talkに関する変数
	public UI_Talk m_Talk;
	/// <summary>
	/// Nesting depth of InRegulateUI calls. For example, two overlapping requests raise it to 2;
	/// the first response lowers it to 1 and input stays blocked; the second lowers it to 0 and
	/// input is released.
	/// </summary>
	int regulateUICount = 0;
	public bool IsRegulateUI { get; protected set; }
	public bool IsRegulateCamera { get; protected set; }
	/// <summary>
	/// Set by StartCharaEvolu and cleared after the result dialog in StartCharaEvoluEnd; while it
	/// is true, Setup keeps the current m_Player.town instead of requesting it again.
	/// </summary>
	public bool IsEvolu { get; protected set; }
	public int EvoluCardId { get; protected set; }
	/// <summary>
	/// LoadCommonBuildingModels preloads these names through GetPrefabPath; empty entries are
	/// skipped, and duplicate paths are loaded once.
	/// </summary>
	public static string[] fukuroModelNames =
	{
		"fukuro_01",
		"fukuro_02",
		"",
		"fukuro_03",
		"",
		"fukuro_04"
	};
	public static string[] constructModelNames =
	{
		"",
		"bld_00006900",
		"bld_00007000",
		"bld_00007100",
		"bld_00007200",
		"bld_00007300"
	};
	public static string[] completeModelNames =
	{
		"",
		"bld_00007400",
		"bld_00007500",
		"bld_00007600",
		"bld_00007700",
		"bld_00007800"
	};

	/// <summary>
	/// Sequencing flags: the rank-up coroutine waits while IsConstructComplete is set, and the
	/// region-upgrade coroutine waits while either flag is set.
	/// </summary>
	bool IsConstructComplete;
	bool IsConstructRankup;
	public Texture2D waterNormal;
	public Texture2D waterProjector;
	/// <summary>
	/// Scrolled by Update; only x changes, and it stays within 0 to 5.
	/// </summary>
	Vector2 waterOffset = Vector2.zero;

	/// <summary>
	/// Water materials found by SetupFieldModel; cleared and refilled each time the field model is
	/// rebuilt.
	/// </summary>
	List<Material> waterMaterials = new List<Material>();
	//----------------------------
	// 挨拶を連続で送らないようにする
	bool bGreetRequest = false;
	//----------------------------
	// 簡易会話を処理する
	UI_SimpleTalk m_SimpleTalk;
	//----------------------------
	// 指キラキラ
	UI_Finger m_Finger;
	//----------------------------
	public const string pathCutScene = "CutScene/Prefabs/CutScene_0001.prefab";
	/// <summary>
	/// Start loads the sky, ship and lightmap paths together, adding the cut scene only when the
	/// tutorial says the town appearance is pending.
	/// </summary>
	public const string pathSky = "Town/Prefabs/mdl_obj_9000_sky.prefab";
	public const string pathShip = "Town/Prefabs/mdl_obj_9000_ship.prefab";
	public const string pathLightMap = "Town/Textures/LightmapFar.exr";

	/// <summary>
	/// base.Awake runs first, then three prefabs are instantiated and the menus are found by child
	/// name; a renamed child makes FindChild return null and the following .gameObject throws.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Black background from the first frame, before the sky model has been loaded.
		MainCamera.camera.backgroundColor = Color.black;
	
		{
			fieldPanel = Instantiate(Resources.Load("Town/FieldPanel")) as GameObject;
			fieldPanel.transform.parent        = Singleton<UIManager>.I.UIParent.transform;
			// Assigning transform.parent keeps the world transform, so local scale and position
			// are reset to line the panel up with its new parent.
			fieldPanel.transform.localScale    = Vector3.one;
			fieldPanel.transform.localPosition = Vector3.zero;
			fieldPanel.name = "FieldPanel";
		}

		{
			TownPanel = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownPanel")) as GameObject;
			TownPanel.transform.parent        = Singleton<UIManager>.I.UIParent.transform;
			TownPanel.transform.localScale    = Vector3.one;
			TownPanel.transform.localPosition = Vector3.zero;
		}

		{
			OverAllObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownOverAll")) as GameObject;
			OverAllObject.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
			OverAllObject.transform.localScale    = Vector3.one;
			OverAllObject.transform.localPosition = Vector3.zero;
		}

		MainMenu        = TownPanel.transform.FindChild("MainMenu"       ).gameObject.GetComponent<TownMainMenu>();
		BuildingMenu    = TownPanel.transform.FindChild("BuildingMenu"   ).gameObject.GetComponent<BuildingMenu>();
		BuildingInfoMenu = TownPanel.transform.FindChild("BuildingInfo").gameObject.GetComponent<BuildingInfoMenu>();
		odekakeMenu     = TownPanel.transform.FindChild("OdekakeMenu"    ).gameObject.GetComponent<OdekakeMenu>();
		BuildingConfirmMenu = TownPanel.transform.FindChild("UI_BuildingConfirm").gameObject.GetComponent<UI_BuildingConfirm>();
		// The confirm menu receives the UIPanel of the whole town panel, not one of its own.
		BuildingConfirmMenu.panel = TownPanel.GetComponent<UIPanel>();
		MoveMenu        = TownPanel.transform.FindChild("BuildingMoveMenu").gameObject.GetComponent<BuildingMoveMenu>();
		carpenterMenu   = TownPanel.transform.FindChild("UI_CarpenterMenu").gameObject.GetComponent<CarpenterMenu>();
		GiftMenu        = TownPanel.transform.FindChild("UI_GiftMenu"    ).gameObject.GetComponent<UI_GiftMenu>();
		regionUpgradeMenu = TownPanel.transform.FindChild("UI_RegionUpgrade").gameObject.GetComponent<UI_RegionUpgrade>();
	}
	
	// Use this for initialization
	IEnumerator Start()
	{
		// Runs after Awake: closes the outer menus, loads the listed assets in one batch,
		// instantiates the sky and ship under this object and starts Setup in MyHome mode.
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		List<string> paths = new List<string>();
		paths.Add(pathSky);paths.Add(pathShip);paths.Add(pathLightMap);
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear())
		{
			paths.Add(pathCutScene);
		}
		AssetsModel assets = null;
		// The lambda fills assets during the load; because the coroutine is awaited, assets is set
		// before the lookups below index results by path.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, a => assets = a));
		skyModel = Instantiate(assets.results[TownManager.pathSky].asset) as GameObject;
		skyModel.transform.parent = transform;

		shipModel = Instantiate(assets.results[TownManager.pathShip].asset) as GameObject;
		shipModel.transform.parent = transform;
		// The ship goes on the Stage layer, which is the layer the tap raycasts are masked to.
		shipModel.layer = LayerMask.NameToLayer("Stage");
		RenderSettings.fog = false;

		carpenterMenu.gameObject.SetActive(true);
		yield return StartCoroutine(Setup(PlayingMode.MyHome));
	}

	/// <summary>
	/// Loads TownMaster.json and deserializes it into GlobalDataManager.townMaster; a null result,
	/// a null asset or a parse exception each switch to the Fatal scene.
	/// </summary>
	IEnumerator LoadTownMaster()
	{
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("Data/TownMaster.json", this,
			asset => 
			{
				if (asset == null)
				{
					SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
					return;
				}

				if (null == asset.asset)
				{
					SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
					return;
				}

				TextAsset resasset = (TextAsset)asset.asset;
				try 
				{
					Singleton<GlobalDataManager>.I.townMaster = JSONSerializer.Deserialize<TownMasterModel.Param>(resasset.text);
				} 
				catch (Exception) 
				{
					SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
				}
			}
		));
	}

	/// <summary>
	/// Builds one de-duplicated list from the three model-name arrays and loads it with no result
	/// callback, so the loaded prefabs stay with ResourceManager for later lookups.
	/// </summary>
	IEnumerator LoadCommonBuildingModels()
	{
		List<string> paths = new List<string>();
		foreach (string file in fukuroModelNames)
		{
			if (string.IsNullOrEmpty(file))
				continue;
			string path = GetPrefabPath(file);
			if (!paths.Contains(path))
				paths.Add(path);
		}
		foreach (string file in constructModelNames)
		{
			if (string.IsNullOrEmpty(file))
				continue;
			string path = GetPrefabPath(file);
			if (!paths.Contains(path))
				paths.Add(path);
		}
		foreach (string file in completeModelNames)
		{
			if (string.IsNullOrEmpty(file))
				continue;
			string path = GetPrefabPath(file);
			if (!paths.Contains(path))
				paths.Add(path);
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	/// <summary>
	/// Turns the callback-based RequestTownInfo into a coroutine by polling a flag every frame. The
	/// flag is cleared only on success, so after a No on the error dialog the loop keeps waiting
	/// while the scene switches.
	/// </summary>
	IEnumerator LoadTownInfo()
	{
		bool isLoad = true;
		RequestTownInfo(() => { isLoad = false; } );
		while (isLoad)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// On success, stores the result as m_Player.town and calls onComplete. On error, Yes calls
	/// this method again with the same onComplete, and No switches to Fatal.
	/// </summary>
	void RequestTownInfo(Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<TownModel>(TownModel.path, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, 
					sel => 
					{
						if (sel  == Dialog.Result.Yes)
							RequestTownInfo(onComplete);
						else
							SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
					}
				);
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_Player.town = ret.result;
				if (onComplete != null)
					onComplete();
			}
		}, string.Empty);
	}

	/// <summary>
	/// Loads the friend's town into m_FriendCity. Unlike RequestTownInfo, an error goes straight to
	/// Fatal with no retry dialog.
	/// </summary>
	IEnumerator LoadFriendTownInfo(int id)
	{
		TownModel.RequestFriendTown requestData = new TownModel.RequestFriendTown();
		requestData.friendUserId = id;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<TownModel.RequestFriendTown, TownModel>(TownModel.RequestFriendTown.path, requestData, 
			(TownModel ret) =>
			{
				if (ret.Error != App.Network.Error.None)
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
				else
				{
					Singleton<GlobalDataManager>.I.m_FriendCity = ret.result;
				}
			}, string.Empty
		));
	}

	/// <summary>
	/// Starts Setup without waiting, so the caller returns before loading has finished.
	/// </summary>
	public void SetMode(PlayingMode playingMode)
	{
		StartCoroutine(Setup(playingMode));
	}

	public void UpdateTownInfo()
	{
		StartCoroutine(UpdateTownInfoImp());
	}

	/// <summary>
	/// Reloads the player's town from the server and then refreshes the main menu display.
	/// </summary>
	public IEnumerator UpdateTownInfoImp()
	{
		yield return StartCoroutine(LoadTownInfo());
		MainMenu.UpdateDisplay();
	}

	/// <summary>
	/// The outer top and bottom menus always slide in; MainMenu and the carpenter menu follow only
	/// in MyHome mode.
	/// </summary>
	public void ScreenInUI(float time = 1.0f)
	{
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(time);
		Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(time);
		if (NowPlayingMode == PlayingMode.MyHome)
		{
			MainMenu.ScreenIn(time);
			carpenterMenu.ScreenIn(time);
		}
	}
	public void ScreenOutUI(float time = 1.0f)
	{
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(time);
		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(time);
		if (NowPlayingMode == PlayingMode.MyHome)
		{
			MainMenu.ScreenOut(time);
			carpenterMenu.ScreenOut(time);
		}
	}

	/// <summary>
	/// Full scene build. The order is fixed: master data, town data, common models, character
	/// models, buildings, field, path grid, citizens, edit mode and finally the first state.
	/// </summary>
	public IEnumerator Setup(PlayingMode playingMode)
	{
		// The outer menus are opened and held for one frame before being closed again.
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		yield return new WaitForEndOfFrame();

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		// Must run before SetupEditMode and the walking and bath code, which read FieldCamera and
		// TownCamera from root3D.
		Singleton<CameraManager>.I.root3D = MainCamera.camera;
		ScreenOutUI(0);
		TownPanel.gameObject.SetActive(true);

		NowPlayingMode = playingMode;
		// Removes carpenters left from a previous Setup so the list starts empty.
		DestroyAllCarpenter();
		
		yield return StartCoroutine(LoadTownMaster());
		if (NowPlayingMode == PlayingMode.Odekake)
		{
			// Odekake mode needs OdekakeFriendInfo to be set beforehand; its userInfo.id selects
			// the friend's town.
			yield return StartCoroutine(LoadFriendTownInfo(OdekakeFriendInfo.userInfo.id));
			carpenterMenu.gameObject.SetActive(false);
		}
		else
		{
			if (IsEvolu == false)
			{
				yield return StartCoroutine(LoadTownInfo());
			}
			carpenterMenu.gameObject.SetActive(true);
		}
		
		yield return StartCoroutine(LoadCommonBuildingModels());

		if (NowPlayingMode == PlayingMode.MyHome)
		{
			Data = Singleton<GlobalDataManager>.I.m_Player.town;
		}
		else
		{
			Data = Singleton<GlobalDataManager>.I.m_FriendCity;
		}
		
		// Collects the card models to load: the first deck unit whose card cId equals 10100000
		// (the search stops at the first deck that has one), plus every walker whose UcId is in
		// stockCards.
		List<CardModel.Param> cards = new List<CardModel.Param>();
		foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
		{
			UnitModel.Param unit = deck.units.Find(o => (o.Card.cId == 10100000));
			if (null != unit)
			{
				cards.Add(unit.Card);
				break;
			}
		}
		foreach (TownModel.WalkCardInfo walker in Data.walkCardArr)
		{
			CardModel.Param card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => o.UcId == walker.UcId);
			if (null != card)
			{
				cards.Add(card);
			}
		}
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadMonsterMotions(new List<int>() { 80 }, null));
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCardModels(cards));
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCarpenter());
		// SetupData builds the buildings and SetupFieldModel fills RoadPosList and RegionPosList,
		// so both must finish before SetupCitizen, which picks spawn cells from those lists.
		yield return StartCoroutine(SetupData());
		yield return StartCoroutine(SetupFieldModel(Data.regionId));
		yield return new WaitForEndOfFrame();

		SetupPathFinding();
		SetupCitizen();
		SetupEditMode();
		SetRegulateCamera (false);
		ClearRegulateUI ();

		IState s = null;
		// The first state is TownStateAppearEvent while the tutorial says the town appearance is
		// pending, and TownStateSetup otherwise.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear())
		{
			s = new TownStateAppearEvent(this);
		}
		else
		{
			s = new TownStateSetup(this);
		}
		state.SetState(s, true);
	}

	public IEnumerator SetupData()
	{
		// Builds the buildings one at a time, skipping entries stored in the Storage state, then
		// sets up the camera and the mode-specific menus.
		Singleton<CharacterManager>.I.Init();
		foreach (TownModel.BuiltBuildingInfo building in Data.userCityBuildingArr)
		{
			if (building.status == (int)TownBuildingState.Storage)
			{
				continue;
			}
			yield return StartCoroutine(Build(building, null));
		}
		// The outer menus are opened and then immediately slid out with a zero duration, so they
		// are present but off screen.
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		ScreenOutUI(0);
		MainCamera.SetDefault();
		MainCamera.SetupEditMode(Vector3.zero);
		if (NowPlayingMode == PlayingMode.MyHome)
		{
			odekakeMenu.Close();
			MainMenu.Open();
			MainMenu.ScreenOut(0);
		}
		else
		{
			odekakeMenu.Open(OdekakeFriendInfo);
			MainMenu.Close();
		}
		RefreshTownInfo();
		// Friend-layer objects stop colliding with StageObject-layer objects; OnDestroy and
		// Cleanup switch this back.
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Friend"),LayerMask.NameToLayer("StageObject"), true);
	}
	
	public void SetupPathFinding()
	{
		// Grid size comes from the town master's field limits, so LoadTownMaster must have
		// completed first.
		Singleton<PathFindingManager>.I.SetupGridGraph(
			2, 
			Singleton<GlobalDataManager>.I.townMaster.fieldXMax, 
			Singleton<GlobalDataManager>.I.townMaster.fieldZMax,
			false, null);

		Singleton<PathFindingManager>.I.Scan();
	}

	public void RefreshTownInfo()
	{
		// Refreshes the top menu and the carpenter menu after any change to player status or town
		// data.
		Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
		carpenterMenu.Refresh();
	}

	/// <summary>
	/// Loads the field prefab for a region and rebuilds the cell lists and water materials. The
	/// prefab name uses regionId + 1, so region 0 loads "field_chips_40x41_1.prefab".
	/// </summary>
	public IEnumerator SetupFieldModel(int regionId)
	{
		if (Data == null)
		{
			SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
			yield break;
		}
		UnityEngine.Object fieldObject = null;
		string path = "Town/Prefabs/field_chips_40x41_" + (regionId + 1) + ".prefab";
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, asset => fieldObject = asset.asset));
		
		if (null == fieldObject)
		{
			SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
			yield break;
		}
		
		// Any previous field model is destroyed first, so a region upgrade swaps the field instead
		// of stacking a second one.
		if (null != fieldMode)
		{
			Destroy(fieldMode);
			fieldMode = null;
		}
		fieldMode = Instantiate(fieldObject) as GameObject;
		// Children whose name contains "charahit_" move to the StageCharaHit layer.
		foreach (Transform t in fieldMode.GetComponentsInChildren<Transform>())
		{
			if (!t.gameObject.name.Contains("charahit_"))
				continue;
			t.gameObject.layer = LayerMask.NameToLayer("StageCharaHit");
		}
		fieldMode.transform.parent = transform;
	
		int minX = -1;int minZ = -1;
		int maxX = -1;int maxZ = -1;

		RoadPosList.Clear();
		RegionPosList.Clear();
		// Scans only interior cells, from 1 to fieldXMax - 2, and looks each one up with a linear
		// Find, so the cost is the cell count times the master list size.
		for (int x = 1; x < Singleton<GlobalDataManager>.I.townMaster.fieldXMax - 1; x++)
		{
			for (int z = 1; z < Singleton<GlobalDataManager>.I.townMaster.fieldZMax - 1; z++)
			{
				TownMasterModel.RegionPos regionPos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o => o.posX == x && o.posZ == z);
				if (null == regionPos)
					continue;
				// A cell counts only if its region is already unlocked; road cells (status 1) also
				// go into RoadPosList.
				if (regionPos.regionId > regionId)
					continue;
				RegionPosList.Add(regionPos);
				if (regionPos.status == 1)
				{
					RoadPosList.Add (regionPos);
				}

				// The bounds start at -1 and the scan starts at 1, so "< 1" marks "not set yet".
				// For cells (3,4) and (5,2): minX 3, maxX 5, minZ 2, maxZ 4, giving a 2-by-2 rect
				// at (3,2). With no unlocked cell, every bound stays -1.
				if (minX < 1 || x < minX)
					minX = x;
				if (maxX < x)
					maxX = x;
				if (minZ < 1 || z < minZ)
					minZ = z;
				if (maxZ < z)
					maxZ = z;
			}
		}
		FieldValidRect = Rect.MinMaxRect(minX, minZ, maxX, maxZ);

		waterMaterials.Clear();
		Vector4 size_rect = new Vector4(-25, -25, 50f, 50f);
		Shader.SetGlobalVector("_FieldSizeInfo", new Vector4(-250, -250f, 500f, 500f));
		// Accessing Renderer.materials gives the renderer its own material instances, so the
		// shader swap and the stored references affect only this field model.
		foreach (Renderer r in fieldMode.GetComponentsInChildren<Renderer>())
		{
			foreach (Material m in r.materials)
			{
				if (m.name.Contains("_wat"))
				{
					m.shader = Shader.Find("Custom/Stage/WaterSurface");
					m.SetTextureScale("_MainTex", new Vector2(2.5f, 2.5f));
					m.SetTexture("_NormalTex", waterNormal);
					m.SetTexture("_ProjectionTex", waterProjector);
					m.SetVector("_HighColor", Color.white);
					m.SetVector("_LowColor", new Color(0, 0.75f, 1f, 1));
					m.SetVector("_StageRect", size_rect);
					waterMaterials.Add(m);
				}
			}
		}
	}

	public void SetupCitizen()
	{
		// Clears the existing citizens, then spawns one per walker that is found in any of the
		// player's decks; walkers not in a deck are skipped. A failed spawn switches to Fatal, and
		// the loop goes on.
		DestroyAllCitizen();
		foreach (TownModel.WalkCardInfo walker in Data.walkCardArr)
		{
			UnitModel.Param unit = null;
			foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
			{
				unit = deck.units.Find(o => o.Card.UcId == walker.UcId);
				if (unit != null)
					break;
			}
			if (null == unit)
				continue;
			
			if (null == AddCitizen(walker, unit))
			{
				SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
			}
		}
	}

	public void SetupEditMode()
	{
		// Restores edit-mode settings: the shop button, the edit outline distances, scale 2 and
		// normal walk speed.
		MainMenu.ShowShopButton(true);
		
		isWalkingMode = false;
		Singleton<CameraManager>.I.outlineMinDistanceSize = TownManager.outlineEditMinDistanceSize;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = TownManager.outlineEditMaxDistanceSize;
		SetCharactorScale(walkCharactorScale);
		SetCharactorWalkSpeed(1.0f);
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
	}
	
	public void SetupWalkingMode()
	{
		// Deselects any building, spawns the player in front of the city base (or at the camera's
		// look target when there is none), attaches a virtual stick and switches the camera and
		// characters to walking settings.
		CancelSelectBuilding();
		
		MainMenu.ShowWalkButton(true, false);
		TownCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		Vector3 plyerPos = camera.lookPositionEnd;
		if (null != CityBases)
		{
			plyerPos = CityBases.GetFrontPosition();
		}
		Singleton<CharacterManager>.I.myChara = CreateUser(plyerPos, 0);
		camera.SetupWalkMode(Singleton<CharacterManager>.I.myChara);
		((Player)Singleton<CharacterManager>.I.myChara).MainCamera = camera;

		TownUserController controller = (TownUserController)Singleton<CharacterManager>.I.myChara.controller;
		// The joystick is parented to TownPanel and starts hidden; CleanupWalkingMode destroys it
		// through the controller.
		GameObject vgo = Instantiate(Resources.Load("Common/Prefabs/VirtualJoyStick")) as GameObject;
		vgo.transform.parent = TownPanel.transform;
		vgo.transform.localScale = Vector3.one;
		controller.virtualStick = vgo.GetComponent<VirtualStick>();
		controller.virtualStick.SetVirtualStickDisp (false);
		controller.mainCamera = camera.camera;
		isWalkingMode = true;

		Singleton<CameraManager>.I.outlineMinDistanceSize = TownManager.outlineWalkMinDistanceSize;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = TownManager.outlineWalkMaxDistanceSize;
		
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().obliqueness = new Vector2(0.0f, -0.2f);
		
		SetCharactorScale(Vector3.one);
		SetCharactorWalkSpeed(0.5f);
		// ForceLOD(0) pins every building to its most detailed LOD while walking;
		// CleanupWalkingMode passes -1 to return to automatic LOD selection.
		foreach (Building build in Buildings)
		{
			foreach (LODGroup lodGroup in build.GetComponentsInChildren<LODGroup>())
			{
				lodGroup.ForceLOD(0);
			}
		}
	}
	public void CleanupWalkingMode()
	{
		// Also works when no player exists: the camera then returns to edit mode centred on the
		// origin, which is why Cleanup can call this unconditionally.
		MainMenu.ShowWalkButton(true, true);
		
		Vector3 playerPos = new Vector3(0,0,0);
		if (Singleton<CharacterManager>.I.myChara != null)
		{
			playerPos = Singleton<CharacterManager>.I.myChara.transform.position;
			TownUserController controller = (TownUserController)Singleton<CharacterManager>.I.myChara.controller;
			Destroy(controller.virtualStick.gameObject);
			// Before the player is destroyed, the object it was targeting gets its default shader
			// back and the target is released.
			if (null != Singleton<CharacterManager>.I.myChara.TargetObject)
			{
				Singleton<CharacterManager>.I.myChara.TargetObject.SetupDefaultShader();
			}
			Singleton<CharacterManager>.I.myChara.LostTarget();
			Destroy(Singleton<CharacterManager>.I.myChara.gameObject);
			Singleton<CharacterManager>.I.myChara = null;
		}

		TownCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		camera.SetupEditMode(playerPos);
		isWalkingMode = false;

		Singleton<CameraManager>.I.outlineMinDistanceSize = TownManager.outlineEditMinDistanceSize;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = TownManager.outlineEditMaxDistanceSize;

		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().obliqueness = new Vector2(0.0f, 0.0f);

		SetCharactorScale(walkCharactorScale);
		SetCharactorWalkSpeed(1.0f);

		foreach (Building build in Buildings)
		{
			foreach (LODGroup lodGroup in build.GetComponentsInChildren<LODGroup>())
			{
				lodGroup.ForceLOD(-1);
			}
		}
	}
	
	public void SetupBath(Building building)
	{
		// Places the current deck's hand units around a point offset from the bath model: one unit
		// at the centre, two at 0.8 left and right, three or more on a 0.8 ring. With 4 units the
		// spacing is 90 degrees, giving angles -30, 60, 150 and 240.
		List<UnitModel.Param> handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
		int unit_count = handUnits.Count;
		int cnt = 0;
		//浴場のモデルは後ろ向きに作ってしまっているが修正しづらいので
		//浴場に入る位置、カメラの目標もあわせて反転させる
		Vector3 bath_center = building.ModelObject.transform.position + new Vector3(1.2f,0.8f,-1.1f);
		if (unit_count == 1)
		{
			bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(handUnits[0], bath_center, Quaternion.identity));
		}
		else if (unit_count == 2)
		{
			bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(handUnits[0], bath_center + Vector3.right * 0.8f, Quaternion.identity));
			bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(handUnits[1], bath_center + Vector3.left * 0.8f, Quaternion.identity));
		}
		else
		{
			float space = 360f/unit_count;
			foreach (var unit in handUnits)
			{
				TownCharacter chara = Singleton<CharacterManager>.I.PopTownCharacter(unit, bath_center + Quaternion.Euler(0, -30 + space * cnt, 0) * Vector3.forward * 0.8f, Quaternion.identity);
				bathCharas.Add(chara);
				cnt++;
			}
		}

		// The new bath characters get a different outline colour; CleanupBath sets them back
		// before destroying them.
		foreach (var bathchara in bathCharas)
		{
			foreach(Renderer r in bathchara.GetComponentsInChildren<Renderer>())
			{
				foreach( Material material in r.materials )
				{
					material.SetColor ("_OutlineColor", new Color(20/255f, 163/255f, 169/255f));
				}
			}
		}

		// Moves the camera onto the bath point at distance 5 with field of view 60, then Apply
		// commits the values.
		MainCamera.endFovY = 60f;
		MainCamera.DragEndPos = bath_center;
		MainCamera.endPolar.d = 5.0f;
		MainCamera.endPolar.h = 60;
		MainCamera.endPolar.v = 50;
		MainCamera.Apply();

		Singleton<CameraManager>.I.outlineMinDistanceSize = TownManager.outlineWalkMinDistanceSize;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = TownManager.outlineWalkMaxDistanceSize;

		SetCharactorScale( Vector3.one );
		SetCharactorWalkSpeed(0.5f);
	}

	public void CleanupBath()
	{
		// Undoes SetupBath: restores the outline colour, destroys the bath characters, resets the
		// camera and returns to edit-mode outline, scale and speed.
		foreach (var bathchara in bathCharas)
		{
			foreach (Renderer r in bathchara.GetComponentsInChildren<Renderer>())
			{
				foreach (Material material in r.materials)
				{
					material.SetColor("_OutlineColor", new Color(64 / 255f, 34 / 255f, 17 / 255f));
				}
			}
		}

		foreach (var bathchara in bathCharas)
		{
			Destroy(bathchara.gameObject);
		}
		bathCharas.Clear();

		MainCamera.SetDefault();
		Singleton<CameraManager>.I.outlineMinDistanceSize = TownManager.outlineEditMinDistanceSize;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = TownManager.outlineEditMaxDistanceSize;
		SetCharactorScale(walkCharactorScale);
		SetCharactorWalkSpeed(1.0f);
	}

	void SetCharactorScale(Vector3 scale)
	{
		// Applies the scale to carpenters, bath characters, citizens and the player, then records
		// it in CharactorScale for characters spawned later.
		foreach (Character chara in carpenterList)
		{
			chara.transform.localScale = scale;
		}
		foreach (TownCharacter chara in bathCharas)
		{
			chara.transform.localScale = scale;
		}
		foreach (TownCharacter chara in walkCharas)
		{
			chara.transform.localScale = scale;
		}
		if (null != Singleton<CharacterManager>.I.myChara)
		{
			Singleton<CharacterManager>.I.myChara.transform.localScale = scale;
		}
		CharactorScale = scale;
	}
	void SetCharactorWalkSpeed(float speed)
	{
		// Only citizens get the speed coefficient; carpenters, bath characters and the player keep
		// their own speed.
		foreach (TownCharacter chara in walkCharas)
		{
			chara.MoveSpeedCoefficient = speed;
		}
	}

	void Update()
	{
		// Runs the current state first, then cleans up carpenters, aims the light and scrolls the
		// water.
		if( state != null )
	        state.Update();

		{
			// Idle carpenters are gathered first and removed afterwards, because removing from
			// carpenterList inside its foreach would throw.
			List<Character> remove = new List<Character>();
			foreach (Character chara in carpenterList)
			{
				TownCarpenterController ctr = (TownCarpenterController)chara.controller;
				if (ctr.Step != TownCarpenterController.StepID.Idle)
					continue;
				Destroy (chara.gameObject);
				remove.Add (chara);
			}
			foreach (Character chara in remove)
			{
				carpenterList.Remove (chara);
			}
		}
		//ライトの向き指定
		if (Singleton<CameraManager>.IsValid()) 
		{
			if( Singleton<CameraManager>.I.root3D != null )
			{
				// A fixed light direction is rotated by the camera's rotation, so the lighting
				// angle stays the same relative to the view.
				Vector3 direction = new Vector3(-0.45f, 0.25f, -1.0f);

				direction = Singleton<CameraManager>.I.root3D.transform.rotation * direction;
				Singleton<GraphicsManager>.I.lightDirection = new Vector4(direction.x, direction.y, direction.z, 0f);
			}
		}
		// 水面
		if ( waterMaterials.Count > 0)
		{
			// The offset advances by 0.1 per 3D second and drops by 5 once past 5; at a 0.02 step
			// it moves 0.002 a frame and wraps after about 2500 frames.
			waterOffset.x += 0.1f * Singleton<TimeManager>.I.DeltaTime3D;
			if (waterOffset.x > 5.0f)
			{
				waterOffset.x -= 5.0f;
			}
			foreach (Material material in waterMaterials)
			{
				// Entries that compare equal to null in Unity's sense are skipped.
				if (material != null)
				{
					material.SetTextureOffset("_MainTex", waterOffset);
					material.SetTextureOffset("_NormalTex", waterOffset);
				}
			}
		}
	}

	/// <summary>
	/// Editor gizmo: each unlocked interior cell is drawn as a 2x2 square outline, blue for status
	/// 0 and red otherwise. It reads m_Player.town.regionId, not Data.
	/// </summary>
	void OnDrawGizmos()
	{
		if (!Singleton<GlobalDataManager>.IsValid())
			return;

		for (int x = 1; x < Singleton<GlobalDataManager>.I.townMaster.fieldXMax - 1; x++)
		{
			for (int z = 1; z < Singleton<GlobalDataManager>.I.townMaster.fieldZMax - 1; z++)
			{
				TownMasterModel.RegionPos regionPos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o => o.posX == x && o.posZ == z);
				if (null == regionPos)
					continue;
				if (regionPos.regionId > Singleton<GlobalDataManager>.I.m_Player.town.regionId)
					continue;
				if (regionPos.status == 0)
				{
					Gizmos.color = Color.blue;
				}
				else
				{
					Gizmos.color = Color.red;
				}
				Vector3 pos = Building.GetFieldPosition(x, z);
				Rect rect = new Rect(pos.x, pos.z, 2, 2);
				Gizmos.DrawLine(new Vector3(rect.x, 0, rect.y), new Vector3(rect.x, 0, rect.y + rect.width));
				Gizmos.DrawLine(new Vector3(rect.x, 0, rect.y + rect.height), new Vector3(rect.x + rect.width, 0, rect.y + rect.height));
				Gizmos.DrawLine(new Vector3(rect.x + rect.width, 0, rect.y + rect.height), new Vector3(rect.x + rect.width, 0, rect.y));
				Gizmos.DrawLine(new Vector3(rect.x + rect.width, 0, rect.y), new Vector3(rect.x, 0, rect.y));
			}
		}
	}

	public Player CreateUser(Vector3 position, float rotation_y)
	{
		// Spawns the hero unit at ground level (y 0) on the Player layer with a
		// TownUserController, and hides any weapon models by scaling them to zero.
		TownCharacter ret = Singleton<CharacterManager>.I.PopTownCharacter(Singleton<GlobalDataManager>.I.m_Player.GetHeroUnit(), new Vector3(position.x, 0, position.z), Quaternion.Euler(0, rotation_y, 0));
		ret.gameObject.layer = LayerMask.NameToLayer("Player");
		ret.gameObject.AddComponent<TownUserController>();
		Singleton<CharacterManager>.I.AttachPlayerEmotionAnime(ret.gameObject,ret);
		if (null != ret.EquipWeapon.model)
		{
			ret.EquipWeapon.model.transform.localScale = Vector3.zero;
		}
		if (null != ret.EquipWeapon.model2)
		{
			ret.EquipWeapon.model2.transform.localScale = Vector3.zero;
		}
		return ret;
	}

	public TownCharacter AddCitizen(TownModel.WalkCardInfo walker, UnitModel.Param unit, float rotation_y = 0)
	{
		int roadIdx = 0;
		Vector3 pos = Vector3.zero;

		// A random road cell is used when any exists, otherwise any unlocked cell; RegionPosList
		// must then be non-empty, since indexing an empty list throws.
		if (0 < RoadPosList.Count)
		{
			roadIdx = UnityEngine.Random.Range(0, RoadPosList.Count);
			pos = Building.GetFieldPosition(RoadPosList[roadIdx].posX, RoadPosList[roadIdx].posZ);
		}
		else
		{
			roadIdx = UnityEngine.Random.Range(0, RegionPosList.Count);
			pos = Building.GetFieldPosition(RegionPosList[roadIdx].posX, RegionPosList[roadIdx].posZ);
		}

		TownCharacter citizen = null;
		citizen = Singleton<CharacterManager>.I.PopTownCharacter(unit, pos, Quaternion.Euler(0, rotation_y, 0));
		if (null == citizen)
			return null;

		citizen.Card = unit.Card;
		citizen.GreetFlag = walker.greetFlag;
		citizen.transform.localScale = CharactorScale;
		// Index is the list count before the add, so citizens are numbered 0, 1, 2 in spawn order.
		// TargetRoad is the index into whichever list supplied the position.
		citizen.Index = walkCharas.Count;
		TownCitizenController controller = citizen.gameObject.AddComponent<TownCitizenController>();
		controller.TargetRoad = roadIdx;
		walkCharas.Add(citizen);
		return citizen;
	}

	// 特定の位置に入れるかどうかチェック
	public bool IsValidMoveRoad(int posX, int posZ)
	{
		// 道かどうかチェック
		TownMasterModel.RegionPos roadPos = RoadPosList.Find(o => o.posX == posX && o.posZ == posZ);
		// A cell is free only if it is a road cell and no citizen's controller already targets it;
		// citizens without a controller or a target don't block.
		if (null == roadPos)
		{
			return false;
		}

		// 他の人が行こうとしているかどうかチェック
		foreach (TownCharacter citizen in walkCharas)
		{
			TownCitizenController citizenCntr = citizen.gameObject.GetComponent<TownCitizenController>();
			if (null == citizenCntr || null == citizenCntr.TargetRoadPos)
				continue;

			if (citizenCntr.TargetRoadPos.posX == posX && citizenCntr.TargetRoadPos.posZ == posZ)
			{
				return false;
			}
		}
		return true;
	}
	
	public void DestroyAllCitizen()
	{
		// DePopCharacter hands each citizen back to CharacterManager before the list is cleared.
		foreach (TownCharacter citizen in walkCharas)
		{
			Singleton<CharacterManager>.I.DePopCharacter(citizen);
		}
		walkCharas.Clear();
	}
	
	public void DestroyAllCarpenter()
	{
		foreach (Character carpenter in carpenterList)
		{
			Singleton<CharacterManager>.I.DePopCharacter(carpenter);
		}
		carpenterList.Clear();
	}
	
	/// <summary>
	/// Reuses a carpenter that is heading back (ReturnToAjito or ReturnToCenter) by giving it the
	/// new building; otherwise spawns one at the city base with run speed 3 times its coefficient.
	/// CityBases must be set.
	/// </summary>
	public Character GetCarpenter(Building target_building)
	{
		Vector3 pos = CityBases.ModelObject.transform.position;
		Quaternion rot = CityBases.ModelObject.transform.rotation;
		foreach(Character carpenter in carpenterList)
		{
			TownCarpenterController ctr = (TownCarpenterController)carpenter.controller;
			if (ctr.Step == TownCarpenterController.StepID.ReturnToAjito || ctr.Step == TownCarpenterController.StepID.ReturnToCenter)
			{
				ctr.StartBuilding(target_building);
				return carpenter;
			}
		}
		Character new_carpenter = Singleton<CharacterManager>.I.PopTownCarpenter(new Vector3(pos.x, 0, pos.z), rot);
		new_carpenter.RunSpeed = new_carpenter.MoveSpeedCoefficient * 3f;
		// Overwrites the ground-level spawn position with the base model's full position,
		// including its height.
		new_carpenter.transform.position = CityBases.ModelObject.transform.position;
		TownCarpenterController new_ctr = new_carpenter.gameObject.AddComponent<TownCarpenterController>();
		new_ctr.StartBuilding(target_building);
		carpenterList.Add(new_carpenter);

		// The HitForOtherChara child, if present, is switched off on new carpenters.
		Transform t = new_carpenter.transform.FindChild("HitForOtherChara");
		if (null != t)
		{
			t.gameObject.SetActive(false);
		}

		new_carpenter.transform.localScale = CharactorScale;
		return new_carpenter;
	}
		
	void OnEnable() 
	{
		// Paired with OnDisable, so Suspend's SetActive(false) unsubscribes the touch handlers and
		// Resume's SetActive(true) subscribes them again.
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE   += OnTouchUp;	
	}
	
	void OnDisable() 
	{
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE   -= OnTouchUp;
	}
	
	void OnTouchDown(Vector2 screen_pos)
	{
		// A tap is ignored while UI is blocked, outside MyHome, over a UI element, with more than
		// one finger, in walking mode, or when the current state is not Idle.
		if (IsRegulateUI)
			return;
		if (NowPlayingMode != PlayingMode.MyHome)
			return;

		if(null != UICamera.hoveredObject) 
			return;
		if(null != UICamera.lastHit.collider) 
			return;

		if(1 < Input.touchCount) 
			return;
    
		if (isWalkingMode)
			return;

		IState crt_state = state.CurrentState;
		if (null != crt_state)
		{
			if (crt_state.GetID() != (int)StateID.Idle)
				return;
		}
		
        tapPos = screen_pos;
		tapTarget = null;

		// 押したときは効果を示さないといけないので、ある程度オーバーラップしてよい、フィールドの中かどうかチェックする
		Vector3 _3dHit = Vector3.zero;
		// Looks up the building under a 1x1 rect at the Stage-layer hit point. If it has
		// accumulated production, that is collected right away and tapTarget is cleared, so the
		// touch up can't select it.
		if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref _3dHit, 1 << LayerMask.NameToLayer("Stage")))
		{
			tapTarget = GetInsideBuilding(new Rect(_3dHit.x, _3dHit.z, 1, 1));
			if (null != tapTarget)
			{
				if (tapTarget.IsAccumulateProduction())
				{
					tapTarget.PickingProductionValue();
					tapTarget = null;
					return;
				}
			}
		}
	}

	void OnTouchUp(Vector2 screen_pos)
	{
		if (IsRegulateUI)
			return;
		if (NowPlayingMode != PlayingMode.MyHome)
			return;

		if(null != UICamera.hoveredObject) 
			return;
		if(null != UICamera.lastHit.collider) 
			return;

		if(1 < Input.touchCount) 
			return;

		if (isWalkingMode)
			return;

		RaycastHit _RaycastHit;
		// A tap on a Friend-layer collider that belongs to a citizen selects that citizen and
		// skips building selection.
		if (Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen(screen_pos, out _RaycastHit, 1 << LayerMask.NameToLayer("Friend")))
		{
			TownCharacter chara = walkCharas.Find(o => o == _RaycastHit.collider.gameObject.GetComponent<TownCharacter>());
			if (null != chara)
			{
				chara.OnSelectPlayer();
				return;
			}
		}

		Building popTargetBuilding = tapTarget;
		tapTarget = null;
		// The finger must lift within a 16-pixel box centred on the touch-down point. From
		// (100,100), lifting at (107,95) passes, while lifting at (110,100) fails because 110 is
		// not below 108.
		Rect touchRange = new Rect(tapPos.x - 8, tapPos.y - 8, 16, 16);
		tapPos = Vector2.zero;
		if (!IsInside(touchRange, new Rect(screen_pos.x, screen_pos.y, 0.1f, 0.1f)))
			return;
		
		Building posTargetBuilding = null;
		Vector3 surface_pos = Vector3.zero;
		if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen( screen_pos, ref surface_pos, 1 << LayerMask.NameToLayer("Stage")))
		{
			posTargetBuilding = GetInsideBuilding(new Rect(surface_pos.x, surface_pos.z, 1, 1));
		}

		// 違うやつを押したなら選択しなおし
		if (popTargetBuilding != posTargetBuilding)
			return;
		
		// Tapping the current selection does nothing, and a selected building in move mode keeps
		// the selection. Otherwise the new building (or null for empty ground) is selected and the
		// old one gets OnUnselect.
		Building alreadySelected = GetTargetBuilding();
		if (posTargetBuilding == alreadySelected)
		{
			return;
		}
		if (null != alreadySelected)
		{
			if (alreadySelected.MoveStateMode != Building.MoveMode.None)
			{
				return;
			}
		}

		SelectBuilding(posTargetBuilding);
		if (null != alreadySelected)
		{
			alreadySelected.OnUnselect();
		}
	}

	/// <summary>
	/// The previous construct building is destroyed before the new one is stored, so there is at
	/// most one.
	/// </summary>
	public void SetConstructBuilding(Building building)
	{
		DestroyConstructBuilding();
		constructBuilding = building;
	}
	public void ClearConstructBuilding()
	{
		constructBuilding = null;
	}
	public void DestroyConstructBuilding()
	{
		DestroyBuilding(constructBuilding);
		constructBuilding = null;
	}

	public void SelectBuilding(Building building)
	{
		// Re-selecting the same building is a no-op. Otherwise the current selection is cancelled,
		// and a null argument stops there, which is how empty-ground taps deselect.
		if (GetTargetBuilding () == building)
		{
			return;
		}
		CancelSelectBuilding();

		if (null == building)
			return;

		BuildingMenu.Show (building);
		MainMenu.ScreenOut(0.5f);
		building.OnSelect ();
	}

	public void CancelSelectBuilding(Building building = null)
	{
		// With an argument, the call works only if that building is the current selection, so
		// DestroyBuilding closes the menu only for its own target. When something was selected,
		// camera move and zoom are enabled again.
		Building target = GetTargetBuilding();
		if ((null != building && building != target))
		{
			return;
		}

		if (null != target)
		{
			BuildingMenu.Close ();
			MainMenu.ScreenIn(0.5f);
			TownCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
			camera.IsEnableMove = true;
			camera.IsEnableZoom = true;
		}
		BuildingMenu.targetBuilding = null;
	}
	public Building GetTargetBuilding()
	{
		// The selection has one home, BuildingMenu.targetBuilding; there is no separate field in
		// this class.
		return BuildingMenu.targetBuilding;
	}
	
	///////////////////////////////////////
	/// ビルドは時間がかかることがあるので、コルーチンで対応しないといけない
	public IEnumerator Build(TownModel.BuiltBuildingInfo built_data, Action<Building> onComplete = null)
	{
		// Looks up the master entry by bId; a level of 0 or less is written back as 1. A missing
		// level row throws before any object is created.
		BuildingModel.Param        data      = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId  == built_data.bId);
		if (0 >= built_data.bLevel)
		{
			built_data.bLevel = 1;
		}
		BuildingModel.BuildingInfo info = data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == built_data.bLevel);
		if (null == info)
		{
			throw new Exception();
		}

		Building building = null;
		yield return StartCoroutine(Build(built_data.bLevel, data, built_data.posX, built_data.posZ, ret => building = ret));
		building.Info = built_data;

		// The bId 0 building becomes CityBases.
		if (data.bId == 0)
		{
			CityBases = building;
		}
		building.ProductionStartTime = GetNowDateTime();
		building.ConstructStartTime = GetNowDateTime();
		// Constructing or Destroy entries resume from the server's remaining time, parsed as a
		// TimeSpan. "00:00:00" has zero ticks and completes at once; "01:30:00" resumes
		// construction with OnConstruction(true).
		if (built_data.status == (int)TownBuildingState.Constructing || built_data.status == (int)TownBuildingState.Destroy)
		{
			TimeSpan remaining  = TimeSpan.Parse(built_data.buildRestTime);
			if (remaining.Ticks <= 0)
			{
				building.OnConstructionComplete();
			}
			else
			{
				building.OnConstruction(true);
			}
		}
		if (onComplete != null)
			onComplete(building);
	}

	/// <summary>
	/// Instantiates the generic Building prefab at the origin, sets its level and grid size, and
	/// loads the level's model. Only in the model callback is it positioned, added to buildings and
	/// handed to onComplete, so placement checks don't see it until the model exists.
	/// </summary>
	public IEnumerator Build(int level, BuildingModel.Param data, int posX, int posZ, System.Action<Building> onComplete)
	{
		GameObject new_building = Instantiate(Resources.Load("Building/Prefabs/Building")) as GameObject;
		new_building.transform.parent = buildingRoot.transform;
		new_building.transform.position = Vector3.zero;
		new_building.transform.rotation = Quaternion.Euler(0, 0, 0);

		BuildingModel.BuildingInfo info = data.cityBuildlingLevelMasterArr.Find( o => o.bLevel == level );
		Building cntr = new_building.GetComponent<Building>();
		cntr.Level = level;
		cntr.Data = data;
		cntr.GridX = data.gridX;
		cntr.GridZ = data.gridZ;
		cntr.IsTargetable = false;
		yield return StartCoroutine(cntr.CoroutineCreateModelObject(info.modelId,
			retObj => 
			{
				cntr.SetPosition(posX, posZ);
				buildings.Add(cntr);
				cntr.UpdatePosition(1);
				
				if (onComplete != null)
					onComplete(cntr);
			}
		));
	}
		
	/// <summary>
	/// Local device time; used as the start of production and construction timers.
	/// </summary>
	public static DateTime GetNowDateTime()
	{
		return (System.DateTime.Now);
	}
	/// <summary>
	/// Parses "yyyy-MM-dd HH:mm:ss" with the invariant culture; any other layout throws
	/// FormatException.
	/// </summary>
	public static DateTime GetDateTimeFromString(string timeString)
	{
		return DateTime.ParseExact(timeString, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
	}
	/// <summary>
	/// Shows at most two non-zero units, largest first, each followed by a space; seconds are added
	/// only while fewer than two units are shown. 1 day 3 h 20 m gives day and hour only; 5 m 9 s
	/// gives minutes and seconds; zero gives "0" plus the second unit.
	/// </summary>
	public static string GetRemainingTimeString(TimeSpan time)
	{
		int cnt = 0;
		string str = string.Empty;
		if (0 < time.Days)
		{
			str += (time.Days.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_DAY) + " ");
			cnt++;
		}
		if (2 > cnt)
		{
			if (0 < time.Hours)
			{
				str += (time.Hours.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_HOUR) + " ");
				cnt++;
			}
		}
		if (2 > cnt)
		{
			if (0 < time.Minutes)
			{
				str += (time.Minutes.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_MINUTE) + " ");
				cnt++;
			}
		}
		if (2 > cnt)
		{
			str += (time.Seconds.ToString("f0") + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND));
		}
		return str;
	}
	
	/// <summary>
	/// Checks cost only and deducts nothing. A missing level row returns false with no dialog;
	/// otherwise the first shortage (crystal, then gold, then each item) opens its dialog and
	/// returns false.
	/// </summary>
	public bool CheckBuildingMaterial(BuildingModel.Param data, int level)
	{
		BuildingModel.BuildingInfo buildingInfo = data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == level );
		if (buildingInfo == null)
		{
			return false;
		}
		if (Singleton<GlobalDataManager>.I.m_Player.status.crystal < buildingInfo.crystal)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CRYSTAL_SHORTAGE), null);
			return false;
		}
		if (Singleton<GlobalDataManager>.I.m_Player.status.gold < buildingInfo.money)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GOLD_SHORTAGE), null);
			return false;
		}
		foreach (BuildingModel.ItemInfo costItem in buildingInfo.itemInfo)
		{
			ItemModel.Param haveItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == costItem.iId);
			if (null == haveItem || haveItem.num < costItem.num)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE), null);
				return false;
			}
		}
		return true;
	}
	
	public int GetWorkCarpenters()
	{
		// A carpenter counts as working unless it is heading back (ReturnToAjito or
		// ReturnToCenter).
		int count = 0;
		foreach (Character carpenter in carpenterList)
		{
			TownCarpenterController ctr = (TownCarpenterController)carpenter.controller;
			if (ctr.Step != TownCarpenterController.StepID.ReturnToAjito && ctr.Step != TownCarpenterController.StepID.ReturnToCenter)
			{
				count++;
			}
		}
		return count;
	}
	
	public bool CheckCarpentersFree()
	{
		// With carpenterNum 2 and two carpenters working, the shortage dialog opens and false is
		// returned.
		if (Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum <= GetWorkCarpenters())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CARPENTER_SHORTAGE), null);
			return false;
		}
		return true;
	}

	/// 壊れるモデルを消す
	public void DestroyBuilding(Building target)
	{
		// A null target is ignored. The building is deselected if it is the current selection,
		// then its model, its list entry and its GameObject are removed.
		if (null == target)
			return;
		CancelSelectBuilding(target);
		target.DestroyModelObject();
		buildings.Remove(target);
		Destroy(target.gameObject);
	}
	public void DestroyAllBuilding(bool bAll = true)
	{
		// With bAll false, bId 0 buildings are kept and every other one is destroyed; the kept
		// ones become the new list.
		List<Building> buildingsTemp = new List<Building>();

		foreach (Building building in buildings)
		{
			if (false == bAll && building.Data.bId == 0)
			{
				buildingsTemp.Add(building);
			}
			else
			{
				Destroy(building.gameObject);
			}
		}
		buildings = buildingsTemp;
	}

	public void ChangeScene(NextScene next)
	{
		// nextScene must be set before the cleanup state is entered.
		nextScene = next;
		TownStateCleanup c = new TownStateCleanup(this);
		state.SetState(c, true);
	}

	public void OnAction(Building target)
	{
		if (null == target)
			return;

		// The ActionMove state is entered first; the selection is then cleared and the UI slides
		// out.
		TownStateActionMove s = null;
		s = new TownStateActionMove(this);
		s.ActionBuilding = target;
		state.SetState(s, true);
		SelectBuilding(null);
		ScreenOutUI();
	}

	public void OnActionComplete(Building target)
	{
		if (null == target)
			return;
		// Runs when the action move ends: dispatches on the building's actionMode; a null target
		// or an unknown mode does nothing.
		switch ((ActionMode)target.Data.actionMode)
		{
		case ActionMode.InAjitoMove:
			InHouseMoveParam param = (InHouseMoveParam)target.Data.actionParam;
			switch (param)
			{
			case InHouseMoveParam.Town:
				SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
				break;
			}
			break;
		case ActionMode.InBathMove:
			TownStateInTheBath s = new TownStateInTheBath(this);
			s.targetBuilding = target;
			State.SetState(s, true);
			break;

		}
	}

	public void Save()
	{
	}

	void OnDestroy()
	{
		// Final teardown: UI objects, citizens, buildings, the path grid, the layer collision rule
		// and the three models. The IsValid check keeps the grid cleanup from calling a
		// PathFindingManager that no longer exists.
		Destroy(fieldPanel);
		Destroy(TownPanel);
		Destroy(OverAllObject);
		DestroyAllCitizen();
		DestroyAllBuilding();
		if (Singleton<PathFindingManager>.IsValid())
			Singleton<PathFindingManager>.I.CleanupGridGraph();

		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Friend"),LayerMask.NameToLayer("StageObject"), false);
		if (null != skyModel)
		{
			Destroy(skyModel);
		}
		skyModel = null;

		if (null != shipModel)
		{
			Destroy(shipModel);
		}
		shipModel = null;

		if (null != fieldMode)
		{
			Destroy(fieldMode);
		}
		fieldMode = null;
	}

	public bool IsEnablePlacement(Building move_building)
	{
		// Checks the building's current rect while ignoring the building itself, so a move doesn't
		// collide with its old spot.
		return IsEnablePlacement(move_building.GetRect(), move_building);
	}
	/// <summary>
	/// Strict overlap test, symmetric in a and b; edges that only touch don't count. a = (0,0,2,2)
	/// and b = (2,0,2,2) fail because 2 &lt; 2 is false.
	/// </summary>
	public static bool IsInside(Rect a, Rect b)
	{
		return a.x < b.x + b.width && b.x < a.x + a.width
			&& a.y < b.y + b.height && b.y < a.y + a.height;
	} 

	public void Cleanup()
	{
		// The walking player is cleaned up first, then characters, buildings, carpenters and the
		// construct building, the grid and the field model. The sky, the ship and fieldPanel stay
		// until OnDestroy.
		CleanupWalkingMode();
		DestroyAllCitizen();
		DestroyAllBuilding();
		DestroyAllCarpenter();
		DestroyConstructBuilding();
		if (Singleton<PathFindingManager>.IsValid())
			Singleton<PathFindingManager>.I.CleanupGridGraph();

		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Friend"),LayerMask.NameToLayer("StageObject"), false);
		if (null != fieldMode)
		{
			Destroy(fieldMode);
		}
		fieldMode = null;
		TownPanel.gameObject.SetActive(false);
	}

	public Rect GetFieldRect()
	{
		// A field centred on the origin with each cell count doubled: fieldXMax 40 and fieldZMax
		// 41 give Rect(-40, -41, 80, 82).
		int xMax = Singleton<GlobalDataManager>.I.townMaster.fieldXMax;
		int zMax = Singleton<GlobalDataManager>.I.townMaster.fieldZMax;
		return new Rect(
			-xMax * 2 * 0.5f,
			-zMax * 2 * 0.5f,
			xMax * 2,
			zMax * 2);
	}

	/// <summary>
	/// Scans interior x from 1 to fieldXMax - 2 at the given posZ for unlocked cells. With cells at
	/// x = 4..9, min is 4 and max is 9; with none, both stay -1 and the result is false.
	/// </summary>
	public bool GetPieceValidRangeX(int posZ, out int min, out int max)
	{
		min = -1;
		max = -1;
		for (int i = 1; i < Singleton<GlobalDataManager>.I.townMaster.fieldXMax - 1; i++)
		{
			TownMasterModel.RegionPos regionPos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o => o.posX == i && o.posZ == posZ);
			if (null == regionPos)
				continue;
			if (regionPos.regionId > Singleton<GlobalDataManager>.I.m_Player.town.regionId)
				continue;
			if (min < 1)
				min = i;
			if (max < i)
				max = i;
		}
		if (-1 == min || -1 == max)
		{
			return (false);
		}
		return (true);
	}
	/// <summary>
	/// Unlike the X version, this scans every z and returns zero-based indices: it looks up master
	/// cell (posX + 1, i + 1). With unlocked master z 5..8, min is 4 and max is 7.
	/// </summary>
	public bool GetPieceValidRengeZ(int posX, out int min, out int max)
	{
		min = -1;
		max = -1;
		for (int i = 0; i < Singleton<GlobalDataManager>.I.townMaster.fieldZMax; i++)
		{
			TownMasterModel.RegionPos regionPos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o => o.posX == posX + 1 && o.posZ == i + 1);
			if (null == regionPos)
				continue;
			if (regionPos.regionId > Singleton<GlobalDataManager>.I.m_Player.town.regionId)
				continue;
			if (min < 0)
				min = i;
			if (max < i)
				max = i;
		}
		if (-1 == min || -1 == max)
		{
			return (false);
		}
		return (true);
	}
	
	public bool IsEnablePlacement(int x, int z, int size_x, int size_z)
	{
		return IsEnablePlacement(new Rect(x, z, size_x, size_z),null);	
	}
	
	/// <summary>
	/// Fails if the rect overlaps any other building's GetRect. It then checks each cell of the
	/// rect: cells absent from the master or in locked regions are skipped, and any other cell with
	/// non-zero status blocks. Rect (10,12,2,2) checks (10,12), (10,13), (11,12) and (11,13).
	/// </summary>
	public bool IsEnablePlacement(Rect rect, Building ignore_building)
	{
		// 他のビルとかその他障害位置
		foreach (Building building in buildings)
		{
			if (null == building)
				continue;
			if (null != ignore_building)
			{
				if (building == ignore_building)
					continue;
			}
			if (IsInside(building.GetRect(), rect) || IsInside(rect, building.GetRect()))
			{
				return false;
			}
		}
		// フィールドの外
		for (int x = 0; x < (int)rect.width; x++)
		{
			for (int z = 0; z < (int)rect.height; z++)
			{
				TownMasterModel.RegionPos regionPos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o => o.posX == rect.x + x && o.posZ == rect.y + z);
				if (null == regionPos)
					continue;
				if (regionPos.regionId > Singleton<GlobalDataManager>.I.m_Player.town.regionId)
					continue;
				if (regionPos.status != 0)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the first building in list order whose field rect overlaps, or null; when several
	/// overlap, insertion order decides.
	/// </summary>
	public Building GetInsideBuilding(Rect rect)
	{
		foreach (Building building in buildings)
		{
			if (null == building)
				continue;
			if (IsInside(building.GetFieldRect(), rect) || IsInside(rect, building.GetFieldRect()))
			{
				return building;
			}
		}
		return null;
	}
	
	public int GetBuildingCount(int id)
	{
		// Counts every entry with that bId in the player's town list, whatever its status.
		return Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindAll(o=>o.bId == id).Count;
	}
	
	/// <summary>
	/// Returns the entry with the lowest level, or null when the bId has none; List.Sort is not
	/// stable, so equal levels come back in no fixed order.
	/// </summary>
	public TownMasterModel.Buildable GetLowerBuildableInfo(int id)
	{
		List<TownMasterModel.Buildable> buildables = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll(o => o.bId == id);
		if (buildables.Count == 0)
			return null;
		buildables.Sort(delegate(TownMasterModel.Buildable a, TownMasterModel.Buildable b)
        {
            if (a.level < b.level)
            {
                return -1;
            }
            else if (a.level > b.level)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        });
		return buildables[0];
	}
	/// <summary>
	/// Returns the highest entry whose level is at or below the player's level, but the first entry
	/// is taken even when it is higher. Levels [5,10,20]: player 12 gives 10, player 3 gives 5; no
	/// entries gives null.
	/// </summary>
	public TownMasterModel.Buildable GetActiveBuildableInfo(int id)
	{
		List<TownMasterModel.Buildable> buildables = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll(o => o.bId == id);
		buildables.Sort(delegate(TownMasterModel.Buildable a, TownMasterModel.Buildable b)
        {
            if (a.level < b.level)
            {
                return -1;
            }
            else if (a.level > b.level)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        });
		TownMasterModel.Buildable buildale = null;
		foreach (TownMasterModel.Buildable build in buildables)
		{
			if( buildale != null && build.level > Singleton<GlobalDataManager>.I.m_Player.status.level)
				break;
			buildale = build;
		}
		return buildale;
	}
	/// <summary>
	/// Returns the first entry above the player's level, or the last entry if none is above. Levels
	/// [5,10,20]: player 12 gives 20, player 25 gives 20, player 3 gives 5.
	/// </summary>
	public TownMasterModel.Buildable GetNextBuildableInfo(int id)
	{
		List<TownMasterModel.Buildable> buildables = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll(o => o.bId == id);
		buildables.Sort(delegate(TownMasterModel.Buildable a, TownMasterModel.Buildable b)
        {
            if (a.level < b.level)
            {
                return -1;
            }
            else if (a.level > b.level)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        });
		TownMasterModel.Buildable buildale = null;
		foreach (TownMasterModel.Buildable build in buildables)
		{
			buildale = build;
			if (build.level > Singleton<GlobalDataManager>.I.m_Player.status.level)
				break;
		}
		return buildale;
	}
	
	/// <summary>
	/// Polls once a frame until the Animator's GameObject has no Animation component or it has
	/// stopped, then calls onComplete, which must not be null.
	/// </summary>
	IEnumerator CheckAnimator(Animator anim, System.Action onComplete)
	{
		while (null != anim.animation && anim.animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		onComplete();
	}
	
	/// <summary>
	/// Waits until the Animation stops playing, checking once a frame, then calls onComplete, which
	/// must not be null.
	/// </summary>
	IEnumerator PlayAnimation(Animation anim, System.Action onComplete)
	{
		while (anim.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		onComplete();
	}
	
	/// <summary>
	/// Loads a prefab by model id; the callback gets null if the asset is not a GameObject.
	/// </summary>
	public IEnumerator LoadAsyncPrefab(string file, System.Action<GameObject> onComplete)
	{
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(GetPrefabPath(file), this,
			asset => 
			{
				if (null != onComplete)
					onComplete(asset.asset as GameObject);
			}
		));
	}
	
	public string GetPrefabPath(string id)
	{
		return BuildingModel.BuildingInfo.GetModelPath(id);
	}

	public void InRegulateUI()
	{
		// Each call raises the counter and blocks input through the overlay and the CommonUI front
		// collider; only the matching number of OutRegulateUI calls releases it.
		regulateUICount++;
		OverAllObject.SetActive (true);
		IsRegulateUI = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
	}

	public void OutRegulateUI()
	{
		regulateUICount--;
		// The release uses "<= 0", so an extra Out call still ends in the unblocked state.
		if (regulateUICount <= 0)
		{
			OverAllObject.SetActive (false);
			IsRegulateUI = false;
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		}
	}

	public void ClearRegulateUI()
	{
		// Resets the counter outright, hides the overlay and the waiting indicator; used by Setup,
		// Suspend and Resume, which may run with requests still outstanding.
		regulateUICount = 0;
		OverAllObject.SetActive (false);
		IsRegulateUI = false;
		Singleton<UIManager>.I.CommonUI.IsShowWaiting = false;
	}


	public void SetRegulateCamera(bool isEnable)
	{
		IsRegulateCamera = isEnable;
	}

	IEnumerator CoroutineProcessConstructCompleteActing(Building target)
	{
		// Blocks camera and UI, plays the complete logo for the building, then restores the edit
		// camera and BGM. IsConstructComplete is cleared only when the player closes the result
		// dialog, so rank-up and region upgrade wait for that, and TutorialProc runs then.
		IsConstructComplete = true;
		SetRegulateCamera(true);
		InRegulateUI();
		Singleton<SoundManager>.I.StopBGM();
		MainCamera.SetupCompleteMode(target);
		completeLogo = Instantiate(Resources.Load("UI/Prefabs/Town/UI_CompleteLogo")) as GameObject;
		CompleteLogo logo = completeLogo.GetComponent<CompleteLogo>();
		logo.transform.parent = TownPanel.transform;
		logo.transform.localPosition = Vector3.zero;
		logo.transform.localScale = Vector3.one;
		logo.transform.localRotation = Quaternion.identity;
		
		yield return StartCoroutine(logo.PlayLogo(target));
		if (null != completeLogo)
		{
			Destroy(completeLogo);
			completeLogo = null;
		}
		MainCamera.SetupEditMode(MainCamera.lookPositionEnd);
		Singleton<SoundManager>.I.ResumeBGM();
		SetRegulateCamera(false);
		OutRegulateUI();

		string msg = string.Empty;
		// Builds the dialog text from name, level prefix, level, a blank line and the description.
		msg += target.Data.name + " " + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level.ToString();
		msg += "\n\n";
		msg += target.Data.description;
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
			s =>
			{
				IsConstructComplete = false;
				TutorialProc();
			}
		);
	}

	IEnumerator CoroutineProcessRankupActing(string message, List<BuildingCompleteModel.OpenBuilding> buildingList)
	{
		// Waits for the construct-complete presentation to end before showing the rank-up UI. The
		// coroutine returns right after subscribing, and IsConstructRankup stays set until the
		// UI's m_OnComplete fires.
		IsConstructRankup = true;
		while (IsConstructComplete)
		{
			yield return new WaitForEndOfFrame();
		}
		Singleton<SoundManager>.I.StopBGM();
		rankUpLogo = (Instantiate(Resources.Load("UI/Prefabs/UI_RankUp")) as GameObject);
		UI_RankUp rankup = rankUpLogo.GetComponent<UI_RankUp>();
		rankup.transform.parent = TownPanel.transform;
		rankup.transform.localPosition = Vector3.zero;
		rankup.transform.localScale = Vector3.one;
		rankup.transform.localRotation = Quaternion.identity;
		rankup.Open(message, buildingList);
		rankup.m_OnComplete += () => 
		{
			Singleton<SoundManager>.I.ResumeBGM();
			if (null != rankUpLogo)
			{
				Destroy(rankUpLogo);
				rankUpLogo = null;
			}
			IsConstructRankup = false;
		};
	}

	public void StartRegionUpgradeActing()
	{
		StartCoroutine(CoroutineProcessRegionUpgrade());
	}

	IEnumerator CoroutineProcessRegionUpgrade()
	{
		// Waits for both earlier presentations, then sends the region's carpenters out, waits for
		// the player to close the upgrade menu, swaps in the new region's field model and restores
		// the camera and UI.
		while (IsConstructComplete || IsConstructRankup)
		{
			yield return new WaitForEndOfFrame();
		}
		CancelSelectBuilding();
		ScreenOutUI();
		
		// Uses m_Player.town.regionId, which the construct-complete response has already updated
		// to the new region.
		TownMasterModel.RegionInfo regionInfo = Singleton<GlobalDataManager>.I.townMaster.cityRegionMasterArr.Find(o => o.id == Singleton<GlobalDataManager>.I.m_Player.town.regionId);
		TownCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		SetRegulateCamera(true);
		InRegulateUI();

		Vector3 pos = CityBases.ModelObject.transform.position;
		Quaternion rot = CityBases.ModelObject.transform.rotation;
		List<Character> regionCarpenter = new List<Character>();
		for (int i = 0; i < regionInfo.carpenterNum; i++)
		{
			int posX;
			int posZ;
			regionInfo.GetCarpenterPos(i, out posX, out posZ);

			Character carpenter = Singleton<CharacterManager>.I.PopTownCarpenter(new Vector3(pos.x, 0, pos.z), rot);
			// Region carpenters move faster than build carpenters (run 8, walk 3 times the
			// coefficient) and go on the StageObject layer, which SetupData set to ignore the
			// Friend layer.
			carpenter.RunSpeed = carpenter.MoveSpeedCoefficient * 8f;
			carpenter.WalkSpeed = carpenter.MoveSpeedCoefficient * 3f;
			carpenter.transform.localScale = CharactorScale;
			carpenter.gameObject.layer = LayerMask.NameToLayer("StageObject");
			TownRegionCarpenterController carpenterController = carpenter.gameObject.AddComponent<TownRegionCarpenterController>();
			carpenterController.TargetPosition = Building.GetFieldPosition(posX, posZ);

			// Collisions with every box collider under the field's WallCollider are ignored for
			// each carpenter, so the walls don't stop them.
			Transform wall = fieldMode.transform.FindChild("WallCollider");
			if(null != wall)
			{
				foreach(BoxCollider col in wall.GetComponentsInChildren<BoxCollider>())
				{
					Physics.IgnoreCollision(col, carpenter.transform.collider);
				}
			}

			regionCarpenter.Add(carpenter);
			if (0 == i)
			{
				camera.TargetCharacter = carpenter;
			}
		}
		camera.SetRotateH(TownCamera.defaultRotationH);
		camera.SetDistance(TownCamera.defaultDistance);
		bool bMoveEnd = false;
		// Polls every frame until each carpenter reaches Working; with carpenterNum 0 the list is
		// empty and the loop ends after one frame.
		while (!bMoveEnd)
		{
			bMoveEnd = true;
			foreach (Character carpenter in regionCarpenter)
			{
				TownRegionCarpenterController controller = carpenter.GetComponent<TownRegionCarpenterController>();
				if (controller.Step != TownRegionCarpenterController.StepID.Working)
				{
					bMoveEnd = false;
					break;
				}
			}
			yield return new WaitForEndOfFrame();
		}
		//遠巻きに見る
		camera.TargetCharacter = null;
		camera.zoomLerpTime = 0.02f;
		camera.SetRotateH(TownCamera.maxRotationH);
		camera.SetDistance(TownCamera.kMaxDistance/2f);
		bool bActing = true;
		regionUpgradeMenu.Open(() =>
		                       {
			bActing = false;
		});
		while (bActing)
		{
			yield return new WaitForEndOfFrame();
		}
		camera.TargetCharacter = null;
		foreach (Character carpenter in regionCarpenter)
		{
			Singleton<CharacterManager>.I.DePopCharacter(carpenter);
		}

		// Rebuilds the field for the new region, which also refills the road and region cell lists
		// and FieldValidRect.
		yield return StartCoroutine(Singleton<TownManager>.I.SetupFieldModel(Singleton<GlobalDataManager>.I.m_Player.town.regionId));
		bActing = true;
		regionUpgradeMenu.Close(() =>
		                        {
			bActing = false;
		});
		while (bActing)
		{
			yield return new WaitForEndOfFrame();
		}
		camera.zoomLerpTime = FieldCamera.defaultZoomLerpTime;
		camera.SetRotateH(TownCamera.defaultRotationH);
		camera.SetDistance(TownCamera.defaultDistance);

		ScreenInUI();
		Singleton<SoundManager>.I.StopBGM();
		// BGM is stopped and resumed right away.
		Singleton<SoundManager>.I.ResumeBGM();
		SetRegulateCamera(false);
		OutRegulateUI();
	}

	public void StartCharaEvolu(int cid)
	{
		// The flags are set before the scene change so the later Setup keeps the current town
		// data.
		IsEvolu = true;
		EvoluCardId = cid;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.CharaEvolu, true);
	}
	
	public void StartCharaEvoluEnd()
	{
		// Looks up the evolved card by cId; it must exist in stockCards, since its talkEventName5
		// is read directly. Both flags are cleared only after the dialog closes.
		CardModel.Param card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => o.cId == EvoluCardId);
		// talkEventName5
		Singleton<UIManager>.I.CommonUI.OpenTalk(card.talkEventName5, gameObject,
			() => 
			{
				string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_EVOLU_GET), card.name);
			
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
					result => 
					{
						IsEvolu = false;
						EvoluCardId = 0;
					}
				);
			}
		);
	}
	
	/// <summary>
	/// Starts construction locally before the server replies. On success the server's record
	/// replaces Info, player status and items are updated, Info is added to the town list and paths
	/// are rescanned. On error, Yes re-runs the whole method, including OnConstruction.
	/// </summary>
	public void RequestServerConstructBuilding(Building target)
	{
		/// 先にいろいろやる
		target.OnConstruction();

		/// サーバーに、開始したということを報告
		BuiltBuildingModel.RequestBuiltBuilding requestData = new BuiltBuildingModel.RequestBuiltBuilding();
		requestData.bId = target.Data.bId;
		requestData.posX = target.PosX;
		requestData.posZ = target.PosZ;
		InRegulateUI();
		Singleton<NetworkManager>.I.Request<BuiltBuildingModel.RequestBuiltBuilding, BuiltBuildingModel>(BuiltBuildingModel.RequestBuiltBuilding.path, requestData,
			result =>
			{
				OutRegulateUI();
				if(result.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestServerConstructBuilding(target);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
				}
				else
				{
					/// 砦情報更新
					target.ConstructStartTime = GetNowDateTime();
					/// 建設情報更新
					target.Info = result.result;				
					/// プレイヤー情報更新
					Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
					Singleton<GlobalDataManager>.I.m_Player.stockItems = result.result.items;
					/// 建設リストなどの更新
					Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(target.Info);
					Singleton<TownManager>.I.MainMenu.TutorialProc();
					Singleton<TownManager>.I.RefreshTownInfo();

					// 経路を更新
					Singleton<PathFindingManager>.I.Scan();

					// 実績
					NetworkNative.unlockAchievements(result.result.achievements);
				}
			},string.Empty
		);
	}

	public void RequestServerLevelupBuilding(Building target)
	{
		// The cost row is read at the current level before Level is incremented. A retry
		// decrements Level first because the method increments it again: Level 2 goes to 3, an
		// error retry sets 2, then the rerun sets 3.
		BuildingModel.BuildingInfo levelupInfo = target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);
		++target.Level;
		// A positive crystal cost on the current level row takes the crystal path: the level-up
		// completes at once, and ERR_CRYSTAL_USED_ERR counts as success. Otherwise a timed
		// level-up starts.
		if (0 < levelupInfo.crystal)
		{
			// クリスタルで完成させる場合
			BuiltBUildingCrystalModel.RequestLevelupComplete requestData = new BuiltBUildingCrystalModel.RequestLevelupComplete();
			requestData.ubId = target.Info.ubId;
			requestData.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
			InRegulateUI();
			Singleton<NetworkManager>.I.Request<BuiltBUildingCrystalModel.RequestLevelupComplete, BuiltBUildingCrystalModel>(BuiltBUildingCrystalModel.RequestLevelupComplete.path, requestData,
				result =>
				{
					OutRegulateUI();
					switch (result.Error)
					{
					case App.Network.Error.None:
					case App.Network.Error.ERR_CRYSTAL_USED_ERR:
						// 建設情報更新
						BuildingModel.BuildingInfo nextInfo = target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);
						// The new level's model is loaded asynchronously; the building goes idle,
						// plays the effect and records completion only once it exists, while the
						// path rescan below runs at once.
						target.CreateModelObjectAsync(nextInfo.modelId, retObj=>
						{
							target.OnIdle();
							target.PlayCompleteEffect();
							Singleton<TownManager>.I.OnCompleteCristalConstruct(target, result.result);
						});

						// 経路を更新
						Singleton<PathFindingManager>.I.Scan();
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
							sel => 
							{
								if (sel == Dialog.Result.Yes)
								{
									--target.Level;
									RequestServerLevelupBuilding(target);
								}
								else
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						);
						break;
					}
				}, string.Empty
			);
		}
		else
		{
			/// 先にいろいろやる
			target.isStartup = true;
			target.Info.buildRestTime = string.Empty;
			target.Info.status = (int)TownBuildingState.Constructing;
			/// サーバーに、開始したということを報告
			BuiltBuildingModel.RequestLevelupBuilding requestData = new BuiltBuildingModel.RequestLevelupBuilding();
			requestData.ubId = target.Info.ubId;
			InRegulateUI();
			Singleton<NetworkManager>.I.Request<BuiltBuildingModel.RequestLevelupBuilding, BuiltBuildingModel>(BuiltBuildingModel.RequestLevelupBuilding.path, requestData,
				result =>
				{
					OutRegulateUI();
					if (result.Error != App.Network.Error.None)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
							sel => 
							{
								if (sel == Dialog.Result.Yes)
								{
									--target.Level;
									RequestServerLevelupBuilding(target);
								}
								else
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						);
					}
					else
					{
						/// 砦情報更新
						target.OnConstruction(false);
						target.ConstructStartTime = GetNowDateTime();
						/// 建設情報更新
						target.Info = result.result;				
						/// プレイヤー情報更新
						Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
						Singleton<GlobalDataManager>.I.m_Player.stockItems = result.result.items;
						/// 建設リストなどの更新
						Singleton<TownManager>.I.RefreshTownInfo();
						// The updated record is copied into the matching town-list entry by ubId.
						int idx = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
						Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr[idx].Copy(target.Info);
					}
				},string.Empty
			);
		}
	}
	
	/// <summary>
	/// Sends bId, position and current crystals to finish construction with crystals;
	/// ERR_CRYSTAL_USED_ERR counts as success, like None.
	/// </summary>
	public void RequestServerConstructCrystalBuilding(Building target)
	{
		//// サーバーに、クリスタルで完成させるよということを報告
		BuiltBUildingCrystalModel.RequestBuildComplete requestData = new BuiltBUildingCrystalModel.RequestBuildComplete();
		requestData.bId = target.Data.bId;
		requestData.posX = target.PosX;
		requestData.posZ = target.PosZ;
		requestData.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		InRegulateUI();
		Singleton<NetworkManager>.I.Request<BuiltBUildingCrystalModel.RequestBuildComplete, BuiltBUildingCrystalModel>(BuiltBUildingCrystalModel.RequestBuildComplete.path, requestData,
			ret =>
			{
				OutRegulateUI();
				switch (ret.Error)
				{
				case App.Network.Error.None:
				case App.Network.Error.ERR_CRYSTAL_USED_ERR:
					OnCompleteCristalConstruct(target, ret.result);
					// 経路を更新
					Singleton<PathFindingManager>.I.Scan();
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestServerConstructCrystalBuilding(target);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
					break;
				}
			},string.Empty
		);
	}
	
	public void OnCompleteCristalConstruct(Building target, BuiltBUildingCrystalModel.Param completeData)
	{
		// Applies the crystal result: Info, crystals, production start, and an update of the town
		// list (added when its ubId is new, copied into the existing entry otherwise), then
		// completes the construction.
		target.Info = completeData.userCityBuilding;
		Singleton<GlobalDataManager>.I.m_Player.status.crystal = completeData.crystal;
		RefreshTownInfo();
		target.ProductionStartTime = GetNowDateTime();
		int idx = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == completeData.userCityBuilding.ubId);
		if (idx == -1)
		{
			Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(target.Info);
		}
		else
		{
			Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr[idx].Copy(target.Info);
		}
		target.OnConstructionComplete();	
	}
	
	public void RequestServerConstructCompleteBuilding(Building target, bool bUseCrystal)
	{
		// サーバーに、時間で完成したよということを報告
		BuildingCompleteModel.RequestCompleteBuilding requestData = new BuildingCompleteModel.RequestCompleteBuilding();
		requestData.ubId = target.Info.ubId;
		// The crystal choice goes to the server as 1 or 0.
		requestData.bUseCrystal = (bUseCrystal ? 1 : 0);
		requestData.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		InRegulateUI();
		Singleton<NetworkManager>.I.Request<BuildingCompleteModel.RequestCompleteBuilding, BuildingCompleteModel>(BuildingCompleteModel.RequestCompleteBuilding.path, requestData,
			ret =>
			{
				OutRegulateUI();
				switch (ret.Error)
				{
				case App.Network.Error.None:
				case App.Network.Error.ERR_CRYSTAL_USED_ERR:
					// A building in Destroy status skips the completion presentation; for any
					// other building the presentation starts and the stored list entry is marked
					// Complete.
					if (target.Info.status == (int)TownBuildingState.Destroy)
					{
						// まれにクリスタルの場合は演出が重なることがあるのでキャンセル
					}
					else
					{
						StartCoroutine(CoroutineProcessConstructCompleteActing(target));

						TownModel.BuiltBuildingInfo oldInfo = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == target.Info.ubId);
						oldInfo.status = (int)TownBuildingState.Complete;
						oldInfo.spendTime = string.Empty;
					}

					// Player level and region are captured before the response is applied, so the
					// checks below can start rank-up or region upgrade when either one changed.
					int level = Singleton<GlobalDataManager>.I.m_Player.status.level;
					int regionId = Singleton<GlobalDataManager>.I.m_Player.town.regionId;
					target.Info.buildRestTime = TimeSpan.Zero.ToString();
					target.Info.spendTime = TimeSpan.Zero.ToString();
					// プレイヤー情報更新
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
					Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
					// 拠点情報更新
					Singleton<GlobalDataManager>.I.m_Player.town.regionId = ret.result.regionId;
					Singleton<TownManager>.I.RefreshTownInfo();
					target.ProductionStartTime = GetNowDateTime();
					// A finished demolition removes the building through DestroyObstructBuilding.
					if (target.Info.status == (int)TownBuildingState.Destroy)
					{
						DestroyObstructBuilding(target);
					}
					if (Singleton<GlobalDataManager>.I.m_Player.status.level != level)
					{
						StartCoroutine(CoroutineProcessRankupActing (string.Empty, ret.result.openBuildList));
					}
					if (regionId != Singleton<GlobalDataManager>.I.m_Player.town.regionId)
					{
						StartRegionUpgradeActing ();
					}

					// 経路を更新
					Singleton<PathFindingManager>.I.Scan();
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						sel =>
						{
							if (sel == Dialog.Result.Yes)
								RequestServerConstructCompleteBuilding(target, bUseCrystal);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
						);
					break;
				}
			}, string.Empty
		);
	}
	
	public void RequestServerDestroyBuilding(Building target)
	{
		// On success the building is marked Destroy and its construction timer restarts, then the
		// server record replaces Info.
		BuiltBuildingModel.RequestDestroyBuilding requestData = new BuiltBuildingModel.RequestDestroyBuilding();
		requestData.ubId = target.Info.ubId;
		InRegulateUI();

		Singleton<NetworkManager>.I.Request<BuiltBuildingModel.RequestDestroyBuilding, BuiltBuildingModel>(BuiltBuildingModel.RequestDestroyBuilding.path, requestData,
			result =>
			{
				OutRegulateUI();
				if(result.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestServerDestroyBuilding(target);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
				}
				else
				{
					/// 先にいろいろやる
					target.isStartup = true;
					target.Info.buildRestTime = string.Empty;
					target.Info.status = (int)TownBuildingState.Destroy;
					target.OnConstruction(false);
					
					/// 砦情報更新
					target.ConstructStartTime = GetNowDateTime();
					/// 建設情報更新
					target.Info = result.result;				
					///プレイヤー情報更新
					Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
					/// 建設リストなどの更新
					Singleton<TownManager>.I.RefreshTownInfo();	
				}
			},string.Empty
		);
	}

	public void DestroyObstructBuilding(Building target)
	{
		StartCoroutine(CoroutineDestroyObstructBuilding(target));
	}

	/// <summary>
	/// Removes the ubId from the player's town list, plays effect 12 on the model, waits one second
	/// for it, then destroys the building.
	/// </summary>
	protected IEnumerator CoroutineDestroyObstructBuilding(Building target)
	{
		/// 建設リストから削除
		int idx = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
		if (idx != -1)
		{
			Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.RemoveAt(idx);
		}
		EffectController ctr = Singleton<EffectManager>.I.Create(12, target.transform);
		if (null != ctr)
		{
			ctr.Parent = target.ModelObject.transform;
			ctr.Position = target.ModelObject.transform.position;
			ctr.PlayDefault();
		}
		yield return new WaitForSeconds(1);

		DestroyBuilding(target);
	}

	/// <summary>
	/// On success, cancelling a demolition returns the building to Complete. Cancelling
	/// construction lowers Level: at 3 the level-2 model loads again, and at 1 the building reaches
	/// 0 and is removed. In both construction cases the building's carpenter is sent back, so
	/// target.Character must be set.
	/// </summary>
	public void RequestServerConstructCancelBuilding(Building target)
	{
		/// サーバーに、キャンセルしたことを報告
		TownCancelModel.RequestCancel requestData = new TownCancelModel.RequestCancel();
		requestData.ubId = target.Info.ubId;
		InRegulateUI();
		Singleton<NetworkManager>.I.Request<TownCancelModel.RequestCancel, TownCancelModel>(TownCancelModel.RequestCancel.path, requestData,
			ret =>
			{
				OutRegulateUI();
				if(ret.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestServerConstructCancelBuilding(target);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
				}
				else
				{
					// 砦情報更新
					target.Info.buildRestTime = string.Empty;
					// The progress object is hidden and the building is deselected before its
					// status is changed.
					target.ProgressObject.SetActive(false);
					Singleton<TownManager>.I.CancelSelectBuilding(target);
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
					Singleton<TownManager>.I.RefreshTownInfo();
					target.isStartup = false;
					target.OnIdle();
					if (target.Info.status == (int)TownBuildingState.Destroy)
					{
						target.Info.status = (int)TownBuildingState.Complete;
					}
					else
					{
						target.Level--;
						if (0 < target.Level)
						{
							target.Info.status = (int)TownBuildingState.Complete;
							BuildingModel.BuildingInfo nextInfo = target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);
							target.CreateModelObjectAsync(nextInfo.modelId, retObj =>
							{
								TownCarpenterController ctr = (TownCarpenterController)target.Character.controller;
								ctr.ReturnBackCityBase();
								target.SetCharacter(null);
							});
						}
						else
						{
							int idx = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
							if(idx != -1)
							{
								Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.RemoveAt(idx);
							}
							DestroyBuilding(target);
							TownCarpenterController ctr = (TownCarpenterController)target.Character.controller;
							ctr.ReturnBackCityBase();
							target.SetCharacter(null);
						}
					}

					// 経路を更新
					Singleton<PathFindingManager>.I.Scan();
				}
			},string.Empty
		);
		
	}
	
	/// <summary>
	/// The building leaves the scene right after the request is sent, without waiting for the
	/// reply. The reply only updates player data and sets target.Info.status to Storage, and
	/// SetupData skips Storage entries on the next load.
	/// </summary>
	public void RequestServerStorageBuilding(Building target)
	{
		TownStorageModel.RequestStorageBuilding requestData = new TownStorageModel.RequestStorageBuilding();
		requestData.ubId = target.Info.ubId;
		InRegulateUI();
		Singleton<NetworkManager>.I.Request<TownStorageModel.RequestStorageBuilding, TownStorageModel>(TownStorageModel.RequestStorageBuilding.path, requestData,
			result =>
			{
				OutRegulateUI();
				if(result.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestServerStorageBuilding(target);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
				}
				else
				{
					Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
					Singleton<GlobalDataManager>.I.m_Player.addParameter = result.result.addParameter;
					Singleton<TownManager>.I.RefreshTownInfo();	
					target.Info.status = (int)TownBuildingState.Storage;
					// 経路を更新
					Singleton<PathFindingManager>.I.Scan();
				}
			},string.Empty
		);
		DestroyBuilding(target);
	}

	/// <summary>
	/// Reports the building's new position. On success it plays the set sound and marks it
	/// Complete; when isStorage is true, production restarts from zero at the current time.
	/// </summary>
	public void RequestServerMoveBuilding(Building target, bool isStorage)
	{
		/// サーバーに、移動完了を報告
		TownMoveModel.RequestMoveBuilding requestData = new TownMoveModel.RequestMoveBuilding();
		requestData.ubId = target.Info.ubId;
		requestData.posX = target.PosX;
		requestData.posZ = target.PosZ;
		InRegulateUI();
		Singleton<NetworkManager>.I.Request<TownMoveModel.RequestMoveBuilding, TownMoveModel>(TownMoveModel.RequestMoveBuilding.path, requestData,
			result =>
			{
				OutRegulateUI();
				if(result.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestServerMoveBuilding(target, isStorage);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
				}
				else
				{
					Singleton<SoundManager>.I.Play( SoundManager.SE.buildset );

					Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
					Singleton<GlobalDataManager>.I.m_Player.addParameter = result.result.addParameter;
					Singleton<TownManager>.I.RefreshTownInfo();	

					target.Info.status = (int)TownBuildingState.Complete;
					if (isStorage)
					{
						target.ProductionStartTime = GetNowDateTime();
						target.ProductionValue = 0;
					}
					// 経路を更新
					Singleton<PathFindingManager>.I.Scan();
				}
			}
		,string.Empty);
	}
	
	/// <summary>
	/// Production resets only after the server confirms; spendTime ends as TimeSpan.Zero's string,
	/// "00:00:00".
	/// </summary>
	public void RequestGetGoldValue(Building target)
	{
		// サーバーに、収穫完了を報告
		TownGetGoldModel.RequestGetGold requestData = new TownGetGoldModel.RequestGetGold();
		requestData.ubId = target.Info.ubId;
		InRegulateUI();
		Singleton<NetworkManager>.I.Request<TownGetGoldModel.RequestGetGold, TownGetGoldModel>(TownGetGoldModel.RequestGetGold.path, requestData,
			result =>
			{
				OutRegulateUI();
				if(result.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestGetGoldValue(target);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
				}
				else
				{
					target.Info.spendTime = string.Empty;
					Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
					target.ProductionStartTime = GetNowDateTime();
					target.ProductionValue = 0;
					target.Info.spendTime = TimeSpan.Zero.ToString();
					Singleton<TownManager>.I.RefreshTownInfo();
				}
			},string.Empty
		);
	}

	public void RequestGreet(TownCharacter chara)
	{
		StartCoroutine(CoroutineRequestGreet(chara));
	}

	/// <summary>
	/// Holds one UI block for the whole exchange; the inner RequestGreet adds a second, so the
	/// counter goes 1, 2, 1, 0. It waits for both the reply and the love-up animation, then plays
	/// the talk event if any of events 0 to 4 has status 1.
	/// </summary>
	public IEnumerator CoroutineRequestGreet(TownCharacter chara)
	{
		if (false == bGreetRequest)
		{
			bGreetRequest = true;
			InRegulateUI();
			bool bRequest = true;
			RequestGreet(chara, ()=>bRequest=false);
			while (bRequest || chara.IsPlayLoveup)
			{
				yield return new WaitForEndOfFrame();
			}
			if (chara.Card.talkEventName0Status == 1 ||
			    chara.Card.talkEventName1Status == 1 ||
			    chara.Card.talkEventName2Status == 1 ||
			    chara.Card.talkEventName3Status == 1 ||
			    chara.Card.talkEventName4Status == 1)
			{
				chara.TalkEvent();
			}
			OutRegulateUI();
			bGreetRequest = false;
		}
	}

	/// <summary>
	/// On success the returned card replaces the matching entry in stockCards and the current deck
	/// and the character's own card, then onComplete runs.
	/// </summary>
	void RequestGreet(TownCharacter chara, Action onComplete)
	{
		TownCitizenGreetModel.RequestGreet requestData = new TownCitizenGreetModel.RequestGreet();
		requestData.ucId = chara.Card.ucId;
		InRegulateUI();
		Singleton<NetworkManager>.I.Request<TownCitizenGreetModel.RequestGreet, TownCitizenGreetModel>(TownCitizenGreetModel.RequestGreet.path, requestData,
			ret =>
			{
				OutRegulateUI();
				if(ret.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestGreet(chara, onComplete);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
				}
				else
				{
					{
						int i = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(o => o.UcId == chara.Card.UcId);
						if (i != -1)
						{
							Singleton<GlobalDataManager>.I.m_Player.stockCards[i] = ret.result.card;
						}
					}
					{
						int i = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.FindIndex(o => o.Card.UcId == chara.Card.UcId);
						if (i != -1)
						{
							Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units[i].Card = ret.result.card;
						}
					}
					chara.Card = ret.result.card;
					NetworkNative.unlockAchievements(ret.result.achievements);
					if (onComplete != null)
						onComplete();
				}
			},string.Empty
		);
	}

	/// <summary>
	/// On success the card is updated in the same three places. The event icon returns if any of
	/// events 0 to 4 has status 1, or love is at max while event 5 has status 0. If all of events 0
	/// to 4 have status 2 and love is at max, AwakeEvent starts.
	/// </summary>
	public void RequestTalkEnd(TownCharacter chara)
	{
		TownCitizenGreetModel.RequestTalkEventEnd requestData = new TownCitizenGreetModel.RequestTalkEventEnd();
		requestData.ucId = chara.Card.ucId;
		InRegulateUI();
		Singleton<NetworkManager>.I.Request<TownCitizenGreetModel.RequestTalkEventEnd, TownCitizenGreetModel>(TownCitizenGreetModel.RequestTalkEventEnd.path, requestData,
			ret =>
			{
				OutRegulateUI();
				if(ret.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestTalkEnd(chara);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
				}
				else
				{
					chara.ShowEventIcon(false);
					{
						int i = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(o => o.UcId == chara.Card.UcId);
						if (i != -1)
						{
							Singleton<GlobalDataManager>.I.m_Player.stockCards[i] = ret.result.card;
						}
					}
					{
						int i = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.FindIndex(o => o.Card.UcId == chara.Card.UcId);
						if (i != -1)
						{
							Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units[i].Card = ret.result.card;
						}
					}
					chara.Card = ret.result.card;
					if (chara.Card.talkEventName0Status == 1 ||
					    chara.Card.talkEventName1Status == 1 ||
					    chara.Card.talkEventName2Status == 1 ||
					    chara.Card.talkEventName3Status == 1 ||
					    chara.Card.talkEventName4Status == 1 ||
						(chara.Card.loveMax <= chara.Card.love && chara.Card.talkEventName5Status == 0))
					{
						// 次の話がある場合エフェクトを出す
						chara.ShowEventIcon(true);
					}
					
					// 全部見てて、もう一回いけば２段階にできるなら2段階目やらせる
					if (chara.Card.talkEventName0Status == 2 &&
					    chara.Card.talkEventName1Status == 2 &&
					    chara.Card.talkEventName2Status == 2 &&
					    chara.Card.talkEventName3Status == 2 &&
					    chara.Card.talkEventName4Status == 2 &&
					    chara.Card.loveMax <= chara.Card.love)
					{
						AwakeEvent(chara);
					}
				}
			},string.Empty
		);
	}

	public void AwakeEvent(TownCharacter chara)
	{
		// The citizen stops its own movement logic while the gift menu is open; every path that
		// doesn't start evolution turns it back on.
		TownCitizenController controller = chara.GetComponent<TownCitizenController>();
		controller.SetStopThinking(true);
		chara.Idle();
		
		// The citizen must have a walker entry in Data; without one the scene switches to Fatal.
		TownModel.WalkCardInfo walkInfo = Singleton<TownManager>.I.Data.walkCardArr.Find(o => o.UcId == chara.Card.UcId);
		if (null == walkInfo)
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			return;
		}
		Singleton<TownManager>.I.GiftMenu.Open(chara.Card.name, walkInfo.costs,
			(ret) =>
			{
				if (ret == false)
				{
					controller.SetStopThinking(false);
					//同時に覚醒技も渡された 演出的にガッカリにならないように仕込んでる
					chara.Card.awakeFlag = 0;
					return;
				}
				{
					// Checks every cost item against stockItems before sending anything; the first
					// missing or short item ends the check.
					bool ans = true;
					//足りない
					foreach(TownModel.EvoluCosts cost in walkInfo.costs)
					{
						ItemModel.Param havedItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == cost.iId);
						if (null == havedItem || havedItem.num < cost.num)
						{
							ans = false;
							break;
						}
					}
					if (!ans)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE), null);
						controller.SetStopThinking(false);
						//同時に覚醒技も渡された 演出的にガッカリにならないように仕込んでる
						chara.Card.awakeFlag = 0;
						return;
					}
				}
				
				RequestAwake(chara, () =>
				             {
					StartCharaEvolu(chara.Card.cId);
					controller.SetStopThinking(false);
				});
			});
	}

	/// <summary>
	/// On success the returned card replaces the entries in stockCards and the current deck, the
	/// walker entry in Data is replaced by UcId, and the item list is replaced before onComplete
	/// runs.
	/// </summary>
	void RequestAwake(TownCharacter chara, Action onComplete)
	{
		TownCitizenAwakeModel.RequestAwake requestData = new TownCitizenAwakeModel.RequestAwake();
		requestData.ucId = chara.Card.ucId;
		InRegulateUI();
		Singleton<NetworkManager>.I.Request<TownCitizenAwakeModel.RequestAwake, TownCitizenAwakeModel>(TownCitizenAwakeModel.RequestAwake.path, requestData,
			awakeRet =>
			{
				OutRegulateUI();
				if(awakeRet.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, awakeRet.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestAwake(chara, onComplete);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
				}
				else
				{
					{
						int i = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(o => o.UcId == chara.Card.UcId);
						if (i != -1)
						{
							Singleton<GlobalDataManager>.I.m_Player.stockCards[i] = awakeRet.result.card;
						}
					}
					{
						int i = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.FindIndex(o => o.Card.UcId == chara.Card.UcId);
						if (i != -1)
						{
							Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units[i].Card = awakeRet.result.card;
						}
					}
					{
						int i = Singleton<TownManager>.I.Data.walkCardArr.FindIndex(o => o.UcId == awakeRet.result.walkCard.UcId);
						if (i != -1)
						{
							Singleton<TownManager>.I.Data.walkCardArr[i] = awakeRet.result.walkCard;
						}
					}
					Singleton<GlobalDataManager>.I.m_Player.stockItems = awakeRet.result.items;
					if (onComplete != null)
						onComplete();
				}
			},string.Empty
		);
	}

	/// <summary>
	/// On every path except Fatal, onComplete runs once: after the confirm dialog on success, after
	/// the purchase UI closes or is declined on a crystal shortage, or through the retry.
	/// </summary>
	public void RequestAddCarpenter(Action onComplete)
	{
		InRegulateUI();
		TownCarpenterModel.RequestAddCarpenter requestData = new TownCarpenterModel.RequestAddCarpenter();
		requestData.nowCarpenterNum = Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum;
		requestData.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		
		Singleton<NetworkManager>.I.Request<TownCarpenterModel.RequestAddCarpenter, TownCarpenterModel>(TownCarpenterModel.RequestAddCarpenter.path, requestData,
			ret => 
			{
				OutRegulateUI();
				switch (ret.Error)
				{
				case App.Network.Error.None:
				case App.Network.Error.ERR_CRYSTAL_USED_ERR:
					Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;
					Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum = ret.result.carpenterNum;
					Singleton<GlobalDataManager>.I.m_Player.town.crystalForCarpenter = ret.result.crystalForCarpenter;
					Singleton<TownManager>.I.RefreshTownInfo();
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ADD_CARPENTER_CONFIRM),
						(r) =>
						{
							if (onComplete != null)
								onComplete();
						}
					);
					break;
				case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
				case App.Network.Error.ERR_USER_CRYSTAL_EMPTY:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
						result =>
						{
							if (result == Dialog.Result.Yes)
							{
								GameObject pgo = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
								pgo.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
								pgo.transform.localScale = Vector3.one;
								pgo.transform.localPosition = Vector3.zero;
								UI_Purchase purchase = pgo.GetComponent<UI_Purchase>();
								purchase.m_OnClose = bPurchased =>
								{
									Destroy(purchase.gameObject);
									if (onComplete != null)
										onComplete();
								};
							}
							else if (onComplete != null)
								onComplete();
						}
					);
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						sel => 
						{
							if (sel == Dialog.Result.Yes)
								RequestAddCarpenter(onComplete);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					);
					break;
				}
			}, string.Empty);
	}

	/// <summary>
	/// Any previous talk is destroyed first, so at most one exists.
	/// </summary>
	UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		DestroySimpleTalk();
		GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localScale = Vector3.one;
		m_SimpleTalk = go.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;
	}
	
	void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}
	
	/// <summary>
	/// Like CreateSimpleTalk, but the local position is also reset.
	/// </summary>
	UI_Finger CreateFinger(GameObject parent)
	{
		DestroyFinger();
		GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		m_Finger = go.GetComponent<UI_Finger>();
		return m_Finger;
	}
	
	void DestroyFinger()
	{
		if (m_Finger != null)
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}
	
	void TutorialProc()
	{
		// Plays the talk named "talk_runedriver", records it in the save data, then calls
		// oncomplete.
		Action<Action> TalkRuneDriver = (oncomplete) =>
		{
			const string talkEventName = "talk_runedriver";
			Singleton<UIManager>.I.CommonUI.OpenTalk(talkEventName, gameObject,
				() =>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(talkEventName);
					oncomplete();
				});
		};
		// Runs once: only while the go-to-world tutorial is active and "town_build_complete" is
		// not yet saved. Three message pages use the same NPC character; closing them saves the
		// flag, then the follow-up talk plays and the bottom menu opens.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial() &&
		    !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_complete"))
		{
			m_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			
			UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_END_0);
			pageInfo.SetCharacter(CardModel.Param.NPCIndex.Helena);
			openInfo.m_PageInfos.Add(pageInfo);
			
			UI_SimpleTalk.PageInfo pageInfo2 = new UI_SimpleTalk.PageInfo();
			pageInfo2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_END_1);
			pageInfo2.SetCharacter(CardModel.Param.NPCIndex.Helena);
			openInfo.m_PageInfos.Add(pageInfo2);
			
			UI_SimpleTalk.PageInfo pageInfo3 = new UI_SimpleTalk.PageInfo();
			pageInfo3.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_END_2);
			pageInfo3.SetCharacter(CardModel.Param.NPCIndex.Helena);
			openInfo.m_PageInfos.Add(pageInfo3);
			
			m_SimpleTalk.Open(openInfo, ()=>
			                  {
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("town_build_complete");
				Destroy(m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
				
				TalkRuneDriver(()=>
				               {
					Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
				});
			});
		}
	}

	/// <summary>
	/// Plays the preloaded cut scene 1500 units below the origin with sleep timeout off. When it
	/// ends, the hidden talk window returns, advances one step and the sleep timeout is turned back
	/// on with 30.0.
	/// </summary>
	void OpenCutScene(UI_Talk talk)
	{
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Title,true);
		m_Talk = talk;
		m_Talk.gameObject.SetActive(false);
		UnityEngine.Object o = Singleton<ResourceManager>.I.Load(pathCutScene);
		GameObject go = Instantiate(o) as GameObject;
		Singleton<CutSceneManager>.I.Play(go, null, true);
		go.transform.localPosition = Vector3.down * 1500.0f;

		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false,0.0f);
		
		Singleton<CutSceneManager>.I.onComplete = ()=>
			{
				m_Talk.gameObject.SetActive(true);
				m_Talk.Next();

				Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true,30.0f);
			};
	}

	public TownManager Suspend()
	{
		// Cleanup runs first; the SetActive(false) that follows also unsubscribes the touch
		// handlers through OnDisable.
		Cleanup();
		gameObject.SetActive(false);
		TownPanel.SetActive(false);
		MainMenu.Destroy();
		BuildingMenu.Close();
		BuildingInfoMenu.gameObject.SetActive(false);
		odekakeMenu.gameObject.SetActive(false);
		BuildingConfirmMenu.gameObject.SetActive(false);
		MoveMenu.gameObject.SetActive(false);
		carpenterMenu.gameObject.SetActive(false);
		GiftMenu.gameObject.SetActive(false);
		// The outer menus slide back in at once, and any logo from an interrupted presentation is
		// destroyed.
		ScreenInUI(0);
		ClearRegulateUI();
		
		if (null != completeLogo)
		{
			Destroy(completeLogo);
			completeLogo = null;
		}
		if (null != rankUpLogo)
		{
			Destroy(rankUpLogo);
			rankUpLogo = null;
		}
		
		// The lightmap textures are cleared; the method returns this for chaining.
		Singleton<GraphicsManager>.I.SetupLightMapTexture(null, null);
		return this;
	}

	public void Resume()
	{
		gameObject.SetActive(true);
		TownPanel.SetActive(true);
		ClearRegulateUI();
		
		// Setup rebuilds everything in MyHome mode, since Cleanup in Suspend destroyed the
		// buildings, characters and field.
		StartCoroutine(Setup(PlayingMode.MyHome));

	}
}
