/*
 * Fills a weapon detail panel from one weapon record in either enhance or evolve mode, and decides
 * whether the player may confirm. Assigning m_Weapon is the single entry point. Its setter writes
 * the name, level and rarity stars, and in enhance mode the before and after stat labels. It then
 * checks gold and material costs against the player's stock, sets the three enough flags, shows
 * either the OK or the disabled OK button, and starts the async model loads. m_Type and
 * mNextLevelData are read once inside that setter, so they must be set before m_Weapon. Open
 * slides the info panel and model parents in with iTween, Update spins the model parents every
 * frame, and clicks are forwarded through m_OnButton.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_WeaponDetail : MonoBehaviour
{
    #region DefineClass
    /// <summary>
    /// One material cost slot, made of an icon, the required and owned counts, a shortage overlay
    /// and two warning colour tweens.
    /// </summary>
    [Serializable]
    public class ViewCostItem
    {
        public GameObject m_ObjRoot;
		public UITexture m_TextureImage;
		public UILabel m_LabelNum;
        public UISprite m_spriteOverlay;
		public UILabel m_LabelNumOwn;
        public TweenColor m_TweenColorTitle;
        public TweenColor m_TweenColorNum;

		/// <summary>
		/// Starts an async icon load, looks up the owned quantity in the player's stock by item id,
		/// writes both counts, and turns on the overlay and warning tweens when the player is
		/// short. Returns owned &gt;= required; for example, owning 3 against a need of 5 returns
		/// false and shows the overlay. The caller uses a false result to disable the OK button.
		/// </summary>
		public bool UpdateView(ItemModel.Param cost, UnityEngine.Object owner)
		{
			// The icon is cleared and hidden before loading so the previous item's picture is not
			// shown while the new one loads. The callback checks m_TextureImage for null because
			// it runs later, when the widget may already be destroyed.
			Action ActRecovery = () =>
			{
				m_TextureImage.mainTexture = null;
				m_TextureImage.gameObject.SetActive( false );
				Singleton<ResourceManager>.I.LoadAsyncRequest( cost.GetImagePath(), owner, (asset) => {
                        if (m_TextureImage != null)
                        {
						m_TextureImage.mainTexture = asset.asset as Texture2D;
						m_TextureImage.gameObject.SetActive( true );
					}
				});
			};
			ActRecovery();
			// Find takes the first stock entry with a matching iId; if there is no entry, the
			// owned count is treated as 0.
			ItemModel.Param own = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( (ItemModel.Param i) => { return ( i.iId == cost.iId ); } );
			int numOwn = ( own != null ? own.num : 0 );

			// The "#,0" format groups thousands, so 12345 is shown as 12,345 and zero is shown as
			// 0.
			m_LabelNum.text = string.Format( "{0:#,0}",  cost.num );
			m_LabelNumOwn.text = string.Format( "{0:#,0}",  numOwn );
			bool enough = ( numOwn >= cost.num );
            m_TweenColorNum.enabled = !enough;
            m_TweenColorTitle.enabled = !enough;
            m_spriteOverlay.gameObject.SetActive(!enough);

            return enough;
		}		      
    }
    #endregion

    /// <summary>
    /// Selects the level rule: Enhance needs the level below levelMax, while Evolve needs the level
    /// to have reached levelMax.
    /// </summary>
    public enum Type
    {
        Enhance,
        Evolve,
    }
    /// <summary>
    /// Read by the m_Weapon setter, LoadWeaponObject, Open and Update, so it must be set before a
    /// weapon is assigned.
    /// </summary>
    public Type m_Type { get; set; }

    /// <summary>
    /// The position, scale and rotation tables are all indexed by (int)WeaponType - 1, so weapon
    /// type 1 uses the first entry. Each table has six entries, and the same pose is applied to
    /// both the current and the evolved model.
    /// </summary>
    private static Vector3[] WeaponPositionTable = new Vector3[]{
		new Vector3( -80, -40, 0 ),
		new Vector3( 0, 0, 0 ),
		new Vector3( -30, 20, 0 ),
		new Vector3( -110, -20, 0 ),
		new Vector3( 0, 0, 0 ),
		new Vector3( 0, 0, 0 )
	};
    private static Vector3[] WeaponScaleTable = new Vector3[]{
		new Vector3( 400, 400, 400 ),
		new Vector3( 800, 800, 800 ),
		new Vector3( 250, 250, 250 ),
		new Vector3( 250, 250, 250 ),
		new Vector3( 440, 440, 440 ),
		new Vector3( 400, 400, 400 )
	};
    private static Quaternion[] WeaponRotationTable = new Quaternion[]
		{
			Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis( 60.0f, Vector3.up ),
			Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis( -90.0f, Vector3.up ),
			Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(   60.0f, Vector3.up ),
			Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(  50.0f, Vector3.up ),
			Quaternion.AngleAxis( 90.0f, Vector3.right) * Quaternion.AngleAxis( 120.0f, Vector3.up ),
			Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(   40.0f, Vector3.up ),
		};
	[SerializeField] private GameObject  m_WeaponObjectParent;
	[SerializeField] private GameObject  m_WeaponEvolveObjectParent;
    [SerializeField] private GameObject  m_PlaceInfo;
    [SerializeField] private UIButton    m_ButtonOK;
    [SerializeField] private UIButton    m_ButtonOKDisable;
    [SerializeField] private UIButton    m_ButtonBack;
    [SerializeField] private UILabel     m_LabelName;
    [SerializeField] private UILabel     m_LabelLevel;
    [SerializeField] private UILabel     m_LabelLevelAfter;
    [SerializeField] private UILabel     m_LabelEvolutionName;
    [SerializeField] private UILabel     m_LabelEVolutionLevel;
    [SerializeField] private UILabel     m_LabelAtk;
    [SerializeField] private UILabel     m_LabelDef;
    [SerializeField] private UILabel     m_LabelHit;
    [SerializeField] private UILabel     m_LabelAgi;
    [SerializeField] private UILabel     m_LabelElm;
    [SerializeField] private UILabel     m_LabelBad;
    [SerializeField] private UILabel     m_LabelAtkAfter;
    [SerializeField] private UILabel     m_LabelDefAfter;
    [SerializeField] private UILabel     m_LabelHitAfter;
    [SerializeField] private UILabel     m_LabelAgiAfter;
    [SerializeField] private UILabel     m_LabelElmAfter;
    [SerializeField] private UILabel     m_LabelBadAfter;
    [SerializeField] private UISprite    m_SpriteElm;
    [SerializeField] private UISprite    m_SpriteBad;
    [SerializeField] private UISprite    m_SpriteElmName;
    [SerializeField] private UISprite    m_SpriteBadName;
	[SerializeField] private UILabel	 m_LabelCostGold;
    [SerializeField] private UILabel     m_LabelOwnsGold;
	[SerializeField] private UILabel	 m_LabelCostItemNothing;
    [SerializeField] private Color       m_ColorDefault;
    [SerializeField] private Color       m_ColorImprove;
    [SerializeField] private TweenColor  m_TweenWarnCost;
    [SerializeField] private TweenColor  m_TweenWarnLevel;
    [SerializeField] private List<UISprite> m_SpriteRarity;
    [SerializeField] private List<UISprite> m_SpriteRarityEvolution;
    [SerializeField] private List<ViewCostItem> m_ViewCostItems;

	/// <summary>
	/// Called with this panel and true for either OK button, or false for Back; when it is null,
	/// clicks are ignored.
	/// </summary>
	public System.Action<UI_WeaponDetail,bool> m_OnButton;
    /// <summary>
    /// The enough flags are written only by the m_Weapon setter. All start false, so mEnoughCost
    /// reports false until a weapon is assigned.
    /// </summary>
    private bool _m_EnoughLevel = false;
    public bool      mEnoughLevel   { get { return _m_EnoughLevel; } }
    private bool _m_EnoughMaterial = false;
    public bool      mEnoughMaterial   { get { return _m_EnoughMaterial; } }
    private bool _m_EnoughGold = false;
    public bool      mEnoughGold       { get { return _m_EnoughGold; } }
    private bool _m_HasEvolution = false;
    public bool      mHasEvolution     { get { return _m_HasEvolution; } }
    /// <summary>
    /// True only when the gold, level and material checks all passed on the last assignment.
    /// </summary>
    public bool      mEnoughCost       { get { return _m_EnoughGold && _m_EnoughLevel && _m_EnoughMaterial; } }
	/// <summary>
	/// Next-level stats used for the enhance preview. When null, each after label keeps the current
	/// value in the default colour.
	/// </summary>
	public DeckGetCompoWeaponDataModel.Param mNextLevelData;
    private WeaponModel.Param    _m_Weapon = null;
    public WeaponModel.Param     m_Weapon
    {
        get
        {
            return _m_Weapon;
        }
        // The local enable starts true and is cleared by any failed check (level, evolution
        // target, gold, material). At the end it decides which OK button is visible.
        set
        {
            _m_Weapon = value;
			bool enable = true;
			// Example: level 10 of 20 passes in enhance mode but fails in evolve mode, which needs
			// level 20 of 20.
			bool enableLevel = (m_Type == Type.Enhance) ? _m_Weapon.level < _m_Weapon.levelMax : _m_Weapon.level >= _m_Weapon.levelMax;
			m_LabelName.text = _m_Weapon.name;
			string sPlus = string.Empty;
			m_TweenWarnLevel.enabled = !enableLevel;
            if (m_Type == Type.Enhance)
            {
				m_LabelLevel.text = string.Format( "Lv {0}", _m_Weapon.level );
			}
			else
            {
				m_LabelLevel.text = sPlus + string.Format( "Lv {0}/{1}", _m_Weapon.level, _m_Weapon.levelMax );
            }
            // Every star sprite gets the same sprite name, and only the first rarity of them are
            // active; rarity 3 with five sprites shows three stars.
            foreach ( var item in m_SpriteRarity.Select((UISprite v, int i) => new { v = v, i = i }) )
            {
                item.v.spriteName = _m_Weapon.GetRarityStarSpriteName(false);
                item.v.gameObject.SetActive(item.i < _m_Weapon.rarity);
            }
            // An evolve id greater than 0 means an evolution target exists. Without one, a fixed
            // red message and a "-" level are shown and confirming is disabled.
            if (m_Type == Type.Evolve)
            {
                _m_HasEvolution = ( _m_Weapon.evolve > 0 );
                if (_m_HasEvolution)
                {
                    m_LabelEvolutionName.text = _m_Weapon.evolveName;
                    m_LabelEvolutionName.color = m_ColorDefault;
                    m_LabelEVolutionLevel.color = m_ColorDefault;
                    // The evolved weapon is previewed at level 1 out of the current weapon's
                    // levelMax.
                    m_LabelEVolutionLevel.text = sPlus + string.Format( "Lv {0}/{1}", 1, _m_Weapon.levelMax );
                }
                else
                {
                    m_LabelEvolutionName.text = "これ以上進化できません";
                    m_LabelEvolutionName.color = Color.red;
                    m_LabelEVolutionLevel.text = "-";
                    m_LabelEVolutionLevel.color = Color.red;
                    enable = false;
                }
            }
            if ( !enableLevel ) enable = false;
            _m_EnoughLevel = enableLevel;
			
			if (m_Type == Type.Enhance) {
				string sPlus2 = string.Empty;
				string sSpace = "        ";
				m_LabelLevelAfter.text = _m_Weapon.level.ToString();
				m_LabelLevelAfter.color = m_ColorDefault;

				// The chained assignments put the same text into the current and after labels, and
				// the after labels are overwritten below only when next-level data exists.
				m_LabelAtkAfter.text = m_LabelAtk.text = _m_Weapon.atk.ToString("#,0");
				m_LabelDefAfter.text = m_LabelDef.text = _m_Weapon.def.ToString("#,0");
				m_LabelHitAfter.text = m_LabelHit.text = _m_Weapon.hit.ToString("#,0");
				m_LabelAgiAfter.text = m_LabelAgi.text = _m_Weapon.agi.ToString("#,0");
				m_LabelElmAfter.text = m_LabelElm.text = _m_Weapon.elemAtk.ToString("#,0");
				m_LabelBadAfter.text = m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv );
				// An after value takes the improve colour only when it is strictly greater: attack
				// 100 to 120 is highlighted, while 100 to 100 stays default. The element and
				// bad-status after labels copy the current text.
				if (mNextLevelData != null) {
					m_LabelLevelAfter.text = mNextLevelData.compoWeapon.level.ToString();
					m_LabelAtkAfter.text = mNextLevelData.compoWeapon.atk.ToString("#,0");
					m_LabelAtkAfter.color = _m_Weapon.atk < mNextLevelData.compoWeapon.atk ? m_ColorImprove : m_ColorDefault;
					m_LabelDefAfter.text = mNextLevelData.compoWeapon.def.ToString("#,0");
					m_LabelDefAfter.color = _m_Weapon.def < mNextLevelData.compoWeapon.def ? m_ColorImprove : m_ColorDefault;
					m_LabelHitAfter.text = mNextLevelData.compoWeapon.hit.ToString("#,0");
					m_LabelHitAfter.color = _m_Weapon.hit < mNextLevelData.compoWeapon.hit ? m_ColorImprove : m_ColorDefault;
					m_LabelAgiAfter.text = mNextLevelData.compoWeapon.agi.ToString("#,0");
					m_LabelAgiAfter.color = _m_Weapon.agi < mNextLevelData.compoWeapon.agi ? m_ColorImprove : m_ColorDefault;
					m_LabelElmAfter.text = m_LabelElm.text;
					m_LabelElmAfter.color = m_ColorDefault;
					m_LabelBadAfter.text = m_LabelBad.text;
					m_LabelBadAfter.color = m_ColorDefault;
				}
				else {
					m_LabelAtkAfter.color = m_ColorDefault;
					m_LabelDefAfter.color = m_ColorDefault;
					m_LabelHitAfter.color = m_ColorDefault;
					m_LabelAgiAfter.color = m_ColorDefault;
					m_LabelElmAfter.color = m_ColorDefault;
					m_LabelBadAfter.color = m_ColorDefault;
				}

				// Without element damage, the current label shows the padded no-damage text, and
				// both the after label and the element icon are hidden.
				if ( m_Weapon.HasElementDamage() ) {
					m_LabelElm.text = sPlus2 + _m_Weapon.elemAtk.ToString("#,0");
					m_SpriteElmName.spriteName = _m_Weapon.GetSpriteElementName();
					m_SpriteElm.gameObject.SetActive(true);
					m_LabelElmAfter.gameObject.SetActive(true);
				}
				else {
					m_LabelElm.text = sSpace + WeaponModel.Param.ElementNoDamageLabel;
					m_LabelElmAfter.gameObject.SetActive(false);
					m_SpriteElm.gameObject.SetActive(false);
				}
				
				// The bad-status rows follow the same pattern, with an icon and a level when
				// present, or the padded status name with the after label hidden.
				if ( m_Weapon.HasBadStatus() ) {
					m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv );
					m_SpriteBadName.spriteName = _m_Weapon.GetSpriteBadStatusName();
					m_SpriteBad.gameObject.SetActive(true);
					m_LabelBadAfter.gameObject.SetActive(true);
				}
				else {
					m_LabelBad.text = sSpace + _m_Weapon.GetBadStatusName();
					m_LabelBadAfter.gameObject.SetActive(false);
					m_SpriteBad.gameObject.SetActive(false);
				}
			}

			// This runs after _m_HasEvolution is set, because that flag decides whether the
			// evolved model is loaded.
			LoadWeaponObject();

            int goldOwn = Singleton<GlobalDataManager>.I.m_Player.status.gold;
            // Enhance charges cMoney and evolve charges eMoney. During the enhance tutorial the
            // cost becomes 0, so the comparison is against zero.
            int goldCost = ( m_Type == Type.Enhance ) ? _m_Weapon.cMoney : _m_Weapon.eMoney;
            if (m_Type == Type.Enhance && Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial()) {
                goldCost = 0;
            }
			bool enoughGold = ( goldOwn >= goldCost );
            m_TweenWarnCost.enabled = false;
            m_LabelCostGold.color = m_ColorDefault;
            // The cost shows "-" when the enhance level rule failed or there is no evolution
            // target, but enoughGold is still applied below. Example: owning 500 against a cost of
            // 800 starts the warning tween and disables confirming.
            if (m_Type == Type.Enhance)
            {
                if (!enableLevel)
                {
                    m_LabelCostGold.text = string.Format("-" );
                    m_LabelOwnsGold.text = string.Format( "{0:#,0}", goldOwn );
                }
                else
                {
                    m_LabelCostGold.text = string.Format("{0:#,0}", goldCost);
                    m_LabelOwnsGold.text = string.Format("{0:#,0}", goldOwn);
                    if (enoughGold)
                    {
                        m_LabelCostGold.color = m_ColorImprove;
                    }
                    else
                    {
                        m_TweenWarnCost.enabled = true;
                    }
                }
            }
            else if (m_Type == Type.Evolve)
            {
                if (mHasEvolution)
                {
                    m_LabelCostGold.text = string.Format("{0:#,0}", goldCost);
                    m_LabelOwnsGold.text = string.Format("{0:#,0}", goldOwn);
                    if (enoughGold)
                    {
                        m_LabelCostGold.color = m_ColorImprove;
                    }
                    else
                    {
                        m_TweenWarnCost.enabled = true;
                    }
                }
                else
                {
                    m_LabelCostGold.text = string.Format("-");
                    m_LabelOwnsGold.text = string.Format("{0:#,0}", goldOwn);
                }
            }
            else
            {
                m_LabelCostGold.text = string.Format( "{0}{1:#,0}", enoughGold ? "[FFFFFF]" : "[FFF600]", goldCost );
                m_LabelOwnsGold.text = string.Format( " / {0:#,0}", goldOwn );
            }
            if ( !enoughGold ) enable = false;
            _m_EnoughGold = enoughGold;
		
			// Enhance uses an empty list, so every slot icon is hidden and _m_EnoughMaterial stays
			// true; evolve uses the weapon's itemCost. Slots past the list's count are hidden, and
			// costs past the slot count are neither shown nor checked.
			List<ItemModel.Param> _itemCost = (m_Type == Type.Enhance) ? new List<ItemModel.Param>(0) : _m_Weapon.itemCost;
			_m_EnoughMaterial = true;
			foreach ( var item in m_ViewCostItems.Select((ViewCostItem v, int i) => new { v = v, i = i }) )
			{
				if ( item.i < _itemCost.Count ) {
					item.v.m_TextureImage.gameObject.SetActive( true );
					ItemModel.Param cost = _itemCost[item.i];
					bool enough = item.v.UpdateView( cost, this );
			
					if ( !enough ) {
						enable = false;
						_m_EnoughMaterial = enough;
					}
				}
				else {
					item.v.m_TextureImage.gameObject.SetActive( false );
				}
			}
            // In evolve mode with no material cost, the nothing-needed label is shown and every
            // slot root is hidden. Otherwise all roots are shown and the unused slots keep their
            // icons hidden.
            if (m_Type == Type.Evolve)
            {
                m_LabelCostItemNothing.gameObject.SetActive((_itemCost.Count <= 0));
                foreach (var item in m_ViewCostItems.Select((ViewCostItem v, int i) => new { v = v, i = i }))
                {
                    GameObject obj = item.v.m_ObjRoot;
                    if (obj != null)
                    {
                        obj.SetActive((_itemCost.Count > 0));
                    }
                }
            }

            // Exactly one of the two OK buttons is active. In evolve mode without a target, the
            // disabled button is forced on.
            m_ButtonOK.gameObject.SetActive( enable );
            m_ButtonOKDisable.gameObject.SetActive( !enable );
            if (m_Type == Type.Evolve)
            {
                if (!mHasEvolution)
                {
                    m_ButtonOK.gameObject.SetActive(false);
                    m_ButtonOKDisable.gameObject.SetActive(true);
                }
            }

            // In the enhance tutorial a pointing finger is attached under the OK button.
            // CreateFinger removes any earlier finger, so reassigning the weapon leaves only one.
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() && m_Type == Type.Enhance) {
                CreateFinger(m_ButtonOK.gameObject);
            }
        }
    }

    /// <summary>
    /// Instantiates the finger prefab from Resources, parents it at the local origin with unit
    /// scale, and keeps it in m_Finger so DestroyFinger can remove it later.
    /// </summary>
    private UI_Finger CreateFinger(GameObject parent)
    {
        DestroyFinger();
        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_Finger = obj.GetComponent<UI_Finger>();

        return m_Finger;
    }

    private void DestroyFinger()
    {
        if (m_Finger != null)
        {
            Destroy(m_Finger.gameObject);
            m_Finger = null;
        }
    }
	
	/// <summary>
	/// Routing depends on the button GameObject names, so renaming those objects stops the
	/// callback. The disabled OK button also reports true, so the receiver has to check the enough
	/// flags itself.
	/// </summary>
	void OnButton (GameObject buttonObj)
	{
		switch (buttonObj.name) {
		case "Button OK Disable":
		case "Button OK":
			Debug.LogWarning("button ok");
			if (m_OnButton != null) {
				m_OnButton(this,true);
			}
			break;
		case "Button Back":
			Debug.LogWarning("button back");
			if (m_OnButton != null) {
				m_OnButton(this,false);
			}
			break;
		}
	}
	

    /// <summary>
    /// These remember which model paths are currently loaded, so reassigning a weapon with the same
    /// model does not reload or recreate it.
    /// </summary>
    private string m_LastPath = string.Empty;
    private string m_LastEvolvePath = string.Empty;
    private UI_Finger m_Finger = null;

    private GameObject m_WeaponObject = null;
	private GameObject m_WeaponEvolveObject = null;
	/// <summary>
	/// Returns early when there is no weapon or no model path. When the path has changed, it
	/// destroys the old instance and then, in the async callback, instantiates the model, parents
	/// it, sets the SystemGUI layer on the whole hierarchy, and applies the table pose. The evolved
	/// model is loaded the same way from the evolve id, but is posed by the current weapon's type.
	/// </summary>
	private void LoadWeaponObject()
    {
        if ( m_Weapon == null ) return;

        var path = WeaponModel.GetModelPath(m_Weapon.weaponId);
        if ( path == null ) return;

        if (m_LastPath != path)
        {
			m_LastPath = path;

			if ( m_WeaponObject != null ) {
				Destroy( m_WeaponObject );
				m_WeaponObject = null;
			}
            StartCoroutine(
				Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) => {
					if ( asset == null ) return;
					
					UnityEngine.Object obj = asset.asset;
					if ( obj == null ) return;

					if ( m_LastPath != path ) return;
					m_WeaponObject = GameObject.Instantiate(obj) as GameObject;
					if ( m_WeaponObject == null ) return;
					
					// If the parent is missing, the fresh instance is destroyed instead of being
					// left unparented.
					if ( m_WeaponObjectParent == null ) {
						Destroy( m_WeaponObject.gameObject );
						return;
					}
					m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
					Util.SetLayerInChildren( m_WeaponObject.transform, "SystemGUI" );
					m_WeaponObject.transform.localPosition = WeaponPositionTable[(int)m_Weapon.WeaponType-1];
					m_WeaponObject.transform.localScale = WeaponScaleTable[(int)m_Weapon.WeaponType-1];
					m_WeaponObject.transform.localRotation = WeaponRotationTable[(int)m_Weapon.WeaponType-1];
				}) );
		}
		if (m_Type == Type.Evolve && _m_HasEvolution) {
            var evolPath = WeaponModel.GetModelPath(m_Weapon.evolve);
            if (m_LastEvolvePath != evolPath) {
                m_LastEvolvePath = evolPath;
                if ( m_WeaponEvolveObject != null ) {
				    Destroy( m_WeaponEvolveObject );
				    m_WeaponEvolveObject = null;
			    }
                StartCoroutine(
				    Singleton<ResourceManager>.I.LoadAsync(evolPath, this, (asset) => {
					    if ( asset == null ) return;
					
					    UnityEngine.Object obj = asset.asset;
					    if ( obj == null ) return;

					    if ( m_LastEvolvePath != evolPath ) return;
					    m_WeaponEvolveObject = GameObject.Instantiate(obj) as GameObject;
					    if ( m_WeaponEvolveObject == null ) return;

					    if ( m_WeaponEvolveObjectParent == null ) return;
					    m_WeaponEvolveObject.transform.parent = m_WeaponEvolveObjectParent.transform;
					
					    Util.SetLayerInChildren( m_WeaponEvolveObject.transform, "SystemGUI" );
					    m_WeaponEvolveObject.transform.localPosition = WeaponPositionTable[(int)m_Weapon.WeaponType - 1];
					    m_WeaponEvolveObject.transform.localScale = WeaponScaleTable[(int)m_Weapon.WeaponType - 1];
					    m_WeaponEvolveObject.transform.localRotation = WeaponRotationTable[(int)m_Weapon.WeaponType - 1];
				    }) );
            }
		}
		else {
			m_LastEvolvePath = string.Empty;
			if ( m_WeaponEvolveObject != null ) {
				Destroy( m_WeaponEvolveObject );
				m_WeaponEvolveObject = null;
			}
		}
    }

    /// <summary>
    /// MoveFrom animates from an offset back to the current local position over 0.5 seconds. The
    /// info panel rises from 420 units below, and the model parents slide in from 640 units to the
    /// right, all with no delay so they move together.
    /// </summary>
    public void Open() {
        float time = 0.5f;
        float delay = 0;
        Vector3 posMoveBegin = m_PlaceInfo.transform.localPosition + Vector3.down * 420;
        iTween.MoveFrom(m_PlaceInfo.gameObject, iTween.Hash(
            "position", posMoveBegin, "time", time, "delay", delay, "islocal", true ) );
        
        delay = 0;
        Vector3 posWeaponBegin = m_WeaponObjectParent.transform.localPosition + Vector3.right * 640;
        iTween.MoveFrom(m_WeaponObjectParent.gameObject, iTween.Hash(
            "position", posWeaponBegin, "time", time, "delay", delay, "islocal", true ) );
        if (m_Type == Type.Evolve) {
            Vector3 posEvolveBegin = m_WeaponEvolveObjectParent.transform.localPosition + Vector3.right * 640;
            iTween.MoveFrom(m_WeaponEvolveObjectParent.gameObject, iTween.Hash(
            "position", posEvolveBegin, "time", time, "delay", delay, "islocal", true ) );
        } 
    }

    /// <summary>
    /// Spins the model parents about their local Y axis at 40 degrees per TimeManager 3D second, so
    /// 0.5 seconds gives 20 degrees. The current parent spins only once its model exists, and the
    /// evolved parent spins only in evolve mode after its model has loaded.
    /// </summary>
    void Update()
    {
        if ( m_Weapon == null || m_WeaponObject == null ) return;
        m_WeaponObjectParent.transform.Rotate( 0f, 40.0f*Singleton<TimeManager>.I.DeltaTime3D, 0f );
        if (m_WeaponEvolveObject == null) return;
        if (m_Type == Type.Evolve) {
            m_WeaponEvolveObjectParent.transform.Rotate(0f, 40.0f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
        }
    }
}
