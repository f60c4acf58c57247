/*
 * Lays out a character's information panel: the name, parameter and skill windows, a bust image
 * and a model view. It has a full and a simple layout whose heights differ. It also toggles
 * between a 3D emphasis, with the bust dimmed behind the model, and a 2D emphasis, with the bust
 * in front and the model dimmed. Each switch replaces the bust's TweenColor and slides the name
 * window.
 */
using UnityEngine;

public class UI_GachaCharaInformation : MonoBehaviour
{
    [SerializeField]
    private UISprite bg;
    public GameObject button;
	public UIPanel panel;
    public UITexture bastup;
    public UITexture modelView;
    public UISprite modelBasePlate;
    public UI_GachaCharaNameWindow nameWindow;
    public UI_GachaCharaParameterWindow parameter;
    public UI_GachaCharaSkillWindow skill;
    [SerializeField]
    private float simpleHeight;
    [SerializeField]
    private float normalHeight;

    /// <summary>
    /// Selects which serialized height Height returns.
    /// </summary>
    private bool isSimple = false;

    /// <summary>
    /// The current emphasis. ChangeDispMode flips it.
    /// </summary>
    private bool is3D = true;

    /// <summary>
    /// The panel is handed to the name window before that window's Setup runs. The method then
    /// resets to the full layout and 3D mode, fading the bust from transparent white toward grey.
    /// </summary>
    public void Setup(GachaMaster.CardAd card)
    {
        nameWindow.panel = panel;
        nameWindow.Setup(card);
        parameter.Setup(card);
        skill.Setup(card);
        bastup.mainTexture = Singleton<ResourceManager>.I.Load(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, card.cId)) as Texture2D;
        is3D = true;
        SetupDisp3D(new Color(1, 1, 1, 0));
        isSimple = false;
        bg.height = 330;
    }

    /// <summary>
    /// Sets the bust and model view alpha to zero and hides the name window. Update calls this
    /// while a character is loading.
    /// </summary>
    public void Hide()
    {
        bastup.alpha = 0;
        modelView.alpha = 0;
        nameWindow.Close();
    }

    /// <summary>
    /// Closes the sub-windows, deactivates the images and the plate, moves the button to y -84 and
    /// shrinks the background from 330 to 220.
    /// </summary>
    public void SetupSimple()
    {
        nameWindow.Close();
        parameter.Close();
        skill.Close();
        bastup.gameObject.SetActive(false);
        modelView.gameObject.SetActive(false);
        modelBasePlate.gameObject.SetActive(false);
        button.transform.localPosition = new Vector3(0.0f, -84.0f, 0.0f);
        isSimple = true;
        bg.height = 220;
    }

    public void ChangeDispMode()
    {
        is3D = !is3D;
        if (is3D)
        {
            SetupDisp3D(new Color(1, 1, 1, 1));
        }
        else
        {
            SetupDisp2D();
        }
    }
    
    /// <summary>
    /// Any existing TweenColor is destroyed before a new one is added, so only one tween drives the
    /// bust colour. The depths put the model (6) above the plate (5) above the bust (4).
    /// </summary>
    private void SetupDisp3D(Color startColor)
    {
        TweenColor tc = bastup.gameObject.GetComponent<TweenColor>();
        if (tc != null)
        {
            Destroy(tc);
        }
        tc = bastup.gameObject.AddComponent<TweenColor>();
        tc.from = startColor;
        tc.to = new Color(0.23f, 0.23f, 0.23f, 1);
        tc.duration = 0.5f;
        tc.SetStartToCurrentValue();
        tc.PlayForward();

        iTween.MoveTo(nameWindow.gameObject, iTween.Hash("x", nameWindow.rightX, "islocal", true, "time", 0.5f));

        modelView.color = new Color(1, 1, 1, 1);
        modelBasePlate.color = new Color(1, 1, 1, 1);

        bastup.depth = 4;
        modelView.depth = 6;
        modelBasePlate.depth = 5;
    }

    /// <summary>
    /// Reverses SetupDisp3D: the bust tweens toward white, the model and plate are greyed to 0.23,
    /// the bust is drawn on top at depth 6, and the name window slides to leftX.
    /// </summary>
    private void SetupDisp2D()
    {
        TweenColor tc = bastup.gameObject.GetComponent<TweenColor>();
        if (tc != null)
        {
            Destroy(tc);
        }
        tc = bastup.gameObject.AddComponent<TweenColor>();
        tc.from = new Color(0.23f, 0.23f, 0.23f, 1);
        tc.to = new Color(1, 1, 1, 1);
        tc.duration = 0.5f;

        iTween.MoveTo(nameWindow.gameObject, iTween.Hash("x", nameWindow.leftX, "islocal", true, "time", 0.5f));

        modelView.color = new Color(0.23f, 0.23f, 0.23f, 1);
        modelBasePlate.color = new Color(0.23f, 0.23f, 0.23f, 1);

        bastup.depth = 6;
        modelView.depth = 5;
        modelBasePlate.depth = 4;
    }

    /// <summary>
    /// Replaces the bust tween with one fading from half to zero alpha. onComplete runs immediately
    /// within this call, not when the fade ends.
    /// </summary>
    public void Close(System.Action onComplete)
    {
        TweenColor tc = bastup.gameObject.GetComponent<TweenColor>();
        if (tc != null)
        {
            Destroy(tc);
        }
        tc = bastup.gameObject.AddComponent<TweenColor>();
        tc.from = new Color(1, 1, 1, 0.5f);
        tc.to = new Color(1, 1, 1, 0);
        tc.duration = 0.5f;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Returns simpleHeight after SetupSimple and normalHeight after Setup.
    /// </summary>
    public float Height
    {
        get
        {
            return isSimple ? simpleHeight : normalHeight;
        }
    }
}
