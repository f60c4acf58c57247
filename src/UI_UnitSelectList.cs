/*
 * Runs a unit-selection screen. One side shows a paged grid of stock units, 15 per page. The other
 * side shows four deck slots, and each filled slot is backed by a 3D character model that walks
 * into place. Open creates one character holder per slot item, subscribes to the global gesture
 * events and copies the current deck's hand units into m_SelectUnits. Clear, which Close and
 * OnDestroy both call, destroys those holders and unsubscribes. Presses, drags, drops, taps,
 * swipes and buttons route into the select, remove, exchange, page and deck changes, and each of
 * these refreshes the stock items, slot items and characters. Close passes the base unit and, when
 * confirmed, the selection array to the caller's callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UI_UnitSelectList : MonoBehaviour
{
	/// <summary>
	/// Switched on at the start of the open and deck-change sequences and off when their animations
	/// finish.
	/// </summary>
	[SerializeField] protected GameObject			m_OverAll;
	public GameObject			            		m_StockUnitParent;
	public GameObject				           		m_SelectUnitParent;
	[SerializeField] protected UIButton				m_ButtonUnitArrowL;
	[SerializeField] protected UIButton				m_ButtonUnitArrowR;
	public UIButton		                			m_ButtonOK;
	[SerializeField] protected 	UIButton			m_ButtonArrowL;
	[SerializeField] protected 	UIButton			m_ButtonArrowR;
	[SerializeField] protected 	UILabel				m_LabelPage;
	[SerializeField] protected 	UILabel				m_LabelUnitNum;
	[SerializeField] protected 	UISprite			m_UnitListItemDummy;
	[SerializeField] protected 	GameObject			m_SlotsObject;
	/// <summary>
	/// Slot frames. Their count sets how many CharacterInfo holders Open creates, and IsValidUnits
	/// compares against it.
	/// </summary>
	[SerializeField] protected 	List<GameObject>	m_SlotItems;
	/// <summary>
	/// Walked by index in UpdateSelectItems, in step with m_SelectUnits and m_SelectUnitListItems,
	/// so it must not have more entries than those arrays.
	/// </summary>
	[SerializeField] protected 	List<GameObject>	m_SlotUnits;
	/// <summary>
	/// Placeholders shown for empty slots. This list may be shorter than the slot list, because
	/// each use is bounds-checked.
	/// </summary>
	public List<GameObject>				m_SelectEmptyItems;
	[SerializeField] protected 	GameObject			m_UnitsStock;
	[SerializeField] protected 	GameObject			m_ParentObject;

	/// <summary>
	/// Stored by the public Open and invoked once by Close.
	/// </summary>
	protected Action<UnitModel.Param, UnitModel.Param[]> m_OnClose;

	/// <summary>
	/// Zero-based stock page. m_PrevPage is compared with it only to choose the slide direction of
	/// the stock items.
	/// </summary>
	protected int m_Page;
	protected int m_PrevPage;

	protected UnitModel.Param m_BaseUnit;
	protected UI_UnitListItem m_BaseUnitListItem;

	protected List<UnitModel.Param> m_StockUnits = new List<UnitModel.Param>();
	protected List<UI_UnitListItem> m_StockUnitListItems = new List<UI_UnitListItem>();

	/// <summary>
	/// Fixed four slots, with null meaning empty. SortSelectUnit keeps the filled entries packed at
	/// the front after each set or remove.
	/// </summary>
	protected UnitModel.Param[] m_SelectUnits = new UnitModel.Param[4];
	protected UI_UnitListItem[] m_SelectUnitListItems = new UI_UnitListItem[4];

	/// <summary>
	/// The start point is written on touch down and the end point on touch up. Their difference
	/// drives swipe detection.
	/// </summary>
	protected Vector2 m_SwipStartPos;
	protected Vector2 m_SwipEndPos;

	// ドラッグ関連
	protected UI_UnitListItem m_DraggingUnit;
	/// <summary>
	/// Collider under the finger at touch down. It stays null when the ray hit nothing, and every
	/// touch up clears it.
	/// </summary>
	protected GameObject m_StartDraggingObject;
	/// <summary>
	/// Non-null only while the dummy item follows a drag. OnDragOut sets it and OnRelease clears
	/// it.
	/// </summary>
	protected Action<DragInfo> m_OnDragging;

	protected UI_UnitSortList m_UnitSortList;

	public static int UnitNumParLine = 5;
	public static int UnitNumParColumn = 3;
	/// <summary>
	/// Five columns by three rows gives 15 items per page, both for the pre-built stock list items
	/// and for page arithmetic.
	/// </summary>
	public static int UnitNumParPage = UI_UnitSelectList.UnitNumParLine * UI_UnitSelectList.UnitNumParColumn;

	public List<UnitModel.Param> StockUnits { get { return m_StockUnits; } }
	public List<UI_UnitListItem> StockUnitListItems { get { return m_StockUnitListItems; } }
	public UnitModel.Param[] SelectUnits { get { return m_SelectUnits; } }
	public UI_UnitListItem[] SelectUnitListItems { get { return m_SelectUnitListItems; } }
	public UnitModel.Param BaseUnit { get { return m_BaseUnit; } }
	public UI_UnitListItem BaseUnitListItem { get { return m_BaseUnitListItem; } }

	public System.Action<UI_UnitListItem> m_OnSetSelectUnit;

	/// <summary>
	/// Multiplier applied to every spawned character's local scale in LoadAsyncCharacter_Impl.
	/// Subclasses can override it.
	/// </summary>
	protected virtual float GetPlayerScale() {
		return 6.0f;
	}

	/// <summary>
	/// Builds the fixed pool of 15 stock list items once, centred on the parent. For i=0, the
	/// column is 0-2=-2, giving px=-270, and the row is 0-1=-1, giving py=140, which is top-left.
	/// For i=7, the column offset is 0 and the row offset is 0, giving the centre.
	/// </summary>
	protected virtual void Awake()
	{
		for (int i = 0; i < UI_UnitSelectList.UnitNumParLine * UI_UnitSelectList.UnitNumParColumn; ++i) {
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			obj.transform.parent = m_StockUnitParent.transform;
			float px = ((i % UI_UnitSelectList.UnitNumParLine) - (UI_UnitSelectList.UnitNumParLine / 2)) * 135.0f;
			float py = ((i / UI_UnitSelectList.UnitNumParLine) - (UI_UnitSelectList.UnitNumParColumn / 2)) * -140.0f;
			obj.transform.localPosition = new Vector3(px, py, -1.0f);
			obj.transform.localScale = Vector3.one;

			UI_UnitListItem ui = obj.GetComponent<UI_UnitListItem>();
			m_StockUnitListItems.Add(ui);
		}

		{
			// The sort dialog is created once and kept inactive until the rotation button opens
			// it.
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitSortList")) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_UnitSortList = obj.GetComponent<UI_UnitSortList>();
			m_UnitSortList.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Ensures spawned characters are destroyed and gesture handlers detached if the object is
	/// destroyed without Close.
	/// </summary>
	private void OnDestroy() {
		Clear();
	}

	/// <summary>
	/// Raycasts against the UI camera, using the layers it both renders and receives events on. The
	/// range is the camera's rangeDistance, or the full clip depth when that is not positive.
	/// </summary>
	protected void OnTouchDown(Vector2 pos)
	{
		m_SwipStartPos = pos;
		Ray ray = UIManager.I.UICamera.camera.ScreenPointToRay(m_SwipStartPos);
		int mask	     = UIManager.I.UICamera.camera.cullingMask    & UIManager.I.UICamera.eventReceiverMask;
		float dist = (UIManager.I.UICamera.rangeDistance > 0f) ? UIManager.I.UICamera.rangeDistance : UIManager.I.UICamera.camera.farClipPlane - UIManager.I.UICamera.camera.nearClipPlane;
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, dist, mask)){
			m_StartDraggingObject = hit.collider.gameObject;
		}
	}

	/// <summary>
	/// Turns a horizontal swipe into a page flip when both ends lie on the stock window, or into a
	/// deck change when both ends lie on slot objects. The diff is start minus end. For example,
	/// start (500,300) and end (600,310) give (-100,-10), which passes both limits; because x is
	/// negative, this is a rightward swipe and goes back one page or deck.
	/// </summary>
	protected void OnTouchUp(Vector2 pos)
	{
		if (null == m_StartDraggingObject) {
			return;
		}
		m_SwipEndPos = pos;

		Ray ray = UIManager.I.UICamera.camera.ScreenPointToRay(m_SwipEndPos);
		int mask     = UIManager.I.UICamera.camera.cullingMask    & UIManager.I.UICamera.eventReceiverMask;
		float dist = (UIManager.I.UICamera.rangeDistance > 0f) ? UIManager.I.UICamera.rangeDistance : UIManager.I.UICamera.camera.farClipPlane - UIManager.I.UICamera.camera.nearClipPlane;
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, dist, mask)){

			if (m_StartDraggingObject.name.Contains("StockUnitWindow") && hit.collider.gameObject.name.Contains("StockUnitWindow")) {
				Vector2 diff = m_SwipStartPos - m_SwipEndPos;
				if (diff.y <= 100 && 20 < Math.Abs(diff.x)) {
					if (0 > diff.x) {
						Open(m_Page - 1);
					} else {
						Open(m_Page + 1);
					}
				}
			} else if (m_StartDraggingObject.name.Contains("UI_UnitListItem") || m_StartDraggingObject.name.Contains("Empty") || m_StartDraggingObject.name.Contains("SlotsBGL") || m_StartDraggingObject.name.Contains("SlotsBGR")) {
				if (hit.collider.gameObject.name.Contains("UI_UnitListItem") || hit.collider.gameObject.name.Contains("Empty")
				    || hit.collider.gameObject.name.Contains("SlotsBGL") || hit.collider.gameObject.name.Contains("SlotsBGR")) {
					Vector2 diff = m_SwipStartPos - m_SwipEndPos;
					if (diff.y <= 100 && 20 < Math.Abs(diff.x)) {
						if (0 > diff.x) {
							ChangeDeck(GlobalDataManager.I.m_CommonSaveData.deckNo - 1);
						} else {
							ChangeDeck(GlobalDataManager.I.m_CommonSaveData.deckNo + 1);
						}
					}
				}
			}
		}
		// Reset whether or not the release hit anything, so the next touch starts fresh.
		m_StartDraggingObject = null;
	}

	/// <summary>
	/// Pulses the drag dummy's alpha between 0.2 and 1 over one second in a ping-pong loop for the
	/// object's whole lifetime.
	/// </summary>
	void Start(){
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.2,
		                                              "to", 1,
		                                              "time", 1,
		                                              "looptype", iTween.LoopType.pingPong,
		                                              "onupdate", (Action<float>)((v) =>
		           {
						Color c = m_UnitListItemDummy.color;
						c.a = v;
						m_UnitListItemDummy.color = c;
						}
		           ))
		              );
	}

	public void EnableOverAll(bool bEnable) {
		m_OverAll.SetActive(bEnable);
	}

	/// <summary>
	/// Deck numbers at or beyond the deck count are ignored here, while callers reject negative
	/// values. The slots are emptied first so that a shorter deck leaves no stale units. The hand
	/// units are then copied by index, so they must number four or fewer.
	/// </summary>
	protected virtual void SetDeckNo(int deckNo)
	{
		if (deckNo >= GlobalDataManager.I.m_Player.decks.Count) {
			return;
		}
		GlobalDataManager.I.m_CommonSaveData.deckNo = deckNo;
		
		// 選択枠クリア
		foreach (var iter in m_SelectUnits.Select((v, i) => new {v, i})) {
			m_SelectUnits[iter.i] = null;
		}

		foreach (var iter in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Select((v, i) => new {v, i})) {
			m_SelectUnits[iter.i] = iter.v;
		}
	}

	/// <summary>
	/// Clear runs first so that repeated Opens neither double-subscribe the gesture handlers nor
	/// leak holders. Every new holder starts at PosDeckIn, and OpenImp later walks it to its slot.
	/// </summary>
	public void Open(List<UnitModel.Param> units, Action<UnitModel.Param, UnitModel.Param[]> onClose)
	{
		Clear();

		foreach (var v in m_SlotItems.Select((v,i) => new {v,i})) {
			CharacterInfo info = new CharacterInfo();
			GameObject characterParent = new GameObject();
			characterParent.transform.parent = OutGameManager.I.transform;
			characterParent.transform.localScale = Vector3.one;
			characterParent.transform.localPosition = Vector3.zero;
			characterParent.name = "CharacterParent" + v.i;
			info.m_CharacterParent = characterParent;
			m_CharacterInfos.Add(info);
		}

		EnableOverAll(true);
		Gesture.onDraggingE += new Gesture.DraggingHandler(OnDragging);
		Gesture.onTouchDownE += new Gesture.TouchDownHandler(OnTouchDown);
		Gesture.onTouchUpE += new Gesture.TouchUpHandler(OnTouchUp);

		m_OnClose = onClose;
		// Holds the caller's list itself, so any later change the caller makes shows up on the
		// next refresh.
		m_StockUnits = units;
		SetDeckNo(GlobalDataManager.I.m_CommonSaveData.deckNo);

		m_Page = 0;
		m_PrevPage = 0;
		foreach (var iter in m_StockUnitListItems) {
			iter.gameObject.SetActive(false);
		}
		// The 0.5 second extra delay lets the stock items slide in alongside the window's own rise
		// in OpenImp.
		UpdateStockItems(true, 0.5f);
		UpdateSelectItems();
		foreach (var iter in m_CharacterInfos) {
			iter.m_CharacterParent.transform.localPosition = CharacterInfo.PosDeckIn;
		}
		StartCoroutine(OpenImp());
	}

	/// <summary>
	/// Slides the stock window up from below and drops the slots in from above, staggered by 0.1
	/// seconds each. It then loads the slot characters, walks them in and releases the overlay.
	/// </summary>
	protected IEnumerator OpenImp() {
		{
			m_UnitsStock.transform.localPosition = new Vector3(0.0f, -1280.0f);
			iTween.MoveTo(m_UnitsStock, iTween.Hash(
				"y", 0,
				"islocal", true,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeInOutQuart)
			);
		}
		for (int i = 0; i < m_SlotItems.Count; ++i) {
			m_SlotItems[i].transform.localPosition = new Vector3(0.0f, 1280.0f);
			iTween.MoveTo(m_SlotItems[i], iTween.Hash(
				"y", 0,
				"islocal", true,
				"time", 0.5f,
				"delay", i * 0.1f,
				"easetype", iTween.EaseType.easeInOutQuart)
			);
		}

		yield return new WaitForSeconds(0.5f);

		// The load completes through a callback, so the coroutine polls this flag once per frame.
		bool bLoad = true;
		LoadAsyncCharacter(m_SelectUnits, ()=>{
			bLoad = false;
		});
		while (bLoad) {
			yield return new WaitForEndOfFrame();
		}

		for (int i = 0; i < m_SelectUnits.Length; ++i) {
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null) {
				WalkCharacter(info, GetDeckCharaPos(i), 0.5f);
			}
		}

		yield return new WaitForSeconds(0.5f);

		EnableOverAll(false);
	}

	/// <summary>
	/// Rejects pages outside the range from 0 to the last page. With 31 units, (31-1)/15=2 gives
	/// pages 0 to 2. With 0 units, integer division of -1 by 15 gives 0, so only page 0 is
	/// accepted.
	/// </summary>
	protected virtual void Open(int page)
	{
		if (0 > page) {
			return;
		}
		if ((m_StockUnits.Count - 1) / UI_UnitSelectList.UnitNumParPage < page) {
			return;
		}
		
		SoundManager.I.Play(SoundManager.SE.off);

		m_PrevPage = m_Page;
		m_Page = page;
		foreach (var iter in m_StockUnitListItems) {
			iter.gameObject.SetActive(false);
		}
		UpdateStockItems(true);
		UpdateSelectItems();
		// Equalised after the refresh, because only that refresh needs the old page to pick its
		// slide direction.
		m_PrevPage = m_Page;
	}

	/// <summary>
	/// The selection array is passed only when confirmed. A cancel passes null, and the base unit
	/// is passed in either case.
	/// </summary>
	public virtual void Close(bool isDecide)
	{
		Clear();
		if (null != m_OnClose) {
			m_OnClose(m_BaseUnit, isDecide ? m_SelectUnits : null);
		}
	}

	/// <summary>
	/// Destroys every spawned model and holder, then detaches the gesture handlers. Removing a
	/// freshly built delegate works because C# delegates compare equal by target and method.
	/// </summary>
	public void Clear() {
		foreach (var v in m_CharacterInfos) {
			if (null != v.m_Character) {
				Destroy(v.m_Character.gameObject);
			}
			if (null != v.m_CharacterParent) {
				Destroy(v.m_CharacterParent);
			}
		}
		m_CharacterInfos.Clear();

		Gesture.onDraggingE -= new Gesture.DraggingHandler(OnDragging);
		Gesture.onTouchDownE -= new Gesture.TouchDownHandler(OnTouchDown);
		Gesture.onTouchUpE -= new Gesture.TouchUpHandler(OnTouchUp);
	}
	
	/// <summary>
	/// Links one slot holder to the unit it shows and to its spawned model. m_ModelPath lets a
	/// reload tell when the model must be rebuilt.
	/// </summary>
	public class CharacterInfo {
		public Player m_Character;
		public GameObject m_CharacterParent;
		public UnitModel.Param m_Unit;
		public string m_ModelPath = string.Empty;

		/// <summary>
		/// Resting positions for the four slots, stepping 10 units deeper in z for each slot.
		/// </summary>
		public static Vector3[] PosDeckChara = new Vector3[] {
			new Vector3( 3.3f, 3.7f, -18f),
			new Vector3( 0.3f, 3.7f, -28f),
			new Vector3(-2.2f, 3.7f, -38f),
			new Vector3(-4.8f, 3.7f, -48f),
		};

		/// <summary>
		/// Off-stage points left and right of the slots, used as the entry and exit points for
		/// deck-change walks.
		/// </summary>
		public static Vector3 PosDeckIn = new Vector3(-15f, 3.7f, -18f);
		public static Vector3 PosDeckOut = new Vector3(15f, 3.7f, -18f);

		public bool IsValid() {
			return !(null == m_Unit);
		}
	}

	public virtual Vector3 GetDeckCharaPos(int index) {
		return CharacterInfo.PosDeckChara[index];
	}

	private List<CharacterInfo> m_CharacterInfos = new List<CharacterInfo>();

	/// <summary>
	/// Rejects deck numbers outside the range from 0 to the deck count minus one before starting
	/// the animated switch.
	/// </summary>
	protected virtual void ChangeDeck(int deckNo)
	{
		if (0 > deckNo) {
			return;
		}
		if (GlobalDataManager.I.m_Player.decks.Count <= deckNo) {
			return;
		}
		StartCoroutine(ChangeDeckImp(deckNo));
	} 

	protected IEnumerator ChangeDeckImp(int deckNo) {
		SoundManager.I.Play(SoundManager.SE.off);
		EnableOverAll(true);
		// Moving to a higher deck walks the current characters to PosDeckOut (x=15) and slides the
		// slots to x=-960. The new ones then start at PosDeckIn (x=-15), with the slots coming
		// from +960. A lower deck mirrors this.
		bool bNextDecl = GlobalDataManager.I.m_CommonSaveData.deckNo < deckNo;
		for (int i = 0; i < m_SelectUnits.Length; ++i) {
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null) {
				WalkCharacter(info, bNextDecl ? CharacterInfo.PosDeckOut : CharacterInfo.PosDeckIn, 0.5f);
			}
		}

		m_SlotsObject.transform.localPosition = Vector3.zero;
		iTween.MoveTo(m_SlotsObject, iTween.Hash(
			"x", bNextDecl ? -960 : 960,
			"islocal", true,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear)
		              );
		yield return new WaitForSeconds(0.5f);

		SetDeckNo(deckNo);

		UpdateStockItems(false);
		UpdateSelectItems();

		bool bLoad = true;
		// UpdateCharacter first snaps the characters to their slot positions. This callback then
		// overrides that with the entry point, so the walk below starts off-stage.
		UpdateCharacter(()=>{
			for (int i = 0; i < m_SelectUnits.Length; ++i) {
				CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
				if (null != info) {
					info.m_CharacterParent.transform.localPosition = bNextDecl ? CharacterInfo.PosDeckIn : CharacterInfo.PosDeckOut;
				}
			}
			bLoad = false;
		});
		while (bLoad) {
			yield return new WaitForEndOfFrame();
		}
		for (int i = 0; i < m_SelectUnits.Length; ++i) {
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null) {
				WalkCharacter(info, GetDeckCharaPos(i), 0.5f);
			}
		}

		m_SlotsObject.transform.localPosition = new Vector3(bNextDecl ? 960 : -960, 0);
		iTween.MoveTo(m_SlotsObject, iTween.Hash(
			"x", 0,
			"islocal", true,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear)
		              );
		yield return new WaitForSeconds(0.5f);

		EnableOverAll(false);
	}
	
	/// <summary>
	/// Sorts all stock units by the current key and order, fills the item pool with one page and
	/// optionally animates the items in. It also refreshes the page label, the count label, the OK
	/// button and the page arrows. An unknown sort type falls back to the Date key, which is UcId.
	/// </summary>
	protected virtual void UpdateStockItems(bool bChange, float delay = 0.0f)
	{
		Func<ConfigModel.Param.SortType, Func<UnitModel.Param, int>> sortFuncTable = (s) =>
		{
			switch (s) {
			default:
			case ConfigModel.Param.SortType.Date:  return (u) => { return (int)u.UcId; };
			case ConfigModel.Param.SortType.Level: return (u) => { return (int)u.Level; };
			case ConfigModel.Param.SortType.HP:    return (u) => { return (int)u.HP; };
			case ConfigModel.Param.SortType.SP:  return (u) => { return (int)u.SP; };
			case ConfigModel.Param.SortType.ATK:   return (u) => { return (int)u.Atk; };
			case ConfigModel.Param.SortType.DEF:   return (u) => { return (int)u.Def; };
			case ConfigModel.Param.SortType.HIT:   return (u) => { return (int)u.Hit; };
			case ConfigModel.Param.SortType.AGI:   return (u) => { return (int)u.Agi; };
			case ConfigModel.Param.SortType.Cost:  return (u) => { return (int)u.Card.cost; };
			case ConfigModel.Param.SortType.Total: return (u) => { return (int)u.TotalParam; };
			case ConfigModel.Param.SortType.Rare:  return (u) => { return (int)u.Card.rar; };
			}
		};
		var sortFunc = sortFuncTable(this.SortType);
		IOrderedEnumerable<UnitModel.Param> orderUnits = (this.SortOrder == ConfigModel.Param.SortOrder.Asc) ? m_StockUnits.OrderBy(u => { return sortFunc(u); }) : m_StockUnits.OrderByDescending<UnitModel.Param,int>(u => { return sortFunc(u); });
		// For example, page 2 of 31 units skips 30 and takes 15, which yields 1 unit, so 14 pool
		// items are hidden below.
		List<UnitModel.Param> units = orderUnits.Skip(m_Page * UnitNumParPage).Take(UnitNumParPage).ToList();

		foreach (var v in m_StockUnitListItems.Select((v, i) => new { v, i })) {
			if (v.i < units.Count) {
				UnitModel.Param unit = units[v.i];
				v.v.gameObject.SetActive(true);
				v.v.Open(unit, this.StockItemShowType, true, m_SelectUnits);
				v.v.m_OnRelease  = OnRelease;
				v.v.m_OnDragOut = OnDragOut;
				v.v.m_OnPress = OnPress;
				v.v.m_OnLongPress = OnLongPress;
				v.v.SetColorEnable(IsSelectableItem(v.v) == Error.None);
				// Moving forward or staying on the same page slides items in from the right, with
				// a delay growing per column (column 3 waits 0.01+delay+0.3). Moving backward
				// comes from the left, with the stagger reversed. Stopping the named tween first
				// keeps repeated flips from stacking moves.
				if(bChange){
					iTween.StopByName(v.v.m_Root, "UnitItem");
					int ux = v.i % UnitNumParLine;
					if(m_PrevPage <= m_Page){
						v.v.m_Root.transform.localPosition = new Vector3(960.0f, 0.0f);
						iTween.MoveTo(v.v.m_Root, iTween.Hash(
							"name", "UnitItem",
							"x", 0,
							"islocal", true,
							"time", 0.5f,
							"delay", 0.01f + delay + (ux * 0.1f)
						));
					}else{
						v.v.m_Root.transform.localPosition = new Vector3(-960.0f, 0.0f);
						iTween.MoveTo(v.v.m_Root, iTween.Hash(
							"name", "UnitItem",
							"x", 0,
							"islocal", true,
							"time", 0.5f,
							"delay", 0.01f + delay + ((UnitNumParLine - ux) * 0.1f)
						));
					}
				}
			} else {
				v.v.gameObject.SetActive(false);
			}
		}
		// Shows the page as current/total. With 31 units on page 2 it reads "3/3", and with no
		// units it reads "1/1".
		m_LabelPage.text = string.Format("{0}/{1}", m_Page + 1, ((m_StockUnits.Count - 1) / UnitNumParPage) + 1);
		m_LabelUnitNum.text = string.Format("{0}", m_StockUnits.Count);

		this.m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = IsValidUnits();

		// The left arrow shows from page 1 onward and bobs 10 pixels in a two-second loop.
		if (0 < m_Page) {
			m_ButtonArrowL.gameObject.SetActive(true);
			Vector3[] movePath   = new Vector3[2];
			movePath[0] = new Vector3(10.0f, 0.0f);
			movePath[1] = new Vector3(0.0f, 0.0f);
			iTween.MoveTo(m_ButtonArrowL.gameObject, iTween.Hash(
				"path", movePath,
				"islocal", true,
				"time", 2.0f,
				"easetype", iTween.EaseType.linear,
				"looptype", iTween.LoopType.loop)
				);
		} else {
			m_ButtonArrowL.gameObject.SetActive(false);
		}
		// The right arrow shows only when units remain past this page. With 31 units, page 1
		// passes because 31>30, but page 2 fails because 31 is not greater than 45.
		if (m_StockUnits.Count > (m_Page + 1) * UnitNumParPage) {
			m_ButtonArrowR.gameObject.SetActive(true);
			Vector3[] movePath   = new Vector3[2];
			movePath[0] = new Vector3(-10.0f, 0.0f);
			movePath[1] = new Vector3(0.0f, 0.0f);
			iTween.MoveTo(m_ButtonArrowR.gameObject, iTween.Hash(
				"path", movePath,
				"islocal", true,
				"time", 2.0f,
				"easetype", iTween.EaseType.linear,
				"looptype", iTween.LoopType.loop)
				);
		} else {
			m_ButtonArrowR.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// With the four-element array, this is true whenever there are at least four slot items,
	/// whatever is selected. Subclasses can tighten it.
	/// </summary>
	protected virtual bool IsValidUnits() {
		return 0 < m_SelectUnits.Length && m_SlotItems.Count >= m_SelectUnits.Length;
	}

	/// <summary>
	/// For each slot, either hides the unit view and shows its empty placeholder, or shows the unit
	/// view and opens its list item. It then sets the deck arrows from the saved deck number.
	/// </summary>
	protected virtual void UpdateSelectItems()
	{
		foreach (var v in m_SlotUnits.Select((v, i) => new { v, i })) {
			if (null == m_SelectUnits[v.i]) {
				v.v.gameObject.SetActive(false);
				if (v.i < m_SelectEmptyItems.Count) {
					m_SelectEmptyItems[v.i].gameObject.SetActive(true);
				}
				UI_UnitListItem ui = m_SelectUnitListItems[v.i];
				if (null != ui) {
					ui.gameObject.SetActive(false);
				}
			} else {
				v.v.gameObject.SetActive(true);
				if (v.i < m_SelectEmptyItems.Count) {
					m_SelectEmptyItems[v.i].gameObject.SetActive(false);
				}
				UnitModel.Param unit = m_SelectUnits[v.i];
				UI_UnitListItem ui = m_SelectUnitListItems[v.i];
				ui.gameObject.SetActive(true);
				ui.Open(unit, this.SelectItemShowType, false);
				ui.m_OnRelease = OnRelease;
				ui.m_OnDragOut = OnDragOut;
				ui.m_OnPress = OnPress;
			}
		}

		// デッキフレーム移動はデッキを持っていない場合は表示しない
		if (null != m_ButtonUnitArrowL) {
			// The left deck arrow appears when a lower deck exists, and the right deck arrow
			// appears when deckNo+1 is still a valid deck.
			if (0 < GlobalDataManager.I.m_CommonSaveData.deckNo) {
				m_ButtonUnitArrowL.gameObject.SetActive(true);
				Vector3[] movePath   = new Vector3[2];
				movePath[0] = new Vector3(10.0f, 0.0f);
				movePath[1] = new Vector3(0.0f, 0.0f);
				iTween.MoveTo(m_ButtonUnitArrowL.gameObject, iTween.Hash(
					"path", movePath,
					"islocal", true,
					"time", 2.0f,
					"easetype", iTween.EaseType.linear,
					"looptype", iTween.LoopType.loop)
					);
			} else {
				m_ButtonUnitArrowL.gameObject.SetActive(false);
			}
		}
		if (null != m_ButtonUnitArrowR) {
			if (GlobalDataManager.I.m_Player.decks.Count > GlobalDataManager.I.m_CommonSaveData.deckNo + 1) {
				m_ButtonUnitArrowR.gameObject.SetActive(true);
				Vector3[] movePath   = new Vector3[2];
				movePath[0] = new Vector3(10.0f, 0.0f);
				movePath[1] = new Vector3(0.0f, 0.0f);
				iTween.MoveTo(m_ButtonUnitArrowR.gameObject, iTween.Hash(
					"path", movePath,
					"islocal", true,
					"time", 2.0f,
					"easetype", iTween.EaseType.linear,
					"looptype", iTween.LoopType.loop)
					);
			} else {
				m_ButtonUnitArrowR.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Reloads models for the current slots and snaps each holder to its slot position before
	/// running onComplete. Callers that animate entry reposition the holders inside onComplete.
	/// </summary>
	protected void UpdateCharacter(Action onComplete = null) {
		LoadAsyncCharacter(m_SelectUnits, () => {
			for (int i = 0; i < m_SelectUnits.Length; ++i) {
				CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
				if (null != info) {
					info.m_CharacterParent.transform.localPosition = GetDeckCharaPos(i);
				}
			}

			if (null != onComplete) {
				onComplete();
			}
		});
	}

	/// <summary>
	/// Base version accepts every item. Overrides return an Error code, which also greys out stock
	/// items in UpdateStockItems.
	/// </summary>
	protected virtual Error IsSelectableItem(UI_UnitListItem item)
	{
		return Error.None;
	}

	protected virtual bool IsBasedUnitItem(UI_UnitListItem item)
	{
		return (null != m_BaseUnit && m_BaseUnit == item.m_Unit);
	}

	/// <summary>
	/// Matches by UeId rather than by reference, so a different Param object for the same unit
	/// still counts as selected.
	/// </summary>
	protected virtual bool IsSelectedUnitItem(UI_UnitListItem item)
	{
		if (null == item) {
			return false;
		}
		int index = Array.FindIndex(m_SelectUnits, (o) =>
		{
			return o != null && o.UeId == item.m_Unit.UeId;
		});
		return (index >= 0);
	}

	/// <summary>
	/// Scans every deck's hand, not only the current one, comparing by ueId.
	/// </summary>
	protected virtual bool IsSettingHandUnitItem(UI_UnitListItem item)
	{
		foreach (var hand in GlobalDataManager.I.m_Player.decks) {
			foreach (var hu in hand.HandUnits) {
				if (item.m_Unit.ueId == hu.ueId) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true when a dialog was shown. Error.None shows nothing, and codes without their own
	/// message, such as IsItemCard, fall through to the generic message.
	/// </summary>
	protected virtual bool ShowErrorDialog(Error error)
	{
		switch (error) {
		default:
			UIManager.I.CommonUI.OpenLineDialog("このキャラクターは選択できません", null);break;
		case Error.SettingHandUnit: UIManager.I.CommonUI.OpenLineDialog("デッキ編成されているキャラクターは選択できません", null);break;
		case Error.AlreadyBased:
		case Error.AlreadySelected: UIManager.I.CommonUI.OpenLineDialog("既に選択されています", null);break;
		case Error.NumLimitOver:UIManager.I.CommonUI.OpenLineDialog("これ以上選択できません", null);break;
		case Error.TutorialLeaderChange: UIManager.I.CommonUI.OpenLineDialog("現在、この操作は行えません", null);break;
		case Error.None:        return false;
		}
		return true;
	}

	protected void OnPress(UI_UnitListItem item)
	{
		m_DraggingUnit = item;
	}

	protected void OnLongPress(UI_UnitListItem item)
	{
	}

	/// <summary>
	/// Only the pressed item, leaving its bounds for the first time in a gesture, reacts. A mostly
	/// vertical movement (dy over 20 with |dx| under 160) removes the unit from its slot. Otherwise
	/// the dummy starts following the finger.
	/// </summary>
	protected void OnDragOut(UI_UnitListItem item)
	{
		bool bDragging = (m_DraggingUnit == item) && (null == m_OnDragging);
		if (!bDragging) {
			return;
		}

		Vector2 diff = m_SwipStartPos - m_SwipEndPos;

		if (20 < diff.y && 160 > Math.Abs(diff.x)) {
			RemoveSelectUnit(item, (ret) => { });
			return;
		}
		m_OnDragging = RepositionDummyItem;
	}

	protected void OnDragging(DragInfo info)
	{
		if (null != m_OnDragging) {
			m_OnDragging(info);
		}
	}

	/// <summary>
	/// Distinguishes a drag-drop from a tap, then always clears the drag state so the next press
	/// starts clean.
	/// </summary>
	protected void OnRelease(bool isDragged, UI_UnitListItem item)
	{
		if (isDragged) {
			OnDrop(item);
		} else {
			OnClickItem(item);
		}
		m_DraggingUnit = null;
		m_OnDragging = null;
	}

	/// <summary>
	/// Raycasts from the dummy's screen position to find the drop target, then parks the dummy
	/// off-screen at (1024,1024) whether or not anything was hit.
	/// </summary>
	protected void OnDrop(UI_UnitListItem item)
	{
		Vector3 pos = m_UnitListItemDummy.transform.position;
		Vector3 p = UIManager.I.UICamera.camera.WorldToScreenPoint(pos);
		Ray ray = UIManager.I.UICamera.camera.ScreenPointToRay(p);
		int mask = UIManager.I.UICamera.camera.cullingMask & UIManager.I.UICamera.eventReceiverMask;
		float dist = (UIManager.I.UICamera.rangeDistance > 0f) ? UIManager.I.UICamera.rangeDistance : UIManager.I.UICamera.camera.farClipPlane - UIManager.I.UICamera.camera.nearClipPlane;
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, dist, mask)) {
			GameObject gameObject = hit.collider.gameObject;
			OnDropItem(item, gameObject);
		}
		m_UnitListItemDummy.transform.localPosition = new Vector3(1024f, 1024f);
	}

	/// <summary>
	/// Re-enables each slot's model and reattaches and replays its animation before showing this
	/// screen. HideObjects reverses this order.
	/// </summary>
	protected void ShowObjects()
	{
		for (int i = 0; i < m_SelectUnits.Length; ++i) {
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null) {
				info.m_CharacterParent.gameObject.SetActive(true);
				CharacterManager.I.AttachPlayerAnimation(info.m_Character.gameObject, info.m_Character, 1);
				info.m_Character.PlayCurrentMotion();
			}
		}
		this.gameObject.SetActive(true);
	}

	protected void HideObjects()
	{
		this.gameObject.SetActive(false);
		for (int i = 0; i < m_SelectUnits.Length; ++i) {
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null) {
				Debug.LogWarning(info.m_Character.currentAnimationName);
				info.m_CharacterParent.gameObject.SetActive(false);
			}
		}
	}

	protected void ShowDetailUnit(UI_UnitListItem item)
	{
		OutGameManager.I.Menu.OpenUnitDetail(item.m_Unit, null);
	}

	protected void ShowEnhanceUnit(UI_UnitListItem item)
	{
		// Spawns the enhance tree below the screen and destroys it through its own close callback.
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree")) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(0.0f, -1500, 0);
		UI_UnitEnhanceTree tree = obj.GetComponent<UI_UnitEnhanceTree>();
		tree.m_OnClose = () =>
		{
			Destroy(tree.gameObject);
		};
	}

	/// <summary>
	/// Converts the drag's screen position through the UI camera so the dummy sits under the
	/// finger.
	/// </summary>
	protected void RepositionDummyItem(DragInfo info)
	{
		Vector3 pos = UIManager.I.UICamera.camera.ScreenToWorldPoint(info.pos);
		m_UnitListItemDummy.transform.position = pos;
	}

	/// <summary>
	/// Button objects report their GameObject, and their names select the action in OnButtonEvent.
	/// </summary>
	void OnButton(GameObject buttonObj) {
		OnButtonEvent(buttonObj.name);
	}

	public virtual void OnButtonEvent(string message) {
		switch (message) { 
		case "Button Decide": Close(true); break;
		case "Button Cancel": Close(false); break;
		case "Button Arrow L": Open(m_Page - 1); break;
		case "Button Arrow R": Open(m_Page + 1); break;
		case "Button Unit Arrow L": ChangeDeck(GlobalDataManager.I.m_CommonSaveData.deckNo - 1); break;
		case "Button Unit Arrow R": ChangeDeck(GlobalDataManager.I.m_CommonSaveData.deckNo + 1); break;
		case "Button Rotation":
		{
			// Opens the sort dialog with the current settings. On confirm, it hides the dialog,
			// stores the new key and order, and rebuilds the stock, slots and characters.
			m_UnitSortList.gameObject.SetActive(true);
			m_UnitSortList.Open(this.SortType, this.SortOrder, (ConfigModel.Param.SortType type, ConfigModel.Param.SortOrder order) => {		
					m_UnitSortList.gameObject.SetActive(false);
					this.SortType = type;
					this.SortOrder = order;
					UpdateStockItems(true);
					UpdateSelectItems();
					UpdateCharacter();
			});
		}
			break;
		}
	}

	protected virtual void OnClickItem(UI_UnitListItem item)
	{
		ShowDetailUnit(item);
	}

	/// <summary>
	/// Returns at once when the touch began on an object whose name contains "UI_UnitListItem".
	/// Otherwise, a drop on EmptyN sets slot N, a drop on the stock window removes the unit, and a
	/// drop on a slot's list item exchanges the two units.
	/// </summary>
	protected virtual void OnDropItem(UI_UnitListItem item, GameObject target)
	{
		if (null != m_StartDraggingObject && m_StartDraggingObject.name.Contains("UI_UnitListItem")) {
			// 左側のカードを左側に移動しようとしている場合にはスルーで終了する
			return;
		}
		if (target.name == "Empty0") {
			Error ret = SetSelectUnit(0, item);
			ShowErrorDialog(ret);
		}
		else if (target.name == "Empty1") {
			Error ret = SetSelectUnit(1, item);
			ShowErrorDialog(ret);
		}
		else if (target.name == "Empty2") {
			Error ret = SetSelectUnit(2, item);
			ShowErrorDialog(ret);
		}
		else if (target.name == "Empty3") {
			Error ret = SetSelectUnit(3, item);
			ShowErrorDialog(ret);
		}
		else if (target.name == "StockUnitWindow") {
			RemoveSelectUnit(item, (ret) => { });
		}
		else if (null != m_StartDraggingObject) {
			var objs = m_SelectUnitListItems.Where((i) => { return i.gameObject == target; });
			UI_UnitListItem dst = objs.FirstOrDefault();
			if (dst != null) {
				Error ret = ExchangeSelectUnit(item, dst);
				ShowErrorDialog(ret);
			}
		}
	}

	/// <summary>
	/// Packs the filled slots to the front in their existing order, so [A,null,B,null] becomes
	/// [A,B,null,null].
	/// </summary>
	protected void SortSelectUnit() {
		List<UnitModel.Param> units = new List<UnitModel.Param>();
		for (int i = 0; i < m_SelectUnits.Length; ++i) {
			if (m_SelectUnits[i] != null) {
				units.Add(m_SelectUnits[i]);
			}
			m_SelectUnits[i] = null;
		}
		foreach (var iter in units.Select((v,i) => new {v,i})) {
			m_SelectUnits[iter.i] = iter.v;
		}
	}

	/// <summary>
	/// Checks selectability, then duplicates, before writing. Because packing follows, a drop on
	/// Empty3 with only slot 0 filled ends up at index 1. The appear voice loads and plays only
	/// after the models finish loading.
	/// </summary>
	protected virtual Error SetSelectUnit(int index, UI_UnitListItem item)
	{
		{
			Error ret = IsSelectableItem(item);
			if (Error.None != ret) {
				return ret;
			}
		}
		
		if (IsSelectedUnitItem(item)) {
			return Error.AlreadySelected;
		}
		m_SelectUnits[index] = item.m_Unit;
		SortSelectUnit();

		UpdateStockItems(false);
		UpdateSelectItems();
		UpdateCharacter(() =>
		{
			base.StartCoroutine(SoundManager.I.LoadAsyncVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear, (a) =>
			{
				SoundManager.I.PlayVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear);
			}));
		});
		SoundManager.I.Play(SoundManager.SE.set);

		if (m_OnSetSelectUnit != null) {
			m_OnSetSelectUnit(item);
		}
		return Error.None;
	}

	/// <summary>
	/// A null item reports false through onComplete without touching the slots. A found unit is
	/// cleared and the slots are packed before the animated refresh starts.
	/// </summary>
	protected virtual void RemoveSelectUnit(UI_UnitListItem item, Action<bool> onComplete) {
		if (null == item) {
			if (null != onComplete) {
				onComplete(false);
			}
			return;
		}
		int index = Array.FindIndex(m_SelectUnits, (o) =>
			{
				return o != null && o.UeId == item.m_Unit.UeId;
			});
		if (index <= 0) {
			if (null != onComplete) {
				onComplete(false);
			}
			return;
		}

		m_SelectUnits[index] = null;
		SortSelectUnit();

		StartCoroutine(RemoveSelectUnitAction(item, onComplete));
	}

	/// <summary>
	/// Waits 0.2 seconds only if the item started its change animation, then refreshes everything
	/// and reports success.
	/// </summary>
	protected IEnumerator RemoveSelectUnitAction(UI_UnitListItem item, Action<bool> onComplete) {
		if (item.PlayChangUnitActing(0.2f)) {
			yield return new WaitForSeconds(0.2f);
		}

		UpdateStockItems(false);
		UpdateSelectItems();
		UpdateCharacter();
		
		SoundManager.I.Play(SoundManager.SE.off);
		
		if (null != onComplete) {
			onComplete(true);
		}
	}

	/// <summary>
	/// The destination must already be in a slot. A source from stock replaces it, while a source
	/// already in a slot swaps with it. Given [A,B,C,null], dropping stock D on B gives
	/// [A,D,C,null], and dropping C on A gives [C,B,A,null]. Slot 0 can be replaced only when the
	/// tutorial allows a leader change.
	/// </summary>
	protected virtual Error ExchangeSelectUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
		if (null == src || null == dst) {
			return Error.Unknown;
		}
		int srcIndex = Array.FindIndex(m_SelectUnits, (o) =>
		{
			return o != null && o.UeId == src.m_Unit.UeId;
		});
		int index = Array.FindIndex(m_SelectUnits, (o) =>
		{
			return o != null && o.UeId == dst.m_Unit.UeId;
		});
		
		if (index < 0) {
			return Error.Unknown;
		}
		if (index == 0 && GlobalDataManager.I.m_Tutorial.IsEnableInnLeaderChange() == false) {
			return Error.TutorialLeaderChange;
		}

		UnitModel.Param temp = m_SelectUnits[index];
		m_SelectUnits[index] = src.m_Unit;
		if (srcIndex >= 0) {
			m_SelectUnits[srcIndex] = temp;
		}

		UpdateStockItems(false);
		UpdateSelectItems();
		UpdateCharacter(() =>
		{
			base.StartCoroutine(SoundManager.I.LoadAsyncVoice(dst.m_Unit.Card.cardId, SoundManager.VoiceType.Appear, (a) =>
			{
				SoundManager.I.PlayVoice(dst.m_Unit.Card.cardId, SoundManager.VoiceType.Appear);
			}));
		});
		SoundManager.I.Play(SoundManager.SE.set);

		return Error.None;
	}

	public enum Error : int
	{
		None,
		IsItemCard,
		IsRune,
		IsImmportant,
		AlreadyBased,
		AlreadySelected,
		SettingHandUnit,
		NumLimitOver,
		TutorialLeaderChange,
		Unknown,
	}

	/// <summary>
	/// Sort settings read and written only through these properties. The show types for both item
	/// lists are derived from SortType.
	/// </summary>
	protected virtual ConfigModel.Param.SortType SortType { get; set; }
	protected virtual ConfigModel.Param.SortOrder SortOrder { get; set; }
	protected virtual UI_UnitListItem.ParamShowType StockItemShowType { get { return UI_UnitListItem.SortTypeToShowType(this.SortType); } }
	protected virtual UI_UnitListItem.ParamShowType SelectItemShowType { get { return UI_UnitListItem.SortTypeToShowType(this.SortType); } }

	/// <summary>
	/// Synchronously reconciles each holder with units[i]. A holder with the same UeId and model
	/// path keeps its model and refreshes its parameters. A changed unit or model path destroys the
	/// model and records the new unit. A null entry empties the holder. Indices past the holder
	/// count are skipped. Missing models are then spawned asynchronously.
	/// </summary>
	public void LoadAsyncCharacter (UnitModel.Param[] units, Action onComplete = null)
	{
		for (int i = 0; i < units.Length; ++i) {
			if (i >= m_CharacterInfos.Count) {
				continue;
			}
			CharacterInfo info = m_CharacterInfos[i];
			if (units [i] != null) {
				UnitModel.Param unit = units [i];
				string modelPath = unit.Card.GetModelPath();
				if (info.m_Unit == null || info.m_Unit.UeId != unit.UeId || info.m_ModelPath != modelPath) {
					if (info.m_Character != null) {
						Destroy (info.m_Character.gameObject);
						info.m_Character = null;
					}
					info.m_Unit = unit;
					info.m_ModelPath = modelPath;
				} else if (info.m_Character != null) {
					info.m_Character.SetupParameterFromUnitModel(unit);
				}
			} else {
				if (info.m_Character != null) {
					Destroy(info.m_Character.gameObject);
					info.m_Character = null;
				}
				info.m_Unit = null;
				info.m_ModelPath = string.Empty;
			}
		}
		StartCoroutine(LoadAsyncCharacter_Impl(units, onComplete));
	}

	/// <summary>
	/// Loads resources for every non-null unit. It then spawns a model for each holder that has a
	/// unit but no model, parents and scales it, and adds a small trigger capsule. Three
	/// end-of-frame waits pass before onComplete runs.
	/// </summary>
	private IEnumerator LoadAsyncCharacter_Impl (UnitModel.Param[] units, Action onComplete)
	{
		List<UnitModel.Param> loadUnits = new List<UnitModel.Param> ();
		for (int i = 0; i < units.Length; ++i) {
			if (units [i] != null) {
				loadUnits.Add (units [i]);
			}
		}
		yield return StartCoroutine (CharacterManager.I.LoadUnits (loadUnits));

		for (int i = 0; i < m_CharacterInfos.Count; ++i) {
			CharacterInfo info = m_CharacterInfos [i];
			UnitModel.Param unit = info.m_Unit;
			if (info.m_Character == null && unit != null) {
				Player player = CharacterManager.I.PopOutGameCharacter (unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer ("Player"));
				info.m_Character = player;
				player.transform.parent = info.m_CharacterParent.transform;
				player.transform.localPosition = Vector3.zero;
				player.transform.localRotation = Quaternion.identity;
				player.transform.localScale = Vector3.one * GetPlayerScale();
				CapsuleCollider cc = player.gameObject.AddComponent<CapsuleCollider> ();
				cc.isTrigger = true;
				cc.height = 1.0f;
				cc.radius = 0.2f;
				cc.center = new Vector3 (0, 0.5f, 0);
			}
		}

		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		if (onComplete != null) {
			onComplete ();
		}
	}

	/// <summary>
	/// Tweens the holder to pos under the tween name "walk". The character plays a run animation at
	/// the start and turns to face each frame's movement. At the end it faces angle 0, returns to
	/// idle and is snapped exactly onto pos.
	/// </summary>
	private void WalkCharacter(CharacterInfo info, Vector3 pos, float time = 0.0f) {
		if (info == null) {
			return;
		}
		
		var gameObject = info.m_CharacterParent;
		var oldPosition = gameObject.transform.localPosition;
		
		Action onStart = () => {
			if (info.m_Character != null) {
				Motion.CrossFadeRun(info.m_Character.animation, info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, ref info.m_Character.currentAnimationName);
			}
		};
		Action onUpdate = () => {
			Vector3 vec = gameObject.transform.localPosition - oldPosition;
			if (vec.sqrMagnitude <= 0.0f) return;
			
			// ★カメラによって方向異なる
			var rad_y = Mathf.Atan2(vec.z, vec.x) * Mathf.Rad2Deg;
			var angle_y = rad_y - 90.0f;
			
			if (info.m_Character != null) {
				info.m_Character.TargetRotate = Quaternion.AngleAxis(angle_y, Vector3.down);
			}
			
			oldPosition = gameObject.transform.localPosition;			
		};
		Action onComplete = () => {
			// 移動終了後にキャラクターを戻す
			int angle = 0;
			if (info.m_Character != null) {
				info.m_Character.TargetRotate = Quaternion.AngleAxis(angle, Vector3.down);
				Motion.CrossFadeIdleForInn(0, info.m_Character.animation, info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, ref info.m_Character.currentAnimationName);
			}
			gameObject.transform.localPosition = pos;
		};

		iTween.MoveTo (gameObject.gameObject, iTween.Hash (
			"name", "walk",
			"position", pos,
			"time", time,
			"islocal", true,
			"movetopath", false,
			"easetype", iTween.EaseType.linear,
			"onstart", onStart,
			"onupdate", onUpdate,
			"oncomplete", onComplete
			));
	}

	/// <summary>
	/// Finds the holder showing the unit in a slot by UeId, since holder order need not follow slot
	/// order. It returns null for out-of-range or empty slots and when no holder matches.
	/// </summary>
	private CharacterInfo GetCharacterInfoByPlacementIndex(int placementIndex)
	{
		if (placementIndex >= m_SelectUnits.Length)
		{
			return null;
		}

		if (m_SelectUnits[placementIndex] == null)
		{
			return null;
		}

		foreach (CharacterInfo characterInfo in m_CharacterInfos)
		{
			if (characterInfo == null)
			{
				continue;
			}

			if (characterInfo.m_Unit == null)
			{
				continue;
			}

			if (characterInfo.m_Unit.UeId == m_SelectUnits[placementIndex].UeId)
			{
				return characterInfo;
			}
		}
		return null;
	}
}
