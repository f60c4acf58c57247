/*
 * Holds the widget references for one rune cost slot, which the detail panel fills in.
 */
using UnityEngine;

public class UI_UnitEnhanceDetailRune : MonoBehaviour
{
    public UISprite bg;
    public UISprite black;
    public UITexture rune;
    public UILabel needNum;
    public UILabel stockNum;

    void Start()
    {

    }

    void Update()
    {

    }
}
