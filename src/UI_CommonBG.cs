/*
 * Stretches the attached UITexture panel to a requested height by moving it and sliding its UV
 * rect so the pattern stays aligned, and places the location texture and bar sprite relative to a
 * given height. Start calls Init, which must run before Height or HeightLocationImg is set because
 * both measure against the texture heights it caches.
 */
using UnityEngine;

public class UI_CommonBG : MonoBehaviour {

	/*
	 * 문양 포함 된 커먼 bg
	 * */
	[SerializeField]
	private Texture m_TextureCommonBG;
	private float m_height;
	private float m_heightLocationImg;
	/// <summary>
	/// Original pixel heights cached by Init; later adjustments measure against these, not the
	/// widget's current size.
	/// </summary>
	private int heightTexture;
	private int heightTextureLocationImage;

	private UITexture m_Texture;
	public UITexture m_TextureLocation;
	public UISprite m_SpriteBar;
	private int currentY;
	public float Height {
		get {
			return m_height;
		}
		set{
			AdjustHeight(value);
			m_height = value;
		}
	}

	public float HeightLocationImg {
		get {
			return m_heightLocationImg;
		}
		set {
			AdjustLocationHeight(value);
			m_heightLocationImg = value;
		}
	}
	// Use this for initialization
	void Start () {
		Init();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init()
	{
		m_Texture = GetComponent<UITexture>();
		heightTexture = m_Texture.height;
		heightTextureLocationImage = m_TextureLocation.height;
		m_height = 0;
	}


	/// <summary>
	/// True shows the common background cropped to a vertical UV band; false clears the texture and
	/// restores the full UV rect.
	/// </summary>
	public void SetCommonBGMode(bool bCommonMode)
	{
		if(bCommonMode)
		{
			m_TextureLocation.mainTexture = m_TextureCommonBG;
			m_TextureLocation.uvRect = new Rect(0,0.33f,1, 0.43f);

		}
		else
		{
			m_TextureLocation.mainTexture = null;
			m_TextureLocation.uvRect = new Rect(0,0,1, 1);
		}
	}

	void AdjustHeight (float height)
	{
		// With heightTexture 200 and height 150, the panel moves up 50 and the UV y becomes -0.25.
		float offset = height - heightTexture/2f;
		transform.localPosition = Vector3.up  *  (offset);
		
		//uv 조절
		float offsetUV = 1 - height / heightTexture;
		
		Rect rect;
		rect = m_Texture.uvRect;
		m_Texture.uvRect = new Rect(rect.xMin, -offsetUV , rect.width, rect.height);
	}
	
	void AdjustLocationHeight (float height)
	{
		m_TextureLocation.transform.localPosition = Vector3.up * height;
		
		float offset =  heightTexture - height;
		
		//uv 조절
		float offsetUV = 1 - offset / heightTextureLocationImage;
		
		Rect rect;
		rect = m_TextureLocation.uvRect;
		m_TextureLocation.uvRect = new Rect(rect.xMin, offsetUV , rect.width, rect.height);

		// The bar sits one original location-image height below the image's new position.
		m_SpriteBar.transform.localPosition = m_TextureLocation.transform.localPosition + Vector3.down*heightTextureLocationImage;
		
	}
}
