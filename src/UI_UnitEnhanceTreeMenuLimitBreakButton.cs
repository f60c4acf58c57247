/*
 * Toggles the parent menu's limit-break detail on click and gives exceeded stars a rainbow
 * component.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 限界突破ボタン
/// </summary>
public class UI_UnitEnhanceTreeMenuLimitBreakButton : MonoBehaviour 
{
    /// <summary>
    /// 親メニュー
    /// </summary>
    public UI_UnitEnhanceTreeMenu menu;

    /// <summary>
    /// 背景
    /// </summary>
    public UISprite bg;

    public List<UITexture> stars = new List<UITexture>();

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}

    void OnClickLimitBreak()
    {
        if (menu.m_UI_UnitEnhanceLimitBreakDetail == null)
        {
            menu.DispLimitBreakDetail();
        }
        else
        {
            menu.CloseLimitBreakDetail();
        }
    }

    /// <summary>
    /// Adds RainbowStarIcon to star id at most once; id must be less than stars.Count.
    /// </summary>
    public void SetupRainbow(int id)
    {
        if (this.stars[id].GetComponent<RainbowStarIcon>() == null)
            this.stars[id].gameObject.AddComponent<RainbowStarIcon>();
    }
}
