// Stand-in for the NGUI plug-in's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture,
// UILabel, UIFont, UIDrawCall, UIPanel): nothing is drawn; each widget keeps what is set on it
// (text, sprite name, texture, colour, alpha, size, depth, pivot, fill).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public Transform cachedTransform { get { return transform; } }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	/// <summary>
	/// Width and height keep any value set, with no minimum enforced; NGUI raises a smaller value
	/// to the widget's minimum size.
	/// </summary>
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	// Nothing is batched into draw calls here.
	public UIDrawCall drawCall { get { return null; } }

	/// <summary>
	/// Leaves the widget as it is; NGUI's version snaps its position and size to whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect() { }
}

public class UIBasicSprite : UIWidget
{
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName = "";

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Shader mShader;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Material material { get { return mMat; } set { mMat = value; } }
	public Shader shader { get { return mShader; } set { mShader = value; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] int mMaxLineCount = 0;
	UIFont mFont;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
	public int spacingY { get { return mSpacingY; } set { mSpacingY = value; } }
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }
	public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }

	// Lines of the text as it stands (no font, so no wrapping).
	public int currentLineCount { get { return mText.Split('\n').Length; } }
}

public class UIFont : MonoBehaviour
{
}

public class UIDrawCall : MonoBehaviour
{
	public bool mReset;
	public bool mRebuildMat;
	public UIPanel panel;
	public Material baseMaterial;
	public Material dynamicMaterial;
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	// The panel clips nothing, so its view is the screen.
	public Vector2 GetViewSize() { return new Vector2(Screen.width, Screen.height); }
	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }

	/// <summary>
	/// Refresh and SetDirty rebuild nothing, since no draw calls exist; in NGUI they mark the
	/// panel's draw calls for rebuilding.
	/// </summary>
	public void Refresh() { }
	public void SetDirty() { }
	public void Update() { }
}
