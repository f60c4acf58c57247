/*
 * Shows one item as a list entry. SetItem picks the item's texture from a shared dictionary keyed
 * by image path and writes its count; RefreshItem repeats that with the stored dictionary; the
 * item button passes the item to OnPushItem.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_OtherItemListItem : MonoBehaviour
{
    [SerializeField]
    private UILabel m_LabelNum;
    [SerializeField]
    private UITexture m_ItemTexture;

    private ItemModel.Param m_Item;
    private Dictionary<string, Texture2D> m_Textures;

    public System.Action<ItemModel.Param> OnPushItem;

    public void SetItem( ItemModel.Param item, Dictionary<string, Texture2D> textures )
    {
        m_Textures = textures;
        m_Item = item;

		// A missing texture only logs a warning. The texture object is not activated in that case.
		if( textures.ContainsKey( m_Item.GetImagePath() ) ) {
			m_ItemTexture.gameObject.SetActive(true);
            m_ItemTexture.mainTexture = textures[m_Item.GetImagePath()];
		} else {
			Debug.LogWarning("no texture" + m_Item.GetImagePath());
		}
        // Counts above 9999 are capped in the text: 12000 shows "×9999+", while 25 shows "×25".
        m_LabelNum.text = (m_Item.num > 9999) ? "×9999+" : "×" + m_Item.num.ToString();
    }

    public ItemModel.Param GetItem()
    {
        return this.m_Item;
    }

    /// <summary>
    /// Reuses the dictionary from the last SetItem, so SetItem must have run first.
    /// </summary>
    public void RefreshItem(ItemModel.Param item)
    {
        SetItem(item, m_Textures);
    }

    void OnButton( GameObject buttonObj )
    {
        switch( buttonObj.name )
        {
            case "Button Item":
                // Fires only once an item is set and a handler is attached.
                if (m_Item != null && OnPushItem != null)
                {
                    OnPushItem(m_Item);
                }
                break;
        }
    }
}
