using UnityEngine;

/// <summary>
/// パラメータメニューのパラメータ
/// </summary>
public class UI_UnitEnhanceTreeMenuParameter : MonoBehaviour 
{
    /// <summary>
    /// 項目名からの背景
    /// </summary>
    public UISprite bg;

    /// <summary>
    /// 項目名背景
    /// </summary>
    public UISprite captionBG;

    /// <summary>
    /// 項目名
    /// </summary>
    public UILabel caption;

    /// <summary>
    /// 現在値
    /// </summary>
    public UILabel currentValue;

    /// <summary>
    /// 上昇値
    /// </summary>
    public UILabel addValue;

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
