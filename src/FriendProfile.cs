/*
 * Fills a friend's profile panel from a Friend.FriendInfo and draws a six-axis score chart. Setup
 * writes the labels, toggles the mutual-follow marker and disables the cheer button when cheering
 * is off. It then tweens six icons to points scaled by the six scores. While icon 0 moves, its
 * tween calls GraphCreate on each update to rebuild a filled hexagon mesh from the icons' current
 * positions, so the shape grows with them.
 */
using UnityEngine;

public class FriendProfile : MonoBehaviour 
{
	public enum place
	{
		FOLLOW, MESSAGE
	}

	// HP＆名前＆レベル＆攻撃
	[SerializeField] private UILabel m_TextName;
	[SerializeField] private UILabel m_TextLevel;
	[SerializeField] private UILabel m_TextHP;
	[SerializeField] private UILabel m_TextAttak;
	// メッセージ
	[SerializeField] private UILabel m_TextMessage;
	// 送信メッセージ
	[SerializeField] private UILabel m_TextSendMessage;

	[SerializeField] private GameObject m_FollowMutual;

	[SerializeField] private GameObject m_ProfileCheer;
	[SerializeField] private GameObject m_ProfileClose;
	[SerializeField] private GameObject m_ProfileMessage;
	[SerializeField] private GameObject m_ProfileRemoveFollow;
	[SerializeField] private GameObject m_ProfileMessageBox;
	[SerializeField] private GameObject m_ProfileBoxClose;
	[SerializeField] private GameObject m_ProfileBoxTransmission;

	[SerializeField] private GameObject[] m_Icon;
	[SerializeField] private float[] m_ScoreXmax;
	[SerializeField] private float[] m_ScoreYmax;
	[SerializeField] private GameObject m_Graph;

	private float num = 1.3f;
	#region Properties
	public GameObject ProfileCheer
	{
		get { return m_ProfileCheer; }
	}
	
	public GameObject ProfileClose
	{
		get { return m_ProfileClose; }
	}

	public GameObject ProfileMessage
	{
		get { return m_ProfileMessage; }
	}

	public GameObject ProfileRemoveFollow
	{
		get { return m_ProfileRemoveFollow; }
	}

	public GameObject ProfilerMessageBox
	{
		get { return m_ProfileMessageBox; }
	}

	public GameObject ProfileBoxClose
	{
		get { return m_ProfileBoxClose; }
	}

	public GameObject ProfileBoxTransmission
	{
		get { return m_ProfileBoxTransmission; }
	}
	#endregion

	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	// ステータスを取得してプレハブに反映させる
	public void Setup(Friend.FriendInfo info)
	{
		TextCreate(info);
		ObjCreate(info);

		IconCreate(info);

		m_TextSendMessage.color = Color.black;
	}

	void IconCreate(Friend.FriendInfo info) {
		// ポジション変更
		float valX0 = (info.anime/100.0f);
		float valX1 = (info.bunkei/100.0f);
		float valX2 = (info.rikei/100.0f);
		float valX3 = (info.seikatsu/100.0f);
		float valX4 = (info.sports/100.0f);
		float valX5 = (info.geinou/100.0f);

		// The axes are 60 degrees apart, running clockwise from straight up, with radius num at a
		// score of 100. X is num·cos30 ≈ 1.126 and Y is num·sin30 = 0.65, so a bunkei of 50 lands
		// near (0.563, 0.325).
		float X = 0.5f * num * Mathf.Sqrt(3);
		float Y = 0.5f * num;

		m_ScoreXmax[0] = 0;
		m_ScoreYmax[0] = num * valX0;
		m_ScoreXmax[1] = X * valX1;
		m_ScoreYmax[1] = Y * valX1;
		m_ScoreXmax[2] = X * valX2;
		m_ScoreYmax[2] = -Y * valX2;
		m_ScoreXmax[3] = 0;
		m_ScoreYmax[3] = -num * valX3;
		m_ScoreXmax[4] = -X * valX4;
		m_ScoreYmax[4] = -Y * valX4;
		m_ScoreXmax[5] = -X * valX5;
		m_ScoreYmax[5] = Y * valX5;

		for(int i=0;i<6;i++)
		{
			float posX = m_ScoreXmax[i];
			float posY = m_ScoreYmax[i];

			// Each icon moves in local space over one second with ease-out. Only icon 0 carries
			// the onupdate hook, so GraphCreate runs once per update rather than six times. All
			// six tweens share a start and a duration, so the mesh still follows every icon.
			iTween.MoveTo( m_Icon[i], iTween.Hash( "x", posX, "y", posY, "islocal", true, "time", 1.0f, "onupdate", (i == 0) ? "GraphCreate" : string.Empty, "onupdatetarget", gameObject,  "easetype", iTween.EaseType.easeOutQuad ));
		}
	}

