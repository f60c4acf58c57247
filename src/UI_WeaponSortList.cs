/*
 * Holds the sort key and sort direction chosen in a sort window between opening and closing. Open
 * stores the starting values twice, once as the working choice and once as a fallback, and moves
 * two cursor sprites onto the matching buttons. OnButton is called from the prefab. It updates the
 * working values and cursors from button names, and it reports either the working pair or the
 * starting pair to the callback given to Open. Open must run before any button press, since the
 * callback and the fallback are set only there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ==============================================
// <summary>
/// 武器ソートウィンドウクラス
/// </summary>
// ==============================================
public class UI_WeaponSortList : MonoBehaviour
{
    // public ============================
    
    // 名前
    public static string[] SortTypeNameTable = {
        "入手順",
        "レベル",
        "コスト",
        "HP",
        "SP",
        "攻撃",
        "防御",
        "命中",
        "回避",
        "総合",
        "レアリティ",
        "売却額",
    };
    /// <summary>
    /// Clamps the enum's integer value into the 12-entry table, so -1 gives the first name and 20
    /// gives the last.
    /// </summary>
    public static string SortTypeName(ConfigModel.Param.SortType index) { return SortTypeNameTable[Mathf.Clamp((int)index, 0, SortTypeNameTable.Length-1)]; }

    // private ============================

    [SerializeField]
    private UISprite m_SpriteCursorType;
    [SerializeField]
    private UISprite m_SpriteCursorOrder;
    [SerializeField]
    private UIButton m_ButtonOrderAsc;
    [SerializeField]
    private UIButton m_ButtonOrderDesc;
    
    // 現在値
    private ConfigModel.Param.SortType m_SortType;
    private ConfigModel.Param.SortOrder m_SortOrder;
    private ConfigModel.Param.SortType m_SortTypeOld;
    /// <summary>
    /// Snapshot taken in Open. Back reports these values, so a cancelled session returns the
    /// starting choice.
    /// </summary>
    private ConfigModel.Param.SortOrder m_SortOrderOld;

    // 閉じる時のコールバック
    Action<ConfigModel.Param.SortType, ConfigModel.Param.SortOrder> m_OnClose;

    // function ==========================

    /// <summary>
    /// 開く
    /// </summary>
    public void Open(ConfigModel.Param.SortType defaultSortType, ConfigModel.Param.SortOrder defaultSortOrder, Action<ConfigModel.Param.SortType, ConfigModel.Param.SortOrder> onClose)
    {
        m_SortType    = m_SortTypeOld  = defaultSortType;
        m_SortOrder   = m_SortOrderOld = defaultSortOrder;
        // The callback is kept until the next Open replaces it.
        m_OnClose = onClose;

        // GetComponentsInChildren skips inactive objects by default, so a hidden sort button
        // cannot receive the cursor.
        var buttonList = new List<UIButton>(gameObject.GetComponentsInChildren<UIButton>());
        foreach (var button in buttonList)
        {
            // ボタンキーワードが違う場合はもう一度
            if ( button.name != "Button Sort " + m_SortType.ToString() ) continue;

            // ボタンポジションをコピー
            m_SpriteCursorType.transform.localPosition = button.transform.localPosition;
            // A button matches only if it is named "Button Sort " plus the enum member name. With
            // no match, the type cursor keeps its previous position.
            break;
        }
        switch(m_SortOrder)
        {
        case ConfigModel.Param.SortOrder.Asc:
        // Any order value other than Desc, including undefined values, puts the cursor on the
        // ascending button.
        default:                               m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;  break;
        case ConfigModel.Param.SortOrder.Desc: m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition; break;
        }
    }

    /// <summary>
    /// ボタンイベント発生時 from prefab
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
        // 確定ボタン
        case "Button OK":
            // 閉じる処理呼び出し
            if (m_OnClose != null)
            {
                // Neither OK nor Back hides or destroys the window here; that is left to the
                // callback.
                m_OnClose( m_SortType, m_SortOrder );
            }
            break;

        // 戻るボタン
        case "Button Back":
            // 閉じる処理呼び出し
            if (m_OnClose != null)
            {
                m_OnClose( m_SortTypeOld, m_SortOrderOld );
            }
            break;

        // 昇順・降順ボタン
        case "Button Order Asc":
            m_SortOrder = ConfigModel.Param.SortOrder.Asc;
            m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
            break;
        case "Button Order Desc":
            m_SortOrder = ConfigModel.Param.SortOrder.Desc;
            m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
            break;

        // ソートボタン
        default:
            // Contains is used here rather than a prefix check, and Replace strips every
            // occurrence. What remains must parse as a SortType, or Enum.Parse throws before the
            // cursor moves.
            if (buttonObj.name.Contains("Button Sort "))
            {
                var name = buttonObj.name.Replace("Button Sort ", string.Empty);
                m_SortType = (ConfigModel.Param.SortType)Enum.Parse(typeof(ConfigModel.Param.SortType), name);
                // The cursor and m_SortType change together, but the caller sees the new type only
                // when OK is pressed.
                m_SpriteCursorType.transform.localPosition = buttonObj.transform.localPosition;
            }
            break;
        }
    }
}
