/*
 * Shows one unit's level and stats as labels beside a unit icon, and passes button presses to
 * callbacks from its owner. Open must run first: it stores the unit and the weapon callback, fills
 * the labels, and creates the icon prefab under the parent object. A tap on the icon goes to the
 * owner's icon callback. A long press opens an enhance-tree panel under this item, which is
 * destroyed through its close callback.
 */
using UnityEngine;

public class UI_UnitStatusListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelLevel;
	
	[SerializeField]
	private UILabel m_LabelHP;
	
	[SerializeField]
	private UILabel m_LabelSP;
	
	[SerializeField]
	private UILabel m_LabelAtk;
	
	[SerializeField]
	private UILabel m_LabelDef;
	
	[SerializeField]
	private UILabel m_LabelHit;
	
	[SerializeField]
	private UILabel m_LabelAgi;
	
	[SerializeField]
	private GameObject m_UnitListItemParent;
	
	[SerializeField]
	public UIButton m_ButtonWeaponEquip;
	
	private System.Action<UI_UnitStatusListItem> m_OnButtonWeapon;
	
	private UI_UnitListItem m_UnitListItem;
	
	/// <summary>
	/// Set by Open; the weapon callback receives this item, so the owner can read the unit from it.
	/// </summary>
	public UnitModel.Param m_Unit;
	
	public void Open(UnitModel.Param unit, System.Action<UI_UnitStatusListItem> onButtonWeapon, System.Action<UI_UnitListItem> onButtonIcon)
	{
		m_Unit = unit;
		m_OnButtonWeapon = onButtonWeapon;
		
		m_LabelLevel.text = m_Unit.Level.ToString();
		m_LabelHP.text = m_Unit.HP.ToString();
		m_LabelSP.text = m_Unit.SP.ToString();
		m_LabelAtk.text = m_Unit.Atk.ToString();
		m_LabelDef.text = m_Unit.Def.ToString();
		m_LabelHit.text = m_Unit.Hit.ToString();
		m_LabelAgi.text = m_Unit.Agi.ToString();
		
		// ユニットアイテムプレファブインスタンス
		GameObject unitListItemObj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		unitListItemObj.transform.parent = m_UnitListItemParent.transform;
		unitListItemObj.transform.localScale = Vector3.one;
		unitListItemObj.transform.localPosition = Vector3.zero;
		
		// ユニットアイテム初期化
		m_UnitListItem = unitListItemObj.GetComponent<UI_UnitListItem>();
		m_UnitListItem.Open(m_Unit, UI_UnitListItem.ParamShowType.None, false);
		m_UnitListItem.m_OnClick = onButtonIcon;
		m_UnitListItem.m_OnLongPress = (UI_UnitListItem item) =>
		{
			GameObject uecl = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree")) as GameObject;
			uecl.transform.parent = transform;
			uecl.transform.localScale = Vector3.zero;
			uecl.transform.localPosition = new Vector3(0, -1500, 0);
			UI_UnitEnhanceTree tree = uecl.GetComponent<UI_UnitEnhanceTree>();
			// Each long press creates a new tree, and closing destroys only that instance.
			tree.m_OnClose = () =>
			{
				Destroy(tree.gameObject);
			};
		};
	}
	
	private void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		// Only a button named 'Button' reaches the weapon callback; other names do nothing.
		case "Button":
			if(m_OnButtonWeapon != null)
			{
				m_OnButtonWeapon(this);
			}
			break;
		}
	}
}
