using UnityEngine;
/// <summary>
/// Friend button.
/// フレンドボタン
/// </summary>
public class FriendButton : MonoBehaviour
{
	// フレンドのID
	[SerializeField] private int m_FriendId;
	public int FriendId {
		get { return m_FriendId; }
		set { m_FriendId = value; }
	}
		
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
	}
}
