/*
 * Places a building on a town grid, moves it, and shows how much it has produced. Awake creates
 * three UI overlays under the UI field panel: a construction gauge, a production icon and an
 * added-value popup. It also creates four direction arrows and starts a state machine in Idle.
 * Each frame, Update advances the state, refreshes the production and bank-storage visuals, and
 * eases the transform toward a grid-snapped target. OnMoving subscribes touch handlers that turn
 * drag positions into clamped grid cells through GetBuildingPosition and SetPosition. OnMovingEnd
 * unsubscribes them and asks TownManager to construct or move the building.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using App.Network;

/// <summary>
/// BuiltBuildingObject相当。
/// </summary>
public class Building : StageObject
{
	/// <summary>
	/// 建物タイプ。
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// UpdateStorage casts Info.bId straight to this type, so only the numeric values matter
		/// there. CityBases through Bank take 0 to 19 implicitly, which leaves 20 and 21 without a
		/// name before House.
		/// </summary>
		CityBases,				/// <summary> 本拠点。 </summary>
		Restaurant,				/// <summary> 酒場。 </summary>
		Spa,					/// <summary> 温泉。 </summary>
		Inn,					/// <summary> 宿屋。 </summary>
		Armory,					/// <summary> 武器屋。 </summary>
		Shop,					/// <summary> よろず屋。 </summary>
		SwordLaboratory,		/// <summary> 剣研究所。 </summary>
		GlobeLaboratory,		/// <summary> 球研究所。 </summary>
		SpearLaboratory,		/// <summary> 槍研究所。 </summary>
		AxeLaboratory,			/// <summary> 斧研究所。 </summary>
		BowLaboratory,			/// <summary> 弓研究所。 </summary>
		RodLaboratory,			/// <summary> 棍研究所。 </summary>
		SwordTrainingCenter,	/// <summary> 剣練習場。 </summary>
		GlobeTrainingCenter,	/// <summary> 球練習場。 </summary>
		SpearTrainingCenter,	/// <summary> 槍練習場。 </summary>
		AxeTrainingCenter,		/// <summary> 斧練習場。 </summary>
		BowTrainingCenter,		/// <summary> 弓練習場。 </summary>
		MagicTrainingCenter,	/// <summary> 魔術練習場。 </summary>
		GoldMine,				/// <summary> 金鉱山。 </summary>
		Bank,					/// <summary> 銀行。 </summary>
		House = 22,				/// <summary> 一般家屋。 </summary>
		Obstacle = 23,			/// <summary> 障害物。 </summary>
		Unknown = -1,			/// <summary> 未知のタイプ。 </summary>
	}

	/// <summary>
	/// 建物の状態。
	/// </summary>
	public enum State
	{
		/// <summary>
		/// GetProductionValue and OnMovingEnd compare StateContext.CurrentState.GetID() against
		/// (int)State.Idle, so the numeric position of Idle is what those checks depend on.
		/// </summary>
		Idle,					/// <summary> 待機中。 </summary>
		Construction,			/// <summary> 建造中。 </summary>
		ConstructionComplete,	/// <summary> 建造完了。 </summary>
		Selecting,				/// <summary> 選択中。 </summary>
		Destroy,				/// <summary> 破棄。 </summary>
		Max,					/// <summary> Peak値。 </summary>
	}

	/// <summary>
	/// 累積タイプ.
	/// </summary>
	private enum AccumulateType {
		/// <summary>
		/// UpdateProduction and UpdateStorage pick one of these values. Half turns on the child
		/// objects named with _0000, Full turns on those named with _0100, and None hides both.
		/// </summary>
		None,					/// <summary> 未定義. </summary>
		Half,					/// <summary> 半分累積. </summary>
		Full,					/// <summary> 最大累積. </summary>
	}

	/// <summary>
	/// 移動モード。
	/// </summary>
	public enum MoveMode
	{
		/// <summary>
		/// Any value other than None makes LateUpdate tint the placement area and lets the touch
		/// handlers drag the building. OnMovingEnd also branches on StorageMove and
		/// ConstructCrystalMove when placing a new building.
		/// </summary>
		None = 0,
		ConstructMove,			//!< 建築したてジャミング.
		ConstructCrystalMove,	//!< クリスタル建築したてジャミング.
		BuildingMove,			//!< 移動ジャミング.
		StorageMove,			//!< ストレージ移動.
	}

	/// <summary>
	/// 進捗ゲージの高さ。
	/// </summary>
	protected const float progressHeight = -50.0f;

	/// <summary>
	/// 選択エリアのShader。
	/// </summary>
	[SerializeField]
	private Shader selectAreaShader;

	/// <summary>
	/// 建物のShader。
	/// </summary>
	[SerializeField]
	private Shader defaultBuildingShader;

	/// <summary>
	/// Applied to bld_mat_ and deco_ materials while OnMoving is active. OnMovingEnd puts
	/// defaultBuildingShader back.
	/// </summary>
	[SerializeField]
	private Shader selectBuildingShader;

	/// <summary>
	/// CreateModelObject gives this shader to materials whose name contains bld_mat_sha_.
	/// </summary>
	[SerializeField]
	private Shader shadowBuildingShader;

	/// <summary>
	/// 移動制限を視覚的に表示するためのArrow。
	/// </summary>
	[SerializeField]
	private GameObject[] moveArrowObject = new GameObject[4];

	/// <summary>
	/// Awake overwrites every moveArrowObject slot with an instance of this prefab, so any
	/// references assigned in the inspector are replaced.
	/// </summary>
	[SerializeField]
	private GameObject arrowPrefab;

	/// <summary>
	/// 建物移動モード。
	/// </summary>
	private MoveMode moveStateMode = MoveMode.None;

	/// <summary>
	/// 建物の選択エリア用オブジェクト。
	/// </summary>
	private GameObject moveRectArea = null;

	/// <summary>
	/// 建物移動ドラッグ中かどうか。
	/// </summary>
	private bool isMoveDragging = false;

	/// <summary>
	/// 移動中における選択位置と建築物の座標オフセット。
	/// </summary>
	private Vector3 moveOffsetPos = Vector3.zero;

	/// <summary>
	/// 向き角度。
	/// OnMove = true のとき SetupStartupの角度と異なる
	/// OnMove = falseのときサーバーから受け取ったdbelongingCity.direcのデータで角度決まる
	/// </summary>
	public float	rotationY = 0.0f;
	/// <summary>
	/// Target angle for rotationY. UpdatePosition moves toward it with LerpAngle, so a turn from
	/// 350 to 10 degrees goes the short 20 degrees instead of back through 180.
	/// </summary>
	public float	rotationYEnd = 0.0f;

	/// <summary>
	/// 建設が始まりかどうか。 叩いたら進行するフラグ
	/// </summary>
	public bool		isStartup = false;

	/// <summary>
	/// 座標LeftTop。
	/// </summary>
	private Vector3 positionLT = Vector3.zero;

	/// <summary>
	/// 座標End。
	/// </summary>
	private Vector3 positionEnd = Vector3.zero;

	/// <summary>
	/// True while CoroutineCreateModelObject waits for its prefab. OnSelect ignores taps during
	/// that time because ModelObject is missing or about to be replaced.
	/// </summary>
	private bool isCreateModel;

	/// <summary>
	/// キャラクター。
	/// </summary>
	private Character character;

	/// <summary>
	/// モデルオブジェクト.
	/// </summary>
	private GameObject modelObject;

	/// <summary>
	/// LateUpdate multiplies this offset by progressHeight: (0, -0.2, 0) × -50 gives (0, 10, 0).
	/// The gauge is therefore anchored 10 world units above the model.
	/// </summary>
	protected Vector3 progressOffset = Vector3.down * 0.2f;					/// < 進捗ゲージ表示背景オフセット.
	protected GameObject productionValueIconObject;							/// < 追加アイコン表示オブジェクト.
	protected ProductionValueIcon productionValueIcon;						/// < 追加アイコン表示.
	protected GameObject townAddValueObject;								/// < 追加増加オブジェクト.
	protected UI_TownAddValue townAddValue;									/// < 追加増加演出.
	private Logo completeLogo;												/// < 建設完了アイコンロゴ.

	/// <summary>
	/// GetBuildingInfo, UpdateStorage, GetProductionValue and RequestGetProductionValue all look up
	/// the master level entry whose bLevel equals this value.
	/// </summary>
	public int Level { get; set; } /// 建物Level

	/// <summary>
	/// The code uses these two values as the footprint size in cells, not as coordinates. One cell
	/// is 2 world units, so GridX 3 gives a 6-unit-wide area and a model offset of 3 units.
	/// </summary>
	public int GridX { get; set; }		/// フィールドのX座標
	public int GridZ { get; set; }		/// フィールドのY座標

	/// <summary>
	/// SetPosition sets these cell indices, and GetRect reads them. GetFieldPosition turns them
	/// into world coordinates.
	/// </summary>
	public int PosX { get; set; }		/// < 設置場所X（一度もフィールドに配置されていないときは0）。
	public int PosZ { get; set; }		/// < 設置場所Z（一度もフィールドに配置されていないときは0）。

	/// <summary>
	/// The value last computed by UpdateProduction. A difference from the new computation is what
	/// triggers the icon and effect refresh. RequestGetProductionValue shows this amount when
	/// collecting.
	/// </summary>
	public int ProductionValue { get; set; } /// 溜まった額

	/// <summary>
	/// 建物移動モード。
	/// </summary>
	public MoveMode MoveStateMode { get { return moveStateMode; } }

	/// <summary>
	/// キャラクター。
	/// </summary>
	public Character Character { get { return character; } }

	/// <summary>
	/// モデルオブジェクト.
	/// </summary>
	public GameObject ModelObject { get { return modelObject; } }

	/// <summary>
	/// 進捗ゲージオブジェクト。
	/// </summary>
	public GameObject ProgressObject { get; private set; }

	/// <summary>
	/// スライダー.
	/// </summary>
	public UISlider ProgressSlider { get; private set; }

	/// <summary>
	/// ラベル.
	/// </summary>
	public UILabel ProgressLabel { get; private set; }

	/// <summary>
	/// May be null. UpdateStorage and GetProductionValue then do nothing or report nothing to
	/// collect.
	/// </summary>
	public TownModel.BuiltBuildingInfo Info { get; set; } /// サーバーから取得した個別建物データ。

	public BuildingModel.Param Data { get; set; } /// Masterデータから取得した建物情報

	/// <summary>
	/// 生産開始時間.
	/// </summary>
	public DateTime ProductionStartTime { get; set; }

	public DateTime ConstructStartTime { get; set; } /// 建設開始時刻

	// ################################################内部処理#################################################

	/// <summary>
	/// 初期化。
	/// </summary>
	protected override void Awake ()
	{
		// The base class runs first. StateContext is assigned only at the end of this method,
		// after the overlays and arrows exist.
		base.Awake ();

		// Without a UIManager none of the three overlays are created, and their fields stay null.
		if (Singleton<UIManager>.IsValid())
		{
			// 建設進捗ゲージ表示オブジェクト
			ProgressObject = Instantiate( Resources.Load( "UI/Prefabs/Town/UI_ConstructionGauge" ) ) as GameObject;
			// The overlay lives under the UI FieldPanel, not under this transform. OnDestroy has
			// to destroy it explicitly, and LateUpdate places it by projecting from the 3D camera.
			ProgressObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find( "FieldPanel" ).gameObject.transform;
			ProgressObject.transform.localScale = Vector3.one;
	
			ProgressSlider = ProgressObject.GetComponent<UISlider> ();
			ProgressSlider.value = 0.0f;
	
			ProgressLabel = ProgressObject.transform.Find ( "Label" ).GetComponent<UILabel> ();
	
			// Starts hidden. LateUpdate only moves and scales it, and only while isStartup is true
			// and a model exists.
			ProgressObject.SetActive ( false );

			// 生産可能アイコン表示オブジェクト
			productionValueIconObject = Instantiate( Resources.Load( "UI/Prefabs/Town/UI_ProductionValueIcon" ) ) as GameObject;
			productionValueIconObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find( "FieldPanel" ).gameObject.transform;
			productionValueIconObject.transform.localScale = Vector3.one;
	
			productionValueIcon = productionValueIconObject.GetComponent<ProductionValueIcon> ();
			productionValueIconObject.SetActive ( false );

			// 生産増加額表示オブジェクト
			townAddValueObject = Instantiate( Resources.Load( "UI/Prefabs/Town/UI_TownAddValue" ) ) as GameObject;
			townAddValueObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find( "FieldPanel" ).gameObject.transform;
			townAddValueObject.transform.localPosition = Vector3.zero;
			townAddValueObject.transform.localScale = Vector3.one;
			townAddValueObject.transform.localRotation = Quaternion.identity;

			townAddValue = townAddValueObject.GetComponent<UI_TownAddValue> ();
			townAddValueObject.SetActive ( false );
		}

		// The arrows are children of this building and stay inactive until OnMoving turns them on.
		for(int i = 0; i < 4; i++) {
			moveArrowObject[i] = Instantiate(arrowPrefab) as GameObject;
            moveArrowObject[i].transform.parent = transform;
            moveArrowObject[i].transform.position = Vector3.zero;
            moveArrowObject[i].SetActive(false);
        }

        // Each arrow is turned by another 90 degrees. The indices match the positions
        // CreateModelObject gives them: near edge (0), left edge (1), far edge (2), right edge
        // (3).
        moveArrowObject[0].transform.Rotate(new Vector3(0, 0, 0));
        moveArrowObject[1].transform.Rotate(new Vector3(0, 90, 0));
        moveArrowObject[2].transform.Rotate(new Vector3(0, 180, 0));
		moveArrowObject[3].transform.Rotate(new Vector3(0, 270, 0));

		// Every building starts in the Idle state. The construction and complete states are
		// entered later through OnConstruction and OnConstructionComplete.
		StateContext = new StateContext<Building>();
		StateContext.SetState(new BuildingStateIdle(this), true);
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	protected override void OnDestroy()
	{
		// Gesture's events are reached through the type, so removing the handlers here keeps them
		// from firing on a destroyed building.
		ClearGesture ();
		DestroyModelObject ();

		// The three overlays sit under the UI panel rather than under this object, so destroying
		// the building alone would leave them behind.
		if (null != ProgressObject)
		{
			Destroy (ProgressObject);
			ProgressObject = null;
		}

		if (null != productionValueIconObject)
		{
			Destroy (productionValueIconObject);
			productionValueIconObject = null;
		}

		if (null != townAddValueObject)
		{
			Destroy (townAddValueObject);
			townAddValueObject = null;
		}

		for(int i = 0; i < 4; i++) {
			if(null != moveArrowObject[i]) {
				Destroy(moveArrowObject[i]);
				moveArrowObject[i] = null;
			}
		}

		if(null != moveRectArea) {
            Destroy(moveRectArea);
            moveRectArea = null;
        }
		
		base.OnDestroy();
	}

	/// <summary>
	/// 開始。
	/// </summary>
	protected override void Start ()
	{
		base.Start();
	}

	/// <summary>
	/// 更新。
	/// </summary>
	protected override void Update ()
	{
		base.Update ();

		// The state update runs before the production, storage and position updates, so those
		// steps see any state change made this frame.
		if(StateContext != null)
		{
			StateContext.Update ();
		}

		UpdateProduction();
		UpdateStorage();
		// Each frame the building covers 80% of the remaining distance. From x = 0 toward 10 it
		// reaches 8, then 9.6, then 9.92.
		UpdatePosition(0.8f);
	}

	/// <summary>
	/// 最後の更新。
	/// </summary>
	protected override void LateUpdate ()
	{
		base.LateUpdate ();

		// The area is recolored every frame because dragging changes the result of
		// IsEnablePlacement: green where the building can be placed, red where it cannot.
		if (MoveMode.None != moveStateMode && null != moveRectArea)
		{
			if (Singleton<TownManager>.I.IsEnablePlacement(this))
			{
				moveRectArea.renderer.material.color = Color.green;
			}
			else
			{
				moveRectArea.renderer.material.color = Color.red;
			}
		}

		if (null != modelObject && true == isStartup)
		{
			TownCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
			Polar camera_polar = camera.GetCurrentModePolar();

			// The gauge shrinks in proportion once the camera is farther than half of
			// kMaxDistance. At exactly kMaxDistance the scale is (kMax/2)/kMax = 0.5.
			if (TownCamera.kMaxDistance / 2.0f < camera_polar.d)
			{
				float scale = (TownCamera.kMaxDistance / 2.0f) / camera_polar.d;
				ProgressObject.transform.localScale = new Vector3( scale, scale );
			}
			else
			{
				ProgressObject.transform.localScale = Vector3.one;
			}

			// The anchor is converted into the 3D camera's viewport and then back into world space
			// through the 2D camera. z is zeroed so the gauge stays on the UI plane.
			Vector3 screen_pos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint ( transform.position + modelObject.transform.localPosition + progressOffset * progressHeight );
			Vector3 position = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint ( screen_pos );
			position.z = 0.0f;

			ProgressObject.transform.position = position;
		}

		// アウトライン更新
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			if (renderer != null && renderer.material.shader == Singleton<CharacterManager>.I.outlineShader)
			{
				// アウトラインの太さはジャミング同様、カメラからの距離に依存
				renderer.material.SetFloat ("_Outline", Singleton<CameraManager>.I.GetOutlineSize ());
			}
		}
	}

	/// <summary>
	/// モデルオブジェクトを作成.
	/// </summary>
	/// <param name="path">Path.</param>
	public void CreateModelObject(string path)
	{
		// The path is resolved through TownManager before loading. If no prefab is found, an
		// exception with no message is thrown.
		var prefab = Singleton<ResourceManager>.I.Load (Singleton<TownManager>.I.GetPrefabPath (path)) as GameObject;
		if (null == prefab)
		{
			throw new System.Exception ();
		}
		
		CreateModelObject( prefab );
	}

	/// <summary>
	/// モデルオブジェクトを作成.
	/// </summary>
	/// <param name="path">Path.</param>
	public void CreateModelObjectAsync(string path, Action<GameObject> onComplete = null)
	{
		// Returns immediately. The model exists only once the coroutine's callback has run, which
		// is when onComplete fires.
		StartCoroutine( CoroutineCreateModelObject(path, onComplete));
	}
	
	//
	public IEnumerator CoroutineCreateModelObject(string path, Action<GameObject> onComplete = null)
	{
		// Set before the load begins and cleared inside the callback, so OnSelect is suppressed
		// for the whole load.
		isCreateModel = true;

		yield return StartCoroutine (Singleton<TownManager>.I.LoadAsyncPrefab( path,
		prefab =>
		{
			if (null == prefab)
			{
				throw new System.Exception ();
			}
			
			CreateModelObject( prefab );
			
			isCreateModel = false;

			if(onComplete != null ){
				// onComplete receives the model that was just instantiated, not the prefab.
				onComplete( modelObject );
			}
		} ) );
	}


	/// <summary>
	/// モデルオブジェクトを作成.
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	private void CreateModelObject( GameObject prefab )
	{
		// Half the footprint in world units, which centres the model on its cells. GridX 2 gives
		// an offset of 2, the middle of a 4-unit span.
		float offset_x = GridX * 2 * 0.5f;
		float offset_z = GridZ * 2 * 0.5f;

		// Any earlier model is destroyed first, so at most one model child exists at a time.
		DestroyModelObject();
		modelObject = ((GameObject)Instantiate ( prefab ));
		modelObject.transform.parent        = transform;
		modelObject.transform.position      = Vector3.zero;
		modelObject.transform.localPosition = new Vector3( offset_x, 0.0f, offset_z );
		modelObject.transform.localScale    = Vector3.one;

		// Arrow
		moveArrowObject[0].transform.localPosition = new Vector3(offset_x, 0.1f, offset_z - offset_z - 2);
		moveArrowObject[1].transform.localPosition = new Vector3(offset_x - offset_x - 2, 0.1f, offset_z);
		moveArrowObject[2].transform.localPosition = new Vector3(offset_x, 0.1f, offset_z + offset_z + 2);
		moveArrowObject[3].transform.localPosition = new Vector3(offset_x + offset_x + 2, 0.1f, offset_z);

		// Shader差し替え
		var renderers = GetComponentsInChildren<Renderer>();
		foreach( var r in renderers ){
			var materials = r.materials;
			foreach( var m in materials ){
				if( m.name.IndexOf("bld_mat_sha_") != -1 ){
					m.shader = shadowBuildingShader;
				}else if( m.name.IndexOf("bld_mat_") != -1 || m.name.IndexOf ("deco_") != -1){
					m.shader = defaultBuildingShader;
				}
			}
		}

		// Every descendant, arrows included, goes on the StageObject layer. OnMoving switches them
		// to Location and OnMovingEnd switches them back.
		var transforms = transform.GetComponentsInChildren<Transform>();
		foreach( var t in transforms ){
			t.gameObject.layer = LayerMask.NameToLayer( "StageObject" );
		}
	}

	/// <summary>
	/// モデルオブジェクトを破棄.
	/// </summary>
	public void DestroyModelObject()
	{
		// Safe to call when no model exists. CreateModelObject relies on this before its first
		// instantiation.
		if (null == modelObject)
		{
			return;
		}
		
		Destroy (modelObject);
		modelObject = null;
	}

	/// <summary>
	/// 座標更新。
	/// </summary>
	/// <param name="rate">Rate.</param>
	public void UpdatePosition(float rate)
	{
		// 一応グリッドにはめて行っているが特に意味はない
		positionLT = new Vector3(Mathf.Floor(Mathf.Ceil(positionLT.x) * 0.5f), 0.0f, Mathf.Floor(Mathf.Ceil(positionLT.z) * 0.5f)) * 2.0f;
		// positionLT was just snapped to an even coordinate. For example, 3.2 rounds up to 4,
		// halves to 2, floors to 2 and doubles back to 4, while 5 becomes 2.5, floors to 2 and
		// gives 4. Values from GetFieldPosition are already even and pass through unchanged.
		positionEnd = positionLT;
		transform.position = Vector3.Lerp(transform.position, positionEnd, rate);
		// Only the Y angle is eased, so the building always stays upright.
		rotationY = Mathf.LerpAngle(rotationY, rotationYEnd, rate);
		transform.rotation = Quaternion.Euler(0.0f, rotationY, 0.0f);
	}

	/// <summary>
	/// デフォルトのシェーダに変更する
	/// </summary>
	public override void SetupDefaultShader() {
		var renderers = GetComponentsInChildren<Renderer>();
		foreach (var r in renderers){
			var materials = r.materials;
			foreach (var m in materials){
				// Shadow materials, whose names contain _sha_, keep their shader. Every other
				// material gets the named shader looked up at runtime.
				if (m.name.IndexOf("_sha_") != -1)
				{
					continue;
				}
				
				m.shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
			}
		}
	}

	/// <summary>
	/// 選択中のシェーダに変更する
	/// </summary>
	public override void SetupTargetShader()
	{
		var renderers = GetComponentsInChildren<Renderer>();
		foreach (var r in renderers){
			var materials = r.materials;
			foreach (var m in materials){
				if (m.name.IndexOf("_sha_") != -1)
				{
					continue;
				}
				
				// Gives each non-shadow material the outline shader with a white outline.
				// LateUpdate then sets the outline width each frame.
				m.shader = Singleton<CharacterManager>.I.outlineShader;
				m.SetColor("_OutlineColor",Color.white);
			}
		}
	}

	/// <summary>
	/// ステートを設定。
	/// </summary>
	/// <param name="state">State.</param>
	private void SetState(BuildingStateBase state)
	{
		StateContext.SetState(state, true);
	}

	/// <summary>
	/// 建設開始。
	/// </summary>
	public void OnConstruction(bool isWorking = false)
	{
		// Re-entering construction would replace the running state object and call RefreshTownInfo
		// again.
		if (StateContext.CurrentState is BuildingStateConstruction) {
			// 二重タッチによる多重処理対策
			return;
		}
		var state = new BuildingStateConstruction (this);
		state.IsWorking = isWorking;
		SetState (state);
		// TownManager is refreshed after the state change, so it sees the building as under
		// construction.
		Singleton<TownManager>.I.RefreshTownInfo();
	}

	/// <summary>
	/// 建設完了。
	/// </summary>
	public void OnConstructionComplete(bool bNow = false)
	{
		if (StateContext.CurrentState is BuildingStateConstructionComplete) {
			// 二重タッチによる多重処理対策
			return;
		}
		var state = new BuildingStateConstructionComplete (this);
		SetState (state);
		Singleton<TownManager>.I.RefreshTownInfo();

		// A character attached during construction is sent back through its carpenter controller.
		// It is then detached with SetCharacter(null).
		if(null != Character)
		{
			TownCarpenterController c =  (TownCarpenterController)Character.controller;
			if(null != c)
			{
				c.ReturnBackCityBase();
			}
		}
		SetCharacter(null);
		// With bNow set, the new complete state is selected at once instead of waiting for a tap.
		if( bNow ){
			state.OnSelect();
		}
	}

	/// <summary>
	/// 選択時.
	/// </summary>
	public void OnSelect()
	{
		if (isCreateModel)
		{
			return;
		}

		Singleton<SoundManager>.I.Play(SoundManager.SE.build, false, 0.0f);
		
		// Pop feedback: the model starts at 0.9 scale and springs back to 1 over 0.5 seconds with
		// an overshoot ease.
		ModelObject.transform.localScale = Vector3.one * 0.9f;
		iTween.ScaleTo(ModelObject.gameObject,    iTween.Hash("scale", Vector3.one, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutBack));

		// Shared sound and animation come first; the current state then adds its own selection
		// behaviour.
		var state = (BuildingStateBase)StateContext.CurrentState;
		state.OnSelect();
	}

	/// <summary>
	/// 非選択時.
	/// </summary>
	public void OnUnselect()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.cancel_a, false, 0.0f);

		// Unselecting during a move first ends the move. Depending on isStartup and the menu
		// choice, that sends a construct, move or cancel request.
		if (MoveMode.None != moveStateMode)
		{
			OnMovingEnd ();
		}

		var state = (BuildingStateBase)StateContext.CurrentState;
		state.OnUnselect();
	}

	/// <summary>
	/// 待機開始。
	/// </summary>
	public void OnIdle()
	{
		SetState (new BuildingStateIdle (this));
	}

	/// <summary>
	/// ジェスチャー設定開始。
	/// </summary>
	private void SetupGesture()
	{
		// Subscribed only from OnMoving, so this building reacts to touches only while it is being
		// moved.
		Gesture.onTouchE += OnTouch;
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
	}

	/// <summary>
	/// ジェスチャー設定解除。
	/// </summary>
	private void ClearGesture()
	{
		// Removing a handler that was never added does nothing, so OnDestroy can call this at any
		// time.
		Gesture.onTouchE -= OnTouch;
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE -= OnTouchUp;
	}

	// UI・表示ロジック
	public void OnMoving(MoveMode mode)
	{
		// Set first, because LateUpdate, the touch handlers and OnMovingEnd all read the mode.
		moveStateMode = mode;
		
		for(int i = 0; i < 4; i++) {
			moveArrowObject[i].SetActive(true);
		}

        Singleton<TownManager>.I.MainMenu.ScreenOut(0.5f);
		Singleton<TownManager>.I.MoveMenu.Open ( this );

		// Centre of the footprint in local units. moveRectArea is scaled to the full footprint and
		// placed here, 0.1 units up so it draws above the ground.
		float local_x = GridX * 2 * 0.5f;
		float local_z = GridZ * 2 * 0.5f;

		// エリアビジュアル
		moveRectArea = (GameObject)Instantiate ( Resources.Load("Common/Prefabs/RectArea") );
		moveRectArea.transform.parent        = transform;
		moveRectArea.transform.localScale    = new Vector3(GridX * 2, 1, GridZ * 2) ;
		moveRectArea.transform.localPosition = new Vector3(local_x, 0.1f, local_z);
		// Assigning materials[0] makes the renderer use its own material before the shader and the
		// per-frame color are set on it.
		moveRectArea.renderer.material       = moveRectArea.renderer.materials[0];
		moveRectArea.renderer.material.shader = selectAreaShader;

		// Shader差し替え
		var renderers = GetComponentsInChildren<Renderer>();
		foreach( var r in renderers ){
			var materials = r.materials;
			foreach( var m in materials ){
				// Shadow materials are skipped, so only building and decoration materials get the
				// highlight shader.
				if( m.name.IndexOf("bld_mat_sha_") != -1 ){
					continue;
				}
				if( m.name.IndexOf("bld_mat_") != -1 || m.name.IndexOf ("deco_") != -1){
					m.shader = selectBuildingShader;
				}
			}
		}

		var transforms = transform.GetComponentsInChildren<Transform>();
		foreach( var t in transforms ){
			// All descendants go on the Location layer while moving. OnMovingEnd puts them back on
			// StageObject.
			t.gameObject.layer = LayerMask.NameToLayer( "Location" );
		}

		// Touch handlers are attached last, after the area and arrows they work with already
		// exist.
		SetupGesture ();
	}

	public void OnMovingEnd()
	{
		// Handlers are removed first, so no drag can change the position while the move is being
		// committed.
		ClearGesture ();

		if (null != moveRectArea)
		{
			Destroy (moveRectArea);
			moveRectArea = null;
		}

		for(int i = 0; i < 4; i++) {
			moveArrowObject[i].SetActive(false);
		}

		Singleton<TownManager>.I.CancelSelectBuilding( null );
		Singleton<TownManager>.I.MoveMenu.Close ();

		// Shader差し替え
		var renderers = GetComponentsInChildren<Renderer>();
		foreach( var r in renderers ){
			var materials = r.materials;
			foreach( var m in materials ){
				if( m.name.IndexOf("bld_mat_sha_") != -1 ){
					continue;
				}
				if( m.name.IndexOf("bld_mat_") != -1 || m.name.IndexOf ("deco_") != -1){
					m.shader = defaultBuildingShader;
				}
			}
		}

		var transforms = transform.GetComponentsInChildren<Transform>();
		foreach( var t in transforms ){
			t.gameObject.layer = LayerMask.NameToLayer( "StageObject" );
		}

		// Stays true except when placing a new building is cancelled. In that case no
		// move-complete effect plays.
		bool bEffect = true;

		// 以下２つは作成時のみ
		// 建築メニュー起動時に呼び出され、建物作成を行う
		if(isStartup == true && StateContext.CurrentState.GetID() == (int)State.Idle) {
			// 作成か移動か
			if(BuildingMoveMenu.SelectType.Decide == Singleton<TownManager>.I.MoveMenu.selectType) {
				// トランジションを置き換えて建築したてジャミングを壊す
				Singleton<TownManager>.I.ClearConstructBuilding();
				// Placing a new building with Decide: a storage placement sends a move request
				// flagged true, a crystal build plays the completion effect and sends a crystal
				// construct request, and any other mode sends a plain construct request. The first
				// two clear isStartup first.
				if(moveStateMode == MoveMode.StorageMove) {
					isStartup = false;
					Singleton<TownManager>.I.RequestServerMoveBuilding(this, true);
				}
				else if(moveStateMode == MoveMode.ConstructCrystalMove) {
					isStartup = false;
					PlayCompleteEffect();
					Singleton<TownManager>.I.RequestServerConstructCrystalBuilding(this);
				}
				else {
					Singleton<TownManager>.I.RequestServerConstructBuilding(this);
				}
			}
			else {
				// 建築キャンセル
				Singleton<TownManager>.I.DestroyConstructBuilding();
				bEffect = false;
			}
		}
		// 建物移動時に呼ばれ、2D側の見た目とサーバ上の座標を更新
		else {
			// An already placed building, or one that is not idle, sends a move request for its
			// current cell.
			Singleton<TownManager>.I.RequestServerMoveBuilding(this, false);
		}

		// Reset only after the branches above, since they read the mode.
		moveStateMode = MoveMode.None;
		if( bEffect ){
			// 移動完了エフェクト
			EffectController moveEffect = Singleton<EffectManager>.I.Create( 66, transform );
			// The effect is scaled from the footprint. GridX 2 gives a width of 16.
			if( moveEffect != null ){
				moveEffect.Parent = ModelObject.transform;
				moveEffect.Position = ModelObject.transform.position;
				moveEffect.LocalScale = new Vector3( GridX * 2 * 4, 2, GridZ * 2 * 4 );
				moveEffect.PlayDefault();
			}
		}
	}

	/// <summary>
	/// 建物の座標を取得
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="retPosX"></param>
	/// <param name="retPosZ"></param>
	/// <returns></returns>
	private bool GetBuildingPosition(Vector3 pos, BuildingModel.Param info, out int retPosX, out int retPosZ)
	{
		// Converts a world position to a cell index, the inverse of GetFieldPosition. With
		// fieldXMax 40, x = -40 becomes ceil(-40 + 40) = 0, then (0 + 2) / 2 = 1. Cell 1 maps back
		// to (1 - 1 - 20) × 2 = -40.
		retPosX = (int)((Mathf.Ceil(pos.x + (Singleton<GlobalDataManager>.I.townMaster.fieldXMax / 2) * 2) + 2f) / 2f);
		retPosZ = (int)((Mathf.Ceil(pos.z + (Singleton<GlobalDataManager>.I.townMaster.fieldZMax / 2) * 2) + 2f) / 2f);

		// The indices are clamped to 0 through fieldMax - 1 before AdjustValidPiecePosition
		// narrows them to the valid area.
		if (0 > retPosX)
		{
			retPosX = 0;
		}

		if (Singleton<GlobalDataManager>.I.townMaster.fieldXMax <= retPosX)
		{
			retPosX = Singleton<GlobalDataManager>.I.townMaster.fieldXMax - 1;
		}

		if (0 > retPosZ)
		{
			retPosZ = 0;
		}

		if (Singleton<GlobalDataManager>.I.townMaster.fieldZMax <= retPosZ)
		{
			retPosZ = Singleton<GlobalDataManager>.I.townMaster.fieldZMax - 1;
		}

		// A false result means no valid cell was found. The out values are then only partly
		// adjusted, and SetPosition(Vector3) discards them.
		return AdjustValidPiecePosition(info, ref retPosX, ref retPosZ);
	}

	/// <summary>
	/// 設置可能な場所へ補正
	/// </summary>
	/// <param name="info">建築物の情報</param>
	/// <param name="refPosX">上書きする座標</param>
	/// <param name="refPosZ">上書きする座標</param>
	private bool AdjustValidPiecePosition(BuildingModel.Param info, ref int refPosX, ref int refPosZ)
	{
		// First clamps the cell into TownManager's FieldValidRect, where rect.x/xMax bound X and
		// rect.y/yMax bound Z. It then fits the footprint into the valid range of its row and
		// column.
		var rect = Singleton<TownManager>.I.FieldValidRect;
		if (rect.x > refPosX)
		{
			refPosX = (int)rect.x;
		}

		if (rect.xMax < refPosX)
		{
			refPosX = (int)rect.xMax;
		}

		if (rect.y > refPosZ)
		{
			refPosZ = (int)rect.y;
		}

		if (rect.yMax < refPosZ)
		{
			refPosZ = (int)rect.yMax;
		}

		int rx_min = 0;
		int rx_max = 0;
		// The X range is looked up for the clamped Z row. A false result stops the adjustment and
		// rejects the position.
		if (false == Singleton<TownManager>.I.GetPieceValidRangeX(refPosZ, out rx_min, out rx_max))
		{
			return false;
		}

		// Only one X correction applies. If the footprint would run past rx_max, it is shifted
		// back so its last cell is rx_max: with rx_max 10 and gridX 3, refPosX 9 becomes 8,
		// covering 8 to 10.
		if (rx_min > refPosX)
		{
			refPosX = rx_min;
		}
		else if (rx_max < refPosX + info.gridX)
		{
			refPosX = rx_max + 1 - info.gridX;
		}

		int rz_min = 0;
		int rz_max = 0;
		// The Z range is looked up for the already corrected X column.
		if (false == Singleton<TownManager>.I.GetPieceValidRengeZ(refPosX, out rz_min, out rz_max))
		{
			return false;
		}

		if (rz_min > refPosZ)
		{
			refPosZ = rz_min;
		}

		// Unlike the X pass, both Z checks run. If both apply, the upper-bound correction is the
		// one kept.
		if (rz_max < refPosZ + info.gridZ)
		{
			refPosZ = rz_max + 1 - info.gridZ;
		}

		return true;
	}

	/// <summary>
	/// 座標変更.
	/// </summary>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	/// <param name="bLerp">If set to <c>true</c> b lerp.</param>
	public void SetPosition( int posX, int posZ, bool bLerp = true )
	{
		// The cell indices are stored even when the world position does not change.
		PosX = posX;
		PosZ = posZ;

		var pos = GetFieldPosition (posX, posZ);

		// An unchanged target returns early, so dragging within one cell does not replay the move
		// sound.
		if (positionLT == pos)
		{
			return;
		}
		
		positionLT = pos;

		// With bLerp, only the target changes and UpdatePosition glides toward it over later
		// frames. Without it, the transform jumps straight to the target.
		if (bLerp)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.trans, false, 0.0f);
		}
		else
		{
			transform.position = positionLT;
		}
	}

	public static Vector3 GetFieldPosition(int posX, int posZ)
	{
		// 座標変換
		int fieldX = (posX - 1 - Singleton<GlobalDataManager>.I.townMaster.fieldXMax / 2) * 2;
		int fieldZ = (posZ - 1 - Singleton<GlobalDataManager>.I.townMaster.fieldZMax / 2) * 2;

		return new Vector3(fieldX, 0.0f, fieldZ);
	}

	public void SetPosition( Vector3 pos, bool bLerp = true )
	{
		int x;
		int z;

		// 砂埋めを行わない分岐により、startup時に経路外になる場合がある
		// その場合の移動に対応
		if (!GetBuildingPosition(pos, Data, out x, out z))
		{
			return;
		}

		SetPosition( x, z, bLerp );
	}

	public void SetSelect( bool enable )
	{
		if( Application.isPlaying == false ){
			return;
		}
	}

	public void SetVisible( bool is_visible ){
		// Every renderer under this transform is toggled, including the arrows and the move area.
		var renderers = transform.GetComponentsInChildren<Renderer>();
		foreach( var child in renderers ){
			child.enabled = is_visible;
		}
	}

	/// <summary>
	/// タッチダウン。
	/// </summary>
	/// <param name="screen_pos">Screen position.</param>
	public void OnTouchDown( Vector2 screen_pos )
	{
		if (MoveMode.None != moveStateMode)
		{
			var world_pos = Vector3.zero;
			var mask = 1 << LayerMask.NameToLayer( "Stage" );

			// A drag starts only when the ray hit on the Stage layer falls inside this building's
			// world footprint, tested as a 0.1-unit square.
			if ( Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen( screen_pos, ref world_pos, mask ) && TownManager.IsInside( new Rect( world_pos.x, world_pos.z, 0.1f, 0.1f ), GetFieldRect() ) )
			{
				isMoveDragging = true;
				// Keeping the offset from the touch point stops the building from jumping so its
				// origin sits under the finger.
				moveOffsetPos = transform.position - world_pos;

				TownCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
				// Camera pan and zoom are disabled for the drag. OnTouchUp turns them back on.
				cam.IsEnableMove = false;
				cam.IsEnableZoom = false;
			}
			else
			{
				isMoveDragging = false;
			}
		}
		else
		{
			isMoveDragging = false;
		}
	}

	/// <summary>
	/// タッチアップ.
	/// </summary>
	/// <param name="screen_pos">Screen position.</param>
	private void OnTouchUp( Vector2 screen_pos )
	{
		if (MoveMode.None != moveStateMode)
		{
			// In BuildingMove mode, releasing a drag over a valid spot commits the move at once.
			// Construct and storage modes wait for the move menu instead.
			if( MoveMode.BuildingMove == moveStateMode && true == isMoveDragging && Singleton<TownManager>.I.IsEnablePlacement( this ) ){
				OnMovingEnd ();
			}

			isMoveDragging = false;

			TownCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
			// The camera is re-enabled on every touch-up in move mode, whether or not a drag had
			// started.
			cam.IsEnableMove = true;
			cam.IsEnableZoom = true;
		}
	}

	/// <summary>
	/// タッチ.
	/// </summary>
	/// <param name="screen_pos">Screen position.</param>
	private void OnTouch( Vector2 screen_pos )
	{
		if (MoveMode.None != moveStateMode && true == isMoveDragging)
		{
			var world_position = Vector3.zero;

			// Each drag sample goes through SetPosition(Vector3), so the building steps cell by
			// cell and plays the move sound on every change.
			if ( Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen( screen_pos, ref world_position, ( 1 << LayerMask.NameToLayer( "Stage" ) ) ) )
			{
				// 建築制限区画に移動したら置けなくなるだけで、スナップはしない
				SetPosition( world_position + moveOffsetPos );
			}
		}
	}

	/// <summary>
	/// キャラクターを設定.
	/// </summary>
	/// <param name="chara">Chara.</param>
	public void SetCharacter( Character chara )
	{
		character = chara;
	}

	/// <summary>
	/// 正面の座標を取得.
	/// </summary>
	/// <returns>The front position(World position).</returns>
	public Vector3 GetFrontPosition( )
	{
		// Needs ModelObject. The point is half the footprint depth plus 1 unit ahead of the model,
		// rotated with the building: GridZ 2 gives 3 units.
		return ModelObject.transform.position + transform.rotation * (Vector3.forward * (GridZ + 1) * 2f * 0.5f);
	}

	/// <summary>
	/// 四角形のランダムな辺の座標を取得
	/// </summary>
	public Vector3 GetRandomCornerPosition(  )
	{
		var width  = GridX * 2;
		var height = GridZ * 2;

		// Four corners and four edge midpoints of the footprint, expressed relative to
		// transform.position.
		var positions = new Vector3[]{
			new Vector3(-width * 0.5f,		0,-height * 0.5f),
			new Vector3(-width * 0.5f,		0,0),
			new Vector3(-width * 0.5f,		0,height * 0.5f),
			new Vector3(0,					0,-height * 0.5f),
			new Vector3(0,					0,height * 0.5f),
			new Vector3(width * 0.5f,		0,-height * 0.5f),
			new Vector3(width * 0.5f,		0,0),
			new Vector3(width * 0.5f,		0,height * 0.5f)
		};

		// Random.Range with int arguments excludes the upper bound, so each of the 8 entries can
		// be chosen.
		var position = positions[UnityEngine.Random.Range (0, positions.Length)];

		// 向きと合わせる
		return transform.position + transform.rotation * position;
	}

	/// <summary>
	/// 矩形情報を返す
	/// </summary>
	public Rect GetRect()
	{
		// Cell units, from PosX and PosZ. GetFieldRect gives the same footprint in world units
		// from the current transform.
		return new Rect(PosX, PosZ, GridX, GridZ);
	}

	/// <summary>
	/// 建物が占有する矩形情報を返す
	/// </summary>
	public Rect GetFieldRect()
	{
		var local_x = GridX * 2f;
		var local_z = GridZ * 2f;
		// Starts at the transform's world position, which may be mid-glide. The size is the
		// footprint in world units: GridX 3 gives 6.
		return new Rect(transform.position.x, transform.position.z, local_x, local_z);
	}

	/// <summary>
	/// 現在のレベルの建物情報を取得.
	/// </summary>
	public BuildingModel.BuildingInfo GetBuildingInfo()
	{
		// Returns null when the master data has no entry for the current Level.
		return Data.cityBuildlingLevelMasterArr.Find (( BuildingModel.BuildingInfo o ) => o.bLevel == Level);
	}

	/// <summary>
	/// シーン上で実体が描画されるGizmos。
	/// </summary>
	protected override void OnDrawGizmos()
	{
		// Draws the footprint rectangle at ground height in the editor.
		var rect = GetFieldRect();
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine( new Vector3( rect.x, 0, rect.y ), new Vector3( rect.x, 0, rect.y + rect.height ) );
		Gizmos.DrawLine( new Vector3( rect.x, 0, rect.y + rect.height ), new Vector3( rect.x + rect.width, 0, rect.y + rect.height ) );
		Gizmos.DrawLine( new Vector3( rect.x + rect.width, 0, rect.y + rect.height ), new Vector3( rect.x + rect.width, 0, rect.y ) );
		Gizmos.DrawLine( new Vector3( rect.x + rect.width, 0, rect.y ), new Vector3( rect.x, 0, rect.y ) );

		base.OnDrawGizmos();
	}

	/// <summary>
	/// 累積状態取得
	/// 最大以上になっている場合はtrueが返ってきます。
	/// </summary>
	public bool IsAccumulateProduction()
	{
		// Reports whether the production icon is visible. UpdateProduction turns it on once
		// ProductionValue reaches 10.
		return productionValueIcon.IsShow ();
	}

	/// <summary>
	/// 建物の生産情報更新
	/// </summary>
	private void UpdateProduction()
	{
		int nowValue;
		int maxValue;
		// A false result also covers buildings that are starting up, not idle, under construction,
		// or not money producing; the icon is hidden for all of them.
		if( GetProductionValue( out nowValue, out maxValue ) == false ){
			// 生産不可
			productionValueIcon.Show (false);
			return;
		}

		// Even when the value is unchanged, the icon is shown again if it should be visible but is
		// not.
		if( ProductionValue == nowValue ){
			// 数値に変化なし
			if( ProductionValue >= 10 && !productionValueIcon.IsShow() ){
				productionValueIcon.Show( true, this );
			}
			return;
		}

		ProductionValue = nowValue;

		// 増えた場合は表示
		if( ProductionValue >= 10 ){
			productionValueIcon.Show( true, this );
		}else{
			productionValueIcon.Show( false );
		}

		// 細かいエフェクト変更
		AccumulateType accumulateType = AccumulateType.None;
		// Full starts at 80% of the maximum: with maxValue 500, that is 400. Half covers 10 up to
		// that point, and below 10 neither pile shows.
		if( ProductionValue >= maxValue * 0.8f ){
			// 最大
			accumulateType = AccumulateType.Full;
		}else if( ProductionValue >= 10 ){
			// たまってる
			accumulateType = AccumulateType.Half;
		}

		// Includes inactive children so hidden piles can be turned back on. The two name checks
		// are independent, so one object can match both.
		var transIcons = GetComponentsInChildren<Transform>(true);
		foreach (Transform t in transIcons) {
			if (t.gameObject.name.Contains ("gold_0000")) {
				if( accumulateType == AccumulateType.Half ){
					t.gameObject.SetActive(true);
				}else{
					t.gameObject.SetActive(false);
				}
			}
			
			// ↑のif文をelseにしない理由は共有オブジェクトのためどちらもあるかもしれない
			if (t.gameObject.name.Contains ("gold_0100")) {
				if( accumulateType == AccumulateType.Full ){
					t.gameObject.SetActive(true);
				}else{
					t.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// 貯まったものを回収するリクエストを送るだけ
	/// </summary>
	public void PickingProductionValue()
	{
		RequestGetProductionValue ();
	}
	

	
	/// <summary>
	/// 建物の生産情報更新
	/// </summary>
	private void UpdateStorage()
	{
		// Only a Bank changes its visuals here, and its fill level is the player's current gold,
		// not anything this building produced.
		if( Info == null ){
			return;
		}

		BuildingModel.BuildingInfo buildingInfo = null;
		int nowMoney;
		int maxMoney;
		var type = (Building.Type)Info.bId;
		switch (type) {
		// 金庫
		case Building.Type.Bank:
			buildingInfo = Data.cityBuildlingLevelMasterArr.Find (( BuildingModel.BuildingInfo o ) => o.bLevel == Level);
			if( buildingInfo == null ){
				return;
			}
			maxMoney = buildingInfo.moneyMax;
			nowMoney = Singleton<GlobalDataManager>.I.m_Player.status.gold;
			break;
		default:
			return;
		}

		// 細かいエフェクト変更
		AccumulateType accumulateType = AccumulateType.None;
		// With moneyMax 10000, gold from 8000 shows the Full pile and from 5000 the Half pile;
		// below that both are hidden.
		if( nowMoney >= maxMoney * 0.8f ){
			// 最大
			accumulateType = AccumulateType.Full;
		}else if( nowMoney >= maxMoney * 0.5f ){
			// たまってる
			accumulateType = AccumulateType.Half;
		}

		var transIcons = GetComponentsInChildren<Transform>(true);
		foreach (Transform t in transIcons) {
			// Objects named eather_ are switched the same way as gold_ ones.
			if (t.gameObject.name.Contains ("eather_0000") || t.gameObject.name.Contains ("gold_0000")) {
				if( accumulateType == AccumulateType.Half ){
					t.gameObject.SetActive(true);
				}else{
					t.gameObject.SetActive(false);
				}
			}
			if (t.gameObject.name.Contains ("eather_0100") || t.gameObject.name.Contains ("gold_0100")) {
				if( accumulateType == AccumulateType.Full ){
					t.gameObject.SetActive(true);
				}else{
					t.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// 建物から生産される生産量を算出.
	/// </summary>
	/// <returns>The production value.</returns>
	/// <param name="nowValue">Now value.</param>
	/// <param name="maxValue">Max value.</param>
	public bool GetProductionValue(out int nowValue, out int maxValue)
	{
		// Both outputs are zeroed first, so callers get 0 and 0 whenever the method returns false.
		nowValue = 0;
		maxValue = 0;

		// 待機中のみ
		if( isStartup ){
			return false;
		}

		if (null == Info)
		{
			return false;
		}

		if( StateContext.CurrentState.GetID() != (int)State.Idle ){
			return false;
		}

		// 建築中の建物は回収できない
		if( Info.status == 2 ){
			return false;
		}

		// 生産不可能
		if( Data.resourceType == (int)Refer.BuildingResourceType.Non )
		{
			return false;
		}

		BuildingModel.BuildingInfo buildingInfo = Data.cityBuildlingLevelMasterArr.Find (( BuildingModel.BuildingInfo o ) => o.bLevel == Level);
		if (buildingInfo == null)
		{
			return false;
		}

		float rate = 0;

		switch ((Refer.BuildingResourceType)Data.resourceType)
		{
		case Refer.BuildingResourceType.Money:
			// 増加なし
			if( buildingInfo.addMoney <= 0 )
			{
				return false;
			}
			// 上限なし
			if( buildingInfo.addMoneyMax <= 0 )
			{
				return false;
			}
			// rate is money per second. maxValue caps the amount that can build up.
			rate = buildingInfo.addMoney;
			maxValue = buildingInfo.addMoneyMax;
			break;
		default:
			return false;
		}

		// An empty spendTime means nothing has built up yet; RequestGetProductionValue sets this
		// state after collecting.
		if (string.IsNullOrEmpty( Info.spendTime ) )
		{
			nowValue = 0;
		}
		else
		{
			// Elapsed time is the server's spendTime plus local time since ProductionStartTime.
			// With "00:10:00" (600 s), 30 more seconds and rate 2, the value is 1260, then capped
			// at maxValue.
			var span = TimeSpan.Parse( Info.spendTime );
			span += new TimeSpan( TownManager.GetNowDateTime().Ticks - ProductionStartTime.Ticks );
			nowValue = Mathf.FloorToInt( (float)span.TotalSeconds * rate );
		}

		if (maxValue < nowValue)
		{
			nowValue = maxValue;
		}
		
		return true;
	}

	/// <summary>
	/// 完了演出を再生.
	/// </summary>
	public void PlayCompleteEffect()
	{
		// The effect is scaled to four times the footprint cell count. The model is squashed to
		// zero height and grows back to full size over 0.5 seconds.
		EffectController moveEffect = Singleton<EffectManager>.I.Create( 65, ModelObject.transform );
		if( moveEffect != null )
		{
			moveEffect.transform.parent = ModelObject.transform;
			moveEffect.transform.position = ModelObject.transform.position;
			moveEffect.transform.localScale = new Vector3( GridX * 2 * 2, 4, GridZ * 2 * 2 );
			moveEffect.PlayDefault();
		}
		ModelObject.transform.localScale = new Vector3(1, 0, 1);
		iTween.ScaleTo(ModelObject.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutBack));
	}

	/// <summary>
	/// 回収リクエスト
	/// </summary>
	public void RequestGetProductionValue()
	{
		// 範囲外で呼び出した場合は回収不可
		if( ProductionValue <= 0 ){
			return;
		}

		BuildingModel.BuildingInfo buildingInfo = Data.cityBuildlingLevelMasterArr.Find (( BuildingModel.BuildingInfo o ) => o.bLevel == Level);
		if( buildingInfo == null ){
			return;
		}

		// お金
		if( Data.resourceType == (int)Refer.BuildingResourceType.Money )
		{
			// 増加なし
			if( buildingInfo.addMoney <= 0 )
			{
				return;
			}
			// 上限なし
			if( buildingInfo.addMoneyMax <= 0 )
			{
				return;
			}

			// SE再生も兼ねる
			Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false, 0.0f);

			// 演出を先に再生しておく
			townAddValue.Show (ModelObject, ProductionValue, new Color (1, 1, 0.36f), 4.0f);
			EffectController addValueEffect = Singleton<EffectManager>.I.Create( 278, transform );
			if( addValueEffect != null )
			{
				addValueEffect.Parent = ModelObject.transform;
				addValueEffect.Position = ModelObject.transform.position;
				addValueEffect.PlayDefault();
			}

			// カウントをリセット
			// 未回収して座標だけ移動されてはたまらないので
			// 楽観的にリセットしておく
			Info.spendTime = string.Empty;

			// The building itself is passed, so TownManager can read its Info and position for the
			// collection request.
			Singleton<TownManager>.I.RequestGetGoldValue( this );
		}
	}
}
