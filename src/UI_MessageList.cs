/*
 * Builds a vertical list of chat message rows under a parent object. It fills the given model with
 * three hard-coded entries and instantiates a row prefab for each one. Each row sizes its
 * background to its text, and each row is then stacked directly below the previous one using that
 * background height.
 */
using UnityEngine;
using System.Collections.Generic;
using App.Network;
using Chat;

public class UI_MessageList : MonoBehaviour
{
	/// <summary>
	/// Parent that receives every instantiated row; all row positions are set in its local space.
	/// </summary>
	[SerializeField] private GameObject m_MessageListItemParent = null;

	/// <summary>
	/// Background sprite height of each created row, kept in the same order as m_MessageList, so
	/// index i-1 always refers to the row just above.
	/// </summary>
	List<int> m_height = new List<int>();
	List<GameObject> m_MessageList = new List<GameObject>();

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	public void MessageListItemCreate(ChatModel chatModel)
	{
		// Replaces any existing param, so entries the model carried before this call are discarded
		// in favor of the three below.
		chatModel.param = new ChatModel.Param();
		chatModel.param.chatInfo = new List<ChatInfo>();

		ChatInfo testInfo = new ChatInfo();
		testInfo.Date = 9;
		testInfo.LeaderChara = 1;
		testInfo.Level = 43;
		testInfo.Message = "とったどー!";
		testInfo.Name = "はると";
		testInfo.Talking = 1;
		chatModel.param.chatInfo.Add(testInfo);

		ChatInfo testInfo2 = new ChatInfo();
		testInfo2.Date = 3;
		testInfo2.LeaderChara = 2;
		testInfo2.Level = 65;
		testInfo2.Message = "とったどー！いいぞ！っっっっっsっっっっっっっっっっっっっっっっd";
		testInfo2.Name = "みなと";
		testInfo2.Talking = 0;
		chatModel.param.chatInfo.Add(testInfo2);

		ChatInfo testInfo3 = new ChatInfo();
		testInfo3.Date = 4;
		testInfo3.LeaderChara = 1;
		testInfo3.Level = 34;
		testInfo3.Message = "とったどー！いいぞ！jぢfjdふぃhdsfhsdふぃうsdhふsdfhlしdf";
		testInfo3.Name = "みなと";
		testInfo3.Talking = 0;
		chatModel.param.chatInfo.Add(testInfo3);


		for(int i = 0;i < chatModel.param.chatInfo.Count; i++)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_MessageListItem")) as GameObject;
			obj.transform.parent = m_MessageListItemParent.transform;
			obj.name = i.ToString();
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_MessageList.Add(obj);

			UI_MessageListItem message = obj.GetComponent<UI_MessageListItem>();
			message.SetUp(chatModel.param.chatInfo[i]);

			// Read only after SetUp, because SetUp has already grown the background sprite by the
			// message label's height.
			int tempHeigth = message.ChatBgSprite.height;
			m_height.Add(tempHeigth);

			if(i != 0)
			{
				Debug.Log(i);
				Debug.Log(-(m_height[i - 1] + m_MessageList[i - 1].transform.localPosition.y));
				Debug.Log(-m_height[i - 1]);
				Debug.Log(-m_MessageList[i - 1].transform.localPosition.y);
				// Each row starts at zero and is moved down by the previous row's height from the
				// previous row's y. With heights 100 and 120, the rows sit at 0, -100 and -220.
				obj.transform.localPosition += new Vector3(0,-m_height[i-1]+m_MessageList[i - 1].transform.localPosition.y,0);
			}
		}
	}
	
}
