/*
 * Keeps the top bar's gold and crystal labels in step with the player's status by rewriting them
 * every frame.
 */
using UnityEngine;
using Constant = Refer;
using UIText = Message.Common_msg;

/// <summary>
/// 共通上部メニュー.
/// </summary>
public class TopInfoMenu : MonoBehaviour 
{
	/// <summary>
    /// 金表示
    /// </summary>
	[SerializeField]
	private UILabel goldText;

	/// <summary>
    /// 石表示
    /// </summary>
	[SerializeField]
	private UILabel crystalText;

	/// <summary>
	/// プレイヤー
	/// </summary>
	private PlayerModel.Param player;

    // Use this for initialization
	private void Start ()
	{
		// The player is fetched once in Start, and Update reads this same reference each frame, so
		// a change shows on the next frame.
		player = Singleton<GlobalDataManager>.I.m_Player;
	}//Start

    // Update is called once per frame
	private void Update () 
	{
		this.goldText.text = player.status.gold.ToString();
		this.crystalText.text = player.status.crystal.ToString();
	}
		
}
