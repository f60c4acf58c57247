/*
 * One chat message row. SetUp copies a chat entry's date, level, message and name into labels and
 * stretches the background sprite by the message label's height. For an entry whose Talking value
 * is 1, it also moves every part to a fixed alternate layout; any other value keeps the prefab
 * layout.
 */
using UnityEngine;
using Chat;

public class UI_MessageListItem : MonoBehaviour 
{
	/// <summary>
	/// Lets the list read the final background height after SetUp has stretched it.
	/// </summary>
	public UISprite ChatBgSprite{ get{ return m_ChatBgSprite; } }

	[SerializeField] private GameObject m_Card = null;
	[SerializeField] private UITexture m_LeaderCard = null;
	[SerializeField] private GameObject m_ChatBg = null;
	[SerializeField] private UISprite m_ChatBgSprite = null;

	[SerializeField] private GameObject m_Date = null;
	[SerializeField] private UILabel m_TextDate = null;

	[SerializeField] private GameObject m_Level = null;
	[SerializeField] private UILabel m_TextLevel = null;

	[SerializeField] private GameObject m_Message = null;
	[SerializeField] private UILabel m_TextMessage = null;

	[SerializeField] private GameObject m_UserName = null;
	[SerializeField] private UILabel m_TextName = null;
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public void SetUp(ChatInfo info)
	{
		m_TextDate.text = info.Date.ToString();
		// The level is shown with a suffix after the number, so 43 becomes "43.Lv".
		m_TextLevel.text = info.Level.ToString() + ".Lv";
		m_TextMessage.text = info.Message;
		m_TextName.text = info.Name;

		//背景のスプライトの長さをテキストにあわせる
		SetUpSpriteLength();

		switch (info.Talking)
		{
			case 0:
			break;
			case 1:
			SetUpPosition();
			break;
		}
	}

	private void SetUpPosition()
	{
		m_Card.transform.localPosition = new Vector3(230,118);
		m_ChatBg.transform.localPosition = new Vector3(-66,180);
		m_Date.transform.localPosition = new Vector3(34,136);
		m_Level.transform.localPosition = new Vector3(-110,136);
		m_Message.transform.localPosition = new Vector3(-272,86);
		m_UserName.transform.localPosition = new Vector3(-272,136);
	}
    
	private void SetUpSpriteLength()
	{
		int heigth = m_TextMessage.height;
		// Adds to the current height rather than setting it, so the prefab's own height acts as
		// padding. For example, a base of 60 and a 40-high message give 100, and a second SetUp on
		// the same row grows it again.
		m_ChatBgSprite.height = m_ChatBgSprite.height + heigth;
	}
}
