/*
 * Item counter that counts its label up toward a target value. SetEndValue stores the target,
 * works out a per-frame step and pops the icon; Update adds the step each frame, clamps at the
 * target and writes the number with digit grouping.
 */
using UnityEngine;
using System.Collections.Generic;
using App;
using Message;

public class UI_ItemIcon : MonoBehaviour {

    [SerializeField]
    UISprite icon;

    [SerializeField]
    UILabel text;
    [SerializeField]
    UISprite number;
    [SerializeField]
    Color color;
    
    /// <summary>
    /// nowNum is shown, endNum is the target, addNum the per-frame step.
    /// </summary>
    int nowNum;
    int endNum;
    int addNum;

    List<UISprite> numbers = new List<UISprite>();

    /// <summary>
    /// アイコンの取得及びセット
    /// </summary>
    public UISprite Icon
    {
        get { return icon; }
        set { icon = value; }
    }

    /// <summary>
    /// 値の取得及びセット
    /// </summary>
    public UILabel Text
    {
        get { return text; }
        set { text = value; }
    }

    /// <summary>
    /// 表示数値の取得及びセット
    /// </summary>
    public UISprite Number
    {
        get { return number; }
        set { number = value; }
    }

    /// <summary>
    /// 目標値の取得及びセット
    /// </summary>
    public void SetEndValue(int value)
    {
        if (endNum != value)
        {
            endNum = value;
            int sabun = endNum - nowNum;
            if (sabun > 0)
            {
                // The step spreads the climb over about 30 frames: from 0 to 300 it is 10 per
                // frame; from 0 to 20 the division gives 0, so it becomes 1.
                addNum = Mathf.Max(1, sabun / 30);
            }
            // The icon pops to 1.5 times size and shrinks back to 1 over half a second whenever
            // the target changes.
            icon.transform.localScale = Vector3.one * 1.5f;
            iTween.ScaleTo(icon.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "time", 0.5f));
        }
    }
    
    /// <summary>
    /// 初期化
    /// </summary>
    void Start () {
        numbers.Add(number);
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // Update only counts upward, and the clamp keeps the last step from passing the target.
        if (endNum > nowNum)
        {
            nowNum += addNum;
            if (nowNum > endNum)
            {
                nowNum = endNum;
            }
        }
        // "#,0" groups thousands using the current culture, e.g. 12345 as "12,345".
        text.text = nowNum.ToString("#,0");
    }
}
