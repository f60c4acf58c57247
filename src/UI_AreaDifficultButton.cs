/*
 * Shows and toggles the normal/hard difficulty switch on the area screen, using the
 * isLastDifficultHard save flag as its state. Setup snaps the knob position, the fill of the
 * normal background and label, and the knob colour to match the saved flag. OnButton tweens all
 * three toward the opposite state, flips the flag and asks SceneManager for the Area out-game
 * scene. The two OnUpdate methods receive the tweened fill values, which iTween delivers to them
 * by method name.
 */
using UnityEngine;

public class UI_AreaDifficultButton : MonoBehaviour {

	#region SerializeField

	[SerializeField] private UI_Area area;
	[SerializeField] private UISprite normalBG;
	[SerializeField] private UISprite normalLabel;
	[SerializeField] private UISprite hardBG;
	[SerializeField] private UISprite hardLabel;
	[SerializeField] private UISprite circleFrame;
	[SerializeField] private UISprite circleCore;

	#endregion

	#region Member

	private Vector3 validPos;
	private Vector3 validScale;
	private Vector3 invalidPos;
	private Vector3 invalidScale;
	
	private bool isNormal = true;

	/// <summary>
	/// These are the knob's local x positions: 146 for normal and -146 for hard, the same targets
	/// OnButton moves the knob to.
	/// </summary>
	private float normalCirclePos = 146;
	private float hardCirclePos = -146;

	private Color normalColor = new Color(0, 231 / 255.0f, 152 / 255.0f, 1);
	private Color hardColor = new Color(255 / 255.0f, 0, 48 / 255.0f, 1);

	#endregion

	//---------------------------------------------------------------
	// 初期化
	//---------------------------------------------------------------
	public void Setup()
	{
		// Hard hides the normal background and label completely (fill 0), and normal shows them
		// fully (fill 1), which are the end values OnButton tweens to.
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard == true)
		{
			isNormal = false;

			circleFrame.transform.localPosition = new Vector3(hardCirclePos, 0, 0);

			normalBG.fillAmount = 0;
			normalLabel.fillAmount = 0;

			circleCore.color = hardColor;
		}
		else
		{
			isNormal = true;

			circleFrame.transform.localPosition = new Vector3(normalCirclePos, 0, 0);

			normalBG.fillAmount = 1;
			normalLabel.fillAmount = 1;

			circleCore.color = normalColor;
		}
	}

	private void Start () {}
	private void Update () {}


	//---------------------------------------------------------------
	// ボタン
	//---------------------------------------------------------------
	private void OnButton(GameObject btn)
	{
		//難易度変更
		if (isNormal == true)
		{
			iTween.MoveTo(circleFrame.gameObject, iTween.Hash(
				"x",		hardCirclePos,
				"islocal",	true,
				"time",		0.5f,
				"easetype",	iTween.EaseType.easeInOutQuad
			));

			// iTween sends each value it interpolates from 1 to 0 to OnUpdateBGFill on this object
			// by name, so renaming that method leaves the fill unanimated.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from",		1f,
				"to",		0f,
				"time",		0.5f,
				"easetype",	iTween.EaseType.easeInOutQuad,
				"onupdate",	"OnUpdateBGFill"
			));

			// The caption fill starts 0.05 s after the background fill, so it trails it; the
			// hard-to-normal branch below has no delay.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from",		1f,
				"to",		0f,
				"time",		0.5f,
				"delay",	0.05f,
				"easetype",	iTween.EaseType.easeInOutQuad,
				"onupdate",	"OnUpdateCaptionFill"
			));

			{
				// AddComponent puts a new TweenColor on the core for every press, and it blends
				// the colour from normalColor to hardColor over 0.5 s.
				TweenColor component = circleCore.gameObject.AddComponent<TweenColor> ();
				
				component.from =	normalColor;
				component.to =		hardColor;
				component.duration = 0.5f;
			}
		}
		else
		{
			iTween.MoveTo(circleFrame.gameObject, iTween.Hash(
				"x",		normalCirclePos,
				"islocal",	true,
				"time",		0.5f,
				"easetype",	iTween.EaseType.easeInOutQuad
			));

			iTween.ValueTo(gameObject, iTween.Hash(
				"from",		0f,
				"to",		1f,
				"time",		0.5f,
				"easetype",	iTween.EaseType.easeInOutQuad,
				"onupdate",	"OnUpdateBGFill"
			));

			iTween.ValueTo(gameObject, iTween.Hash(
				"from",		0f,
				"to",		1f,
				"time",		0.5f,
				"easetype",	iTween.EaseType.easeInOutQuad,
				"onupdate",	"OnUpdateCaptionFill"
			));

			{
				TweenColor component = circleCore.gameObject.AddComponent<TweenColor> ();

				component.from =	hardColor;
				component.to =		normalColor;
				component.duration =0.5f;
			}
		}

		// The flag flips and the Area scene change is requested right after the tweens are
		// started, not when the 0.5 s animations end.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard = !Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard;
		SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
	}

	private void OnUpdateBGFill(float value)
	{
		normalBG.fillAmount = value;
	}

	private void OnUpdateCaptionFill(float value)
	{
		normalLabel.fillAmount = value;
	}
}
