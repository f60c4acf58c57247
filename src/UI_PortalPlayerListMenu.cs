using UnityEngine;

/// <summary>
/// ポータル、プレイヤーリストメニュー.
/// </summary>
public class UI_PortalPlayerListMenu : MonoBehaviour 
{
}
