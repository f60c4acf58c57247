/*
 * Item screen that switches between a rune list and an other-items list in one placeholder, with
 * sale and use windows. Open stores the items, closes both windows, shows the rune list and points
 * the windows' refresh callbacks at RefreshView. Only one list exists at a time: switching tabs
 * destroys the current one and instantiates the other from Resources with the current items. Rune
 * rows open the sell window and other rows open the use window.
 */
using UnityEngine;
using System.Collections.Generic;
using App;
using Message;

public class UI_ItemList : MonoBehaviour
{
    [SerializeField]
    UI_ItemSale m_ItemSale;

    [SerializeField]
    UI_ItemUse m_ItemUse;

    [SerializeField]
    GameObject m_PlaceRuneList;

    List<ItemModel.Param> m_Items = new List<ItemModel.Param>();

    public System.Action m_OnClose;

    private UI_RuneList m_RuneList;

    private UI_OtherItemList m_OtherItemList;

    //-----------------------------------------------------
    // パブリック
    //-----------------------------------------------------

    public void Open(List<ItemModel.Param> items)
    {
        m_Items = items;

        CloseSellWindow();
        CloseUseWindow();
        OpenRuneList();

        // A completed sale or use hands back the new item list, which RefreshView pushes into
        // whichever list is alive.
        m_ItemSale.OnCompleteSale = RefreshView;
        m_ItemUse.OnRefresh = RefreshView;
    }

    public void RefreshView(List<ItemModel.Param> items)
    {
        m_Items = items;
        // Only one list exists at a time, so the other reference is null here.
        if (m_RuneList != null)
        {
            m_RuneList.RefreshItems(m_Items);
        }
        if (m_OtherItemList != null)
        {
            m_OtherItemList.RefreshItems(m_Items);
        }
    }

    /// <summary>
    /// Only invokes m_OnClose; it neither clears it nor hides this object.
    /// </summary>
    public void Close()
    {
        if (m_OnClose != null)
            m_OnClose();
    }

    //-----------------------------------------------------
    // プライベート
    //-----------------------------------------------------

	private void OpenRuneList() {
		// Both lists are destroyed before creating a new one, so the placeholder never holds two
		// lists.
		if (null != m_RuneList) {
			Destroy(m_RuneList.gameObject);
			m_RuneList = null;
		}
		if (null != m_OtherItemList) {
			Destroy(m_OtherItemList.gameObject);
			m_OtherItemList = null;
		}
	    GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_RuneList")) as GameObject;
		obj.transform.parent = m_PlaceRuneList.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		
		m_RuneList = obj.GetComponent<UI_RuneList>();
		m_RuneList.Open( m_Items );
		// Rune rows lead to the sell window, while OpenOtherItemList wires rows to the use window.
		m_RuneList.OnPushItem = OpenSellWindow;
	}

	private void OpenOtherItemList() {
		if (null != m_RuneList) {
			Destroy(m_RuneList.gameObject);
			m_RuneList = null;
		}
		if (null != m_OtherItemList) {
			Destroy(m_OtherItemList.gameObject);
			m_OtherItemList = null;
		}
        GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_OtherItemList")) as GameObject;
		obj.transform.parent = m_PlaceRuneList.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		
		m_OtherItemList = obj.GetComponent<UI_OtherItemList>();
		m_OtherItemList.Open(m_Items);
		m_OtherItemList.OnPushItem = OpenUseWindow;
	}

    void OpenSellWindow(ItemModel.Param item)
    {
        m_ItemSale.Open(item);
    }

    void CloseSellWindow()
    {
        m_ItemSale.Close();
    }

    void OpenUseWindow(ItemModel.Param item)
    {
        m_ItemUse.Open(item);
    }

    void CloseUseWindow()
    {
        m_ItemUse.Close();
    }

    void RefreshSellWindow()
    {

    }

    //-----------------------------------------------------
    // コールバック関数
    //-----------------------------------------------------

    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Back":
                Close();
                break;
            case "Button Rune":
                OpenRuneList();
                break;
            case "Button Others":
                OpenOtherItemList();
                break;
        }
    }
}