	void TextCreate(Friend.FriendInfo info)
	{
		m_TextName.text = info.name;
		
		m_TextLevel.text = "Lv." + info.user_level.ToString();
		
		m_TextHP.text = "HP:" + info.lerder_chara_hp.ToString();
		
		m_TextAttak.text = "Atack:" + info.lerder_chara_attack.ToString();

		m_TextMessage.text = info.message;
	}

	void ObjCreate(Friend.FriendInfo info)
	{

		if(info.follow_mutual == 1)
		{
			m_FollowMutual.SetActive(true);
		}
		else
		{
			m_FollowMutual.SetActive(false);
		}

		if(info.cheerable_check == 0)
		{
			ButtonSetup();
		}
		
	}

	void ButtonSetup()
	{
		// Turning off both the collider and the UIButton stops presses, and the child sprite is
		// dimmed to half grey to show it.
		m_ProfileCheer.GetComponent<BoxCollider>().enabled = false;
		m_ProfileCheer.GetComponent<UIButton>().enabled = false;
		m_ProfileCheer.GetComponentInChildren<UISprite>().color = new Color(0.5f,0.5f,0.5f,1f);
	}

	void GraphCreate()
	{
		Debug.Log("Start GraphCreate");
		// Seven vertices: 0 is the chart centre and 1–6 follow the icons' current local positions.
		// Icons 0 and 3 use x = 0 because IconCreate moves them only along y.
		Mesh mesh = m_Graph.GetComponent<MeshFilter>().mesh;

		mesh.Clear();

		mesh.vertices = new Vector3[]{
			Vector3.zero, 
			new Vector3(0, m_Icon[0].gameObject.transform.localPosition.y), 
			new Vector3(m_Icon[1].gameObject.transform.localPosition.x, m_Icon[1].gameObject.transform.localPosition.y),
			new Vector3(m_Icon[2].gameObject.transform.localPosition.x, m_Icon[2].gameObject.transform.localPosition.y),
			new Vector3(0, m_Icon[3].gameObject.transform.localPosition.y),
			new Vector3(m_Icon[4].gameObject.transform.localPosition.x, m_Icon[4].gameObject.transform.localPosition.y),
			new Vector3(m_Icon[5].gameObject.transform.localPosition.x, m_Icon[5].gameObject.transform.localPosition.y)
		};

		mesh.colors = new Color[]{Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white};

		// The colors and UVs must each have seven entries to match the vertices. The centre gets
		// UV (0,0) and every rim point gets (1,1).
		mesh.uv = new Vector2[]{Vector2.zero, Vector2.one, Vector2.one, Vector2.one, Vector2.one, Vector2.one, Vector2.one};

		// Six triangles fan out from the centre, each joining two neighbouring icons, and the last
		// one (0,6,1) closes the hexagon.
		mesh.triangles = new int[]{0, 1, 2, 0, 2, 3, 0, 3, 4, 0, 4, 5, 0, 5, 6, 0, 6, 1 };
	}
	
}
