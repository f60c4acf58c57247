/*
 * Drives the shared overlay UI: the download gauge, connecting and waiting indicators, modal and
 * continue dialogs, a sliding line banner, the talk view, a touch blocker and the hint window.
 * Awake instantiates the dialog and talk prefabs under layer parents picked by the Layer enum, and
 * Open must then run to reset their visibility and call Init on four of the dialogs. Each frame
 * Update steps the four indicator helpers in turn; each helper ramps its own 0..1 show value
 * toward visible or hidden and reads shared state from NetworkManager, TimeManager and
 * UIManager.CommonUI. Network error codes become dialog text through GetNetworkErrorMessage.
 */
using System.Collections.Generic;
using UnityEngine;


public class UI_Common : UIController {
	/// <summary>
	/// Parent objects indexed by the Layer enum values; Awake reads indices 0, 2, 4 and 6, so the
	/// list needs at least seven entries.
	/// </summary>
	[SerializeField]public List< GameObject > m_ObjectLayer;
	[SerializeField]GameObject m_Fade;
	[SerializeField]UITexture m_FadeTexture;
	[SerializeField]UITexture m_CrossFadeTexture;
	[SerializeField]Collider m_FadeCollider;

	/// <summary>
	/// External request to show the waiting spinner; WaitingInfo ORs it into its visibility test,
	/// and Awake clears it.
	/// </summary>
	public bool IsShowWaiting;

	/// <summary>
	/// Download progress popup run as a small state machine: fade in, track the gauge, hold at
	/// 100%, fade out.
	/// </summary>
	[System.Serializable] public class DownloadingInfo
	{
		/// <summary>
		/// Rate per unit of RealTimeSpan at which m_ShowValue rises while progress is reported and
		/// falls otherwise; with the defaults 1 and -1, a value of 1 drains to 0 after a total
		/// RealTimeSpan of 1.
		/// </summary>
		public float m_ShowValueAdd = 1;
		public float m_ShowValueSub = -1;
		public GameObject m_SpriteRoot;
		public UISprite m_SpriteBG;
		public UISprite m_SpriteParts;
		public UISprite m_SpriteGauge;
		public UILabel m_LabelMessage;
		public UILabel m_LabelProgress;
		public float m_ShowValue = 0;

		//====================================
		#region DownloadingAnimation
		enum State
		{
			None,
			Pop,
			UpdateGauge,
			WailProgress,
			PopOut,
			
		}
		/// <summary>
		/// Current animation stage; mInTween stops a stage's tween being restarted on every frame
		/// and is cleared whenever the stage changes, so the next stage starts its tween once.
		/// </summary>
		State mState;
		//---------------------------------------
		bool mInTween ;
		//---------------------------------------
		public void Update()
		{
			// A negative progress means no download is reported; zero or more counts as an active
			// download.
			float value = Singleton<NetworkManager>.I.GetDownloadProgress();
			bool isShow= (value >= 0); 

			m_ShowValue += isShow==true? m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan:
										 m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan;
			m_ShowValue = Mathf.Clamp01(m_ShowValue);

			// Because isShow only needs m_ShowValue above 0, the popup appears on the first frame
			// of a download, while hiding waits until the value has drained to 0, which keeps
			// brief gaps in progress from flickering it.
			isShow = (m_ShowValue > 0)  && Singleton<NetworkManager>.I.IsNotPreload();
			// Keeps the background active while any stage other than None is running, so the
			// fade-out can still play after isShow has turned false.
			m_SpriteBG.gameObject.SetActive( isShow || mState != State.None );
			
			// Resets to the idle stage; it captures the isShow of the frame that created it, so
			// when called from PopOut's completion it uses the value from the frame that started
			// that fade.
			System.Action onCompleteLoading = () => {
				m_SpriteBG.alpha = 0;
				m_SpriteBG.gameObject.SetActive(isShow);
				iTween.Stop(m_SpriteBG.gameObject);
				mState = State.None;
				mInTween = false;
			};
			
			switch( mState ){
			case State.None:
				if(isShow)
				{
					mState = State.Pop;
					m_SpriteBG.alpha = 0;
					mInTween = false;
				}else{
					onCompleteLoading();
				}
				break;
			case State.Pop:
			{
				System.Action onComplete = () => {
					m_SpriteBG.alpha = 1;
					m_SpriteBG.transform.localScale = Vector3.one;
					mInTween = false;
					mState = State.UpdateGauge;
					iTween.Stop(m_SpriteBG.gameObject);
				};
				
				System.Action<float> OnUpdate = ( val ) => {
					m_SpriteBG.alpha = val;
				};
				// A tween from an earlier frame is still running, so this frame only waits for its
				// onComplete to advance the stage.
				if( mInTween ){
					break;
				}
				mInTween=true;
				m_SpriteBG.gameObject.SetActive( true );
				iTween.Stop(m_SpriteBG.gameObject);
				iTween.ValueTo( m_SpriteBG.gameObject,iTween.Hash(
					"from"		, 0
					,"to"		, 1
					,"time"		, 0.5f
					,"ignoretimescale"	, true
					,"onupdate"	, OnUpdate
					,"oncomplete", onComplete
					,"easetype"	, iTween.EaseType.easeOutSine
				));
			}
				break;
			case State.UpdateGauge:
				// The show value has drained to 0, so the gauge is forced full and the fade-out
				// begins.
				if(!isShow)
				{
					mState = State.PopOut;
					m_SpriteGauge.fillAmount=1;
					mInTween = false;
				}else{
					// Progress may turn negative while the popup is still shown during its drain;
					// the gauge then shows full instead of a negative fill.
					if( value < 0 ){
						value = 1;
					}
					m_SpriteGauge.fillAmount	= value;
					// Percent is truncated, not rounded: a progress of 0.537 shows 53.
					m_LabelProgress.text 		= string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_DOWNLOAD_PROGRESS),((int)(value*100)));
					if(value>=1){
						mState = State.WailProgress;
						mInTween = false;
					}
				}
				break;
			case State.WailProgress:
			{
				System.Action onComplete = () => {
					mState = State.PopOut;
					mInTween = false;
					iTween.Stop(m_SpriteBG.gameObject);
				};
				// A new download started during the hold, so the gauge goes back to tracking
				// progress and the hold tween is stopped.
				if(value<1){
					iTween.Stop(m_SpriteBG.gameObject);
					mState = State.UpdateGauge;
					mInTween = false;
					break;
				}
				if( mInTween ){
					break;
				}
				mInTween=true;
				System.Action<float> OnUpdate = ( v ) => {
				};
				// A do-nothing tween used only as a 3 second timer on real time; its onComplete
				// moves to PopOut.
				iTween.ValueTo( m_SpriteBG.gameObject,iTween.Hash(
					"from"		, 0
					,"to"		, 1
					,"time"		, 3f
					,"onupdate"	, OnUpdate
					,"oncomplete", onComplete
					,"ignoretimescale"	, true
					
				));
			}
				break;
			case State.PopOut:
			{
				// The fade-out ends by hiding the background and then running onCompleteLoading,
				// which may activate it again with alpha 0 if isShow was true on the frame the
				// fade began.
				System.Action onComplete = () => {
					m_SpriteBG.gameObject.SetActive(false);
					mInTween = false;
					mState = State.None;
					iTween.Stop(m_SpriteBG.gameObject);
					onCompleteLoading();

				};
				System.Action<float> OnUpdate = ( val ) => {
					m_SpriteBG.alpha = val;
				};
				if( mInTween){
					break;
				}
				mInTween=true;
				iTween.Stop(m_SpriteBG.gameObject);
				iTween.ValueTo( m_SpriteBG.gameObject,iTween.Hash(
					"from"		, 1
					,"to"		, 0
					,"time"		, 0.4f
					,"ignoretimescale"	, true
					,"onupdate"	, OnUpdate
					,"oncomplete", onComplete
					,"easetype"	, iTween.EaseType.easeOutSine
				));
			}
				break;
			} //switch
		}
		#endregion

	}
	
	[System.Serializable] public class ConnectingInfo
	{
		public float m_ShowValueAdd = 1;
		public float m_ShowValueSub = -1;
		public UILabel m_LabelMessage;
		public float m_ShowValue = 0;
		
		//====================================
		public void Update()
		{
			// Same ramp as the download popup, but driven by whether the network is connecting.
			m_ShowValue += Singleton<NetworkManager>.I.IsConnecting()? m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan:
																		m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan;
			m_ShowValue = Mathf.Clamp01(m_ShowValue);
			
			bool isShow = (m_ShowValue > 0) && Singleton<NetworkManager>.I.IsNotPreload();
			m_LabelMessage.gameObject.SetActive( isShow );
			if(isShow){
				// Alpha follows the ramp, so the label fades in and out over the ramp's duration.
				m_LabelMessage.alpha = m_ShowValue;
			}

		}
	}
	/// <summary>
	/// Its Update only keeps the loading label hidden; the rate and show fields are not read here.
	/// </summary>
	[System.Serializable] public class LoadingInfo
	{
		public float m_ShowValueAdd = 1;
		public float m_ShowValueSub = -1;
		public UILabel m_LabelMessage;
		public float m_ShowValue = 0;
		
		//====================================
		public void Update()
		{
			m_LabelMessage.gameObject.SetActive( false);
		}
	}

	[System.Serializable] public class WaitingInfo
	{
		public UISprite m_SpriteAnimation;
		public float m_ShowValue;

		public float m_SpriteAnimationDir = 1;
		public float m_ShowValueAdd = 1;
		public float m_ShowValueSub = -1;
		
		//====================================
		public void Update()
		{
			
			// Shows when the fade texture is fully opaque or the frontal collider is active, but
			// only while the current dialog is closed.
			bool isShow =(Singleton<UIManager>.I.CommonUI.FadeTexture.color.a >= 1 
			              || Singleton<UIManager>.I.CommonUI.FrontalCollider) 
			             && !Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable();

			// An active cross-fade plane also shows the spinner, even when a dialog is open, since
			// this term is ORed in after the dialog check.
			if( Singleton<TransitionManager>.IsValid() && Singleton<TransitionManager>.I.crossFadePlane != null ) {
				isShow	|= Singleton<TransitionManager>.I.crossFadePlane.gameObject.activeSelf;
			}

			// IsShowWaiting and a non-preload connection are ORed in last and likewise ignore an
			// open dialog.
			isShow |= Singleton<UIManager>.I.CommonUI.IsShowWaiting
			        ||(Singleton<NetworkManager>.I.IsConnecting() 
				        && Singleton<NetworkManager>.I.IsNotPreload());

			m_ShowValue += isShow ? 	m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan:
										m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan;
			m_ShowValue = Mathf.Clamp01(m_ShowValue);

			// The sprite's alpha equals the ramp, so it fades rather than popping on or off.
			isShow = m_ShowValue > 0;
			m_SpriteAnimation.gameObject.SetActive(  isShow );
			m_SpriteAnimation.alpha		= m_ShowValue;
		}
	}

	[SerializeField] DownloadingInfo m_DownloadingInfo;
	[SerializeField] ConnectingInfo m_ConnectingInfo;
	[SerializeField] LoadingInfo m_LoadingInfo;
	[SerializeField] WaitingInfo m_WaitingInfo;


	#region Dialog
	/// <summary>
	/// Created once in Awake and reused; each Open and Close call goes to these same instances.
	/// </summary>
	UI_Dialog m_Dialog = null;
	UI_Dialog m_ContinueDialog = null;
	UI_LineDialog m_WaitForContinueDialog=null;
	UI_CoopContinueDialog m_CoopContinueDialog = null;
	UI_CoopStatus m_CoopStatusDialog = null;

	public UI_Dialog CurrentDialog { get{ return m_Dialog;}}
	public UI_Dialog ContinueDialog { get{ return m_ContinueDialog;}}
	public UI_LineDialog WaitForContinueDialog { get{ return m_WaitForContinueDialog;}}
	public UI_CoopContinueDialog CoopContinueDialog { get{ return m_CoopContinueDialog;}}
	public UI_CoopStatus CoopStatusDialog { get{ return m_CoopStatusDialog;}}
	#endregion

	#region Talk
	UI_Talk m_Talk = null;
	#endregion

	#region VoiceIcon
	//ボイス再生中にタッチ無効アイコン表示用
	[SerializeField] GameObject m_VoiceIcon;
	
	/// <summary>
	/// Getter returns false when no icon is assigned; the setter ignores writes in that case.
	/// </summary>
	public bool VoiceIcon{
		get{ return m_VoiceIcon == null? false : m_VoiceIcon.activeSelf; }
		set{
			if( m_VoiceIcon != null ){
				m_VoiceIcon.gameObject.SetActive( value );
			}
		}
	}
	#endregion

	#region Line Dialog
	/// <summary>
	/// Default settings for OpenLineDialog: banner slides from 1300 units above to 250 below
	/// centre, holds, then leaves to 1300 below.
	/// </summary>
	public class LineDialogOpenInfo{
		public float m_ScrollSpeed	= 2000;
		public float m_ShowTimeSec	= 2;
		
		public Vector3 m_BeginPosition	= Vector3.up * 1300;
		public Vector3 m_TargetPosition	= Vector3.down * 250;
		public Vector3 m_EndPosition	= Vector3.down * 1300;
		public iTween.EaseType m_InEaseType	=  iTween.EaseType.easeOutExpo;
		public iTween.EaseType m_OutEaseType	=  iTween.EaseType.easeInExpo;
	}

	[SerializeField]public GameObject				m_LineDialog = null;
	[SerializeField]UILabel				m_LineDialogText = null;
	/// <summary>
	/// Shared defaults used by the one-argument OpenLineDialog overload.
	/// </summary>
	LineDialogOpenInfo m_GlobalLineDialogOpenInfo =new LineDialogOpenInfo();
	#endregion

	#region FrontalCollider
	//操作をブロックするデフォルトのCollider
	//ピッキング処理などで一時的にブロックしたい場合に使用
	[SerializeField]Collider m_FrontalCollider;
	[SerializeField]UISprite m_SpriteFrontalCollider;
	
	/// <summary>
	/// Getter reads activeInHierarchy while the setter writes the object's own active flag, so it
	/// still reads false after being set true if a parent is inactive.
	/// </summary>
	public bool FrontalCollider
	{
		get{ return m_FrontalCollider.gameObject.activeInHierarchy; }
		set{ m_FrontalCollider.gameObject.SetActive( value ); }
	}
	
	public bool FrontalColliderSpriteVisible
	{
		get{ return m_SpriteFrontalCollider.enabled; }
		set{ m_SpriteFrontalCollider.enabled = value; }
	}
	#endregion

	#region Hint
	[SerializeField] UISprite m_WindowHint;
	[SerializeField] UILabel m_LabelHint;
	[SerializeField] UITexture m_TextureHint;
	/// <summary>
	/// Setting false only hides the window; setting true shows the next hint from the saved
	/// rotation.
	/// </summary>
	public bool Hint
	{
		set
		{
			if (!value) 
			{
				m_WindowHint.gameObject.SetActive(false);
				return;
			}

			// The saved value is used as this hint's index and HintTable is indexed with it
			// directly, so it must already lie in 0..Length-1.
			int hintId = Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint;
			// Pre-increments then wraps, storing the index for next time: with 61 entries a saved
			// 60 becomes 61 % 61 = 0.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint  = ++Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint % HintTable.Length;

			Message.Common_msg messageId = HintTable[hintId].msgId;
			bool isImageDownLoad = HintTable[hintId].isImageDownLoad;

			// When the account token is empty or the tutorial check is true, a fixed text-only
			// hint is shown, though the saved index has still advanced.
			if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token) || Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestDream())
			{
				//ログインしていないとき、チュートリアル中はTips1固定
				messageId = Message.Common_msg.HINT_31;	//Tips1
				isImageDownLoad = false;
			}

			m_LabelHint.text = Singleton<MessageManager>.I.GetMessage(messageId);

			// Releases resources loaded for this window, then clears the texture so a previous
			// hint's image is not laid out with the new text.
			Singleton<ResourceManager>.I.Unload(m_WindowHint);
			m_TextureHint.mainTexture = null;

			if (isImageDownLoad)
			{
				// The image file name is the table index padded to three digits, so index 5 loads
				// img_hint005.png.
				Singleton<ResourceManager>.I.LoadAsyncRequest("TexturesDL/Tips/img_hint" + hintId.ToString("000") + ".png",
				                                              m_WindowHint,
				                                              (r) =>
				                                              {
					Texture2D tex = r.asset as Texture2D;
					// A failed or non-texture load leaves the texture empty, and the layout below
					// then places the text alone.
					if(tex!=null && m_TextureHint!=null){
						m_TextureHint.mainTexture = tex;
					}
					UpdateTipsWindowSizePosition();
				},
				                                              true, false);
			}else
			{
				UpdateTipsWindowSizePosition();
			}
		}
	}

	/// <summary>
	/// Lays out the hint window top-down from fixed offsets and sizes it to fit the label; called
	/// after the image load or directly when there is no image.
	/// </summary>
	private void UpdateTipsWindowSizePosition()
	{
		if(m_WindowHint!=null){
			m_WindowHint.gameObject.SetActive(true);
		}

		if (m_TextureHint != null)
		{
			if (m_TextureHint.mainTexture != null)
			{
				m_TextureHint.gameObject.SetActive(true);

				//画像の縦横比を元にサイズを計算し直す
				m_TextureHint.MakePixelPerfect();
				
				//メッセージ
				m_TextureHint.transform.localPosition = new Vector3(0, 49 * -1, 0);
				// The label starts 24 units under the image: with an image 200 high it sits at y =
				// -49 - 200 - 24 = -273.
				m_LabelHint.transform.localPosition = m_TextureHint.transform.localPosition + new Vector3(0, m_TextureHint.height * -1 - 24, 0f);
			}
			else
			{
				m_TextureHint.gameObject.SetActive(false);

				//メッセージ
				m_LabelHint.transform.localPosition = new Vector3(0, 49 * -1, 0);
			}
		}

		//Windowサイズ調整
		if (m_WindowHint != null)
		{
			// Height spans from the label's position to its bottom plus 48 units of padding: a
			// text-only label at -49 that is 100 high gives |-49 - 148| = 197, and the window is
			// centred at y = 98.5.
			float window_hight = Mathf.Abs(m_LabelHint.transform.localPosition.y - (m_LabelHint.height + 48));
			m_WindowHint.height = (int)window_hight;
			m_WindowHint.transform.localPosition = new Vector3(0, window_hight * 0.5f, 0);
			
		}
	}

	/// <summary>
	/// Pairs a hint message with whether it also has a downloadable image.
	/// </summary>
	class Tips
	{
		public Message.Common_msg msgId;
		public bool isImageDownLoad;
		public Tips(Message.Common_msg msgId, bool isImageDownLoad)
		{
			this.msgId = msgId;
			this.isImageDownLoad = isImageDownLoad;
		}
	}
	/// <summary>
	/// Array position is the saved rotation index and the number used in the image file name, so
	/// reordering entries changes which image goes with which message.
	/// </summary>
	static Tips[] HintTable = new Tips[]
	{ 
		new Tips(Message.Common_msg.HINT_00, false),	//Tips2
		new Tips(Message.Common_msg.HINT_01, true),		//Tips3
		new Tips(Message.Common_msg.HINT_02, true),		//Tips4
		new Tips(Message.Common_msg.HINT_03, true),		//Tips5
		new Tips(Message.Common_msg.HINT_04, true),		//Tips6
		new Tips(Message.Common_msg.HINT_05, true),		//Tips7
		new Tips(Message.Common_msg.HINT_06, true),		//Tips8
		new Tips(Message.Common_msg.HINT_07, false),	//Tips9
		new Tips(Message.Common_msg.HINT_08, false),	//Tips10
		new Tips(Message.Common_msg.HINT_09, false),	//Tips11
		new Tips(Message.Common_msg.HINT_10, false),	//Tips12
		new Tips(Message.Common_msg.HINT_11, false),	//Tips13
		new Tips(Message.Common_msg.HINT_12, false),	//Tips14
		new Tips(Message.Common_msg.HINT_13, false),	//Tips15
		new Tips(Message.Common_msg.HINT_14, false),	//Tips16
		new Tips(Message.Common_msg.HINT_15, false),	//Tips17
		new Tips(Message.Common_msg.HINT_16, false),	//Tips18
		new Tips(Message.Common_msg.HINT_17, false),	//Tips19
		new Tips(Message.Common_msg.HINT_18, false),	//Tips20
		new Tips(Message.Common_msg.HINT_19, false),	//Tips21
		new Tips(Message.Common_msg.HINT_20, false),	//Tips22
		new Tips(Message.Common_msg.HINT_21, false),	//Tips23
		new Tips(Message.Common_msg.HINT_22, false),	//Tips24
		new Tips(Message.Common_msg.HINT_23, false),	//Tips25
		new Tips(Message.Common_msg.HINT_24, false),	//Tips26
		new Tips(Message.Common_msg.HINT_25, false),	//Tips27
		new Tips(Message.Common_msg.HINT_26, false),	//Tips28
		new Tips(Message.Common_msg.HINT_27, false),	//Tips29
		new Tips(Message.Common_msg.HINT_28, false),	//Tips30
		new Tips(Message.Common_msg.HINT_29, false),	//Tips31
		new Tips(Message.Common_msg.HINT_30, true),		//Tips32
		new Tips(Message.Common_msg.HINT_31, false),	//Tips33
		new Tips(Message.Common_msg.HINT_32, true),		//Tips34
		new Tips(Message.Common_msg.HINT_33, true),		//Tips35
		new Tips(Message.Common_msg.HINT_34, true),		//Tips36
		new Tips(Message.Common_msg.HINT_35, true),		//Tips37
		new Tips(Message.Common_msg.HINT_36, true),		//Tips38
		new Tips(Message.Common_msg.HINT_37, true),		//Tips39
		new Tips(Message.Common_msg.HINT_38, true),		//Tips40
		new Tips(Message.Common_msg.HINT_39, true),		//Tips41
		new Tips(Message.Common_msg.HINT_40, true),		//Tips42
		new Tips(Message.Common_msg.HINT_41, true),		//Tips43
		new Tips(Message.Common_msg.HINT_42, true),		//Tips44
		new Tips(Message.Common_msg.HINT_43, false),	//Tips45
		new Tips(Message.Common_msg.HINT_44, false),	//Tips46
		new Tips(Message.Common_msg.HINT_45, false),	//Tips47
		new Tips(Message.Common_msg.HINT_46, false),	//Tips48
		new Tips(Message.Common_msg.HINT_47, false),	//Tips49
		new Tips(Message.Common_msg.HINT_48, false),	//Tips50
		new Tips(Message.Common_msg.HINT_49, false),	//Tips51
		new Tips(Message.Common_msg.HINT_50, false),	//Tips52
		new Tips(Message.Common_msg.HINT_51, false),	//Tips53
		new Tips(Message.Common_msg.HINT_52, false),	//Tips54
		new Tips(Message.Common_msg.HINT_53, false),	//Tips55
		new Tips(Message.Common_msg.HINT_54, false),	//Tips56
		new Tips(Message.Common_msg.HINT_55, false),	//Tips57
		new Tips(Message.Common_msg.HINT_56, false),	//Tips58
		new Tips(Message.Common_msg.HINT_57, false),	//Tips59
		new Tips(Message.Common_msg.HINT_58, false),	//Tips60
		new Tips(Message.Common_msg.HINT_59, false),	//Tips61
		new Tips(Message.Common_msg.HINT_60, false),	//Tips62
	};

	#endregion

	[SerializeField]UI_TouchEffect m_TouchEffect;

	//====================================

#region LifeCycle
	void Awake()
	{
		IsShowWaiting = false;

		#region Talk
		{
			// Each prefab is parented under its layer and reset to unit scale and zero local
			// position so it lines up with its parent.
			GameObject obj = UnityEngine.Object.Instantiate( Resources.Load("UI/Prefabs/UI_Talk") ) as GameObject;
			obj.transform.parent = m_ObjectLayer[(int)Layer.NotSystemGUI].transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			
			m_Talk = obj.GetComponent<UI_Talk>();
		}
		#endregion

		#region Dialog
		{
			// Two instances come from the same dialog prefab: this one under PriorityHigh serves
			// OpenDialog, the one under PriorityLow serves the continue dialog.
			GameObject obj = UnityEngine.Object.Instantiate( Resources.Load("UI/Prefabs/UI_Dialog") ) as GameObject;
			obj.transform.parent = m_ObjectLayer[(int)Layer.PriorityHigh].transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			
			m_Dialog = obj.GetComponent<UI_Dialog>();
		}
		{
			GameObject obj = UnityEngine.Object.Instantiate( Resources.Load("UI/Prefabs/UI_Dialog") ) as GameObject;
			obj.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_ContinueDialog = obj.GetComponent<UI_Dialog>();
		}
		{
			GameObject obj = UnityEngine.Object.Instantiate( Resources.Load("UI/Prefabs/UI_LineDialog") ) as GameObject;
			obj.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_WaitForContinueDialog = obj.GetComponent<UI_LineDialog>();
		}
		{
			GameObject obj = UnityEngine.Object.Instantiate( Resources.Load("UI/Prefabs/UI_CoopContinueDialog") ) as GameObject;
			obj.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_CoopContinueDialog = obj.GetComponent<UI_CoopContinueDialog>();
		}
		{
			GameObject obj = UnityEngine.Object.Instantiate( Resources.Load("UI/Prefabs/UI_CoopStatus") ) as GameObject;
			obj.transform.parent = m_ObjectLayer[(int)Layer.WallText].transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_CoopStatusDialog = obj.GetComponent<UI_CoopStatus>();
		}
		#endregion
	}

	/// <summary>
	/// Steps the indicators every frame; each depends on its own show value persisting between
	/// frames.
	/// </summary>
	void Update()
	{
		//コネクションサインの表示
		m_DownloadingInfo.Update();
		m_ConnectingInfo.Update();
		m_LoadingInfo.Update();
		m_WaitingInfo.Update();
	}
#endregion

	#region 初期化
	/// <summary>
	/// Resets every overlay to hidden and initialises the four dialogs created in Awake, then
	/// reports success synchronously; the coop status view is only hidden, not initialised.
	/// </summary>
	public override void Open( System.Action<bool> onComplete ) 
	{
		gameObject.SetActive( true );


		m_Fade.SetActive( false );
		
		m_Dialog.Init();
		m_ContinueDialog.Init();
		m_WaitForContinueDialog.Init();
		m_CoopContinueDialog.Init();
		
		m_Talk.gameObject.SetActive( false );
		m_LineDialog.gameObject.SetActive( false );
		m_CoopStatusDialog.gameObject.SetActive( false );

		m_FrontalCollider.gameObject.SetActive( false );
		m_WindowHint.gameObject.SetActive(false);
		m_TouchEffect.gameObject.SetActive(false);
		
		m_VoiceIcon.gameObject.SetActive( false );

		if( onComplete != null ){
			onComplete( true );
		}
	}
	#endregion
	
	#region Common
	//すべての付帯UIを閉じる
	public void CloseAll()
	{
		CloseDialog(Dialog.Result.No);
		CloseLineDialog();
		CloseCoopStatusDialog();
		CloseTalk();
	}
	#endregion

	#region Dialog
	//Networkのerrorをメッセージに展開
	public void OpenDialog( Dialog.Type type, App.Network.Error errorCode, System.Action<Dialog.Result> onComplete=null)
	{
		// The error code is appended as eight zero-padded digits, so code 404 shows as 00000404.
		string body = GetNetworkErrorMessage(errorCode) + "\n" + ((int)errorCode).ToString("D8");
		if(type == Dialog.Type.YesNo)
		{
			// Only yes/no dialogs get the extra prompt line after a blank line.
			body += "\n\nリトライしますか？";
		}
		OpenDialog( type, body, onComplete );
	}

	public void OpenDialog( Dialog.Type type, string body, System.Action<Dialog.Result> onComplete=null)
	{
		m_Dialog.Open( type, body, onComplete );
	}
	public void CloseDialog( Dialog.Result result )
	{
		// Closing an already closed dialog does nothing, so CloseAll can call this at any time.
		if( m_Dialog.IsEnable() )  m_Dialog.Close( result );
	}

	public void OpenContinueDialog( string body, System.Action<Dialog.Result> onComplete=null)
	{
		m_ContinueDialog.Open( Dialog.Type.YesNo, body, onComplete );
	}
	
	public void CloseContinueDialog( )
	{
		if( m_ContinueDialog.IsEnable() )
		{
			// The handle is cleared first so the forced No closes the dialog without running it.
			m_ContinueDialog.m_CompleteHandle = null;
			m_ContinueDialog.Close( Dialog.Result.No);
		}
	}

	public void OpenWaitForContinueDialog()
	{
		// Uses float.MaxValue as show time with the same positions as this class's own
		// LineDialogOpenInfo defaults.
		UI_LineDialog.LineDialogOpenInfo info = new UI_LineDialog.LineDialogOpenInfo()
		{
			m_ShowTimeSec	= float.MaxValue
			,m_BeginPosition = Vector3.up * 1300
			,m_TargetPosition= Vector3.down * 250
			,m_EndPosition	= Vector3.down * 1300
		};
		
		string text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_WAIT_FOR_CONTINUE);
		
		m_WaitForContinueDialog.Open(text, info, null);
	}
	public void CloseWaitForContinueDialog( )
	{
		if( m_WaitForContinueDialog.IsEnable() )
		{
			m_WaitForContinueDialog.Close();
		}
	}

	public void OpenCoopContinueDialog( string userName, int jewelNum ,int remainContinueCount ,System.Action<UI_CoopContinueDialog.ButtonType> onButton=null, System.Action onComplete=null)
	{
		m_CoopContinueDialog.Open(userName, jewelNum, remainContinueCount, onButton, onComplete );
	}
	
	public void CloseCoopContinueDialog( )
	{
		if( m_CoopContinueDialog.IsEnable() )
		{
			m_CoopContinueDialog.Close();
		}
	}

	#endregion

	#region CoopStatus
	public void OpenCoopStatusDialog()
	{
		m_CoopStatusDialog.Open();
	}
	

	public void CloseCoopStatusDialog()
	{
		if( m_CoopStatusDialog.IsEnable() )
		{
			m_CoopStatusDialog.Close();
		}
	}
	#endregion

	#region Talk
	/// <summary>
	/// The single UI_Talk instance is reused, so opening again replaces the previous completion
	/// callback.
	/// </summary>
	public UI_Talk OpenTalk( string fileName, GameObject owner, System.Action onComplete=null)
	{
		m_Talk.gameObject.SetActive( true );
		
		m_Talk.m_OnComplete = onComplete;
		m_Talk.m_AutoDestroy = true;

		m_Talk.Open( fileName, owner );

		return m_Talk;
	}

	public void CloseTalk()
	{
		// The callback is cleared before closing so a forced close does not invoke it.
		m_Talk.m_OnComplete = null;
		m_Talk.Close( );
		m_Talk.gameObject.SetActive( false );
	}
	#endregion

	#region LineDialog
	public void OpenLineDialog( string text, System.Action onComplete=null )
	{
		OpenLineDialog( text, m_GlobalLineDialogOpenInfo, onComplete );
	}
	
	/// <summary>
	/// Two-stage move at a fixed speed: with the defaults, Begin to Target covers 1550 units at
	/// 2000 per second, about 0.78 s, then after ShowTimeSec it slides to End.
	/// </summary>
	public void OpenLineDialog( string text, LineDialogOpenInfo info, System.Action onComplete=null )
	{
		// Both stages share the tween name, so this call and CloseLineDialog can reach whichever
		// stage is running before a new banner starts.
		iTween.StopAndCompleteByName( m_LineDialog.gameObject , "OpenLineDialog" );
		
		m_LineDialog.gameObject.SetActive( true );
		m_LineDialog.transform.localPosition = info.m_BeginPosition;
		m_LineDialogText.text = text;
		iTween.MoveTo( m_LineDialog.gameObject, iTween.Hash(
			"name"			, "OpenLineDialog"
			,"position"	, info.m_TargetPosition
			,"speed"		, info.m_ScrollSpeed
			,"islocal"		, true
			,"easetype"		, info.m_InEaseType
			,"oncomplete"	, new System.Action(()=>{
				
				iTween.MoveTo( m_LineDialog.gameObject, iTween.Hash(
					"name"			, "OpenLineDialog"
					,"position"	, info.m_EndPosition
					,"delay"		, info.m_ShowTimeSec
					,"speed"		, info.m_ScrollSpeed
					,"islocal"		, true
					,"easetype"		, info.m_OutEaseType
					,"oncomplete"	, new System.Action(()=>{
						// The caller's callback runs before the banner is hidden.
						if( onComplete != null ){
							onComplete( );
						}
						m_LineDialog.gameObject.SetActive( false );
					})
                ));
			})
        ));
	}
	
	public void CloseLineDialog()
	{
		iTween.StopAndCompleteByName( m_LineDialog.gameObject , "OpenLineDialog" );
	}
	#endregion

	#region TouchableCollider
	public void OpenTouchEffect(){
		m_TouchEffect.gameObject.SetActive(true);
	}
	public void CloseTouchEffect(){
		m_TouchEffect.gameObject.SetActive(false);
	}
	#endregion

	#region Event
	/// <summary>
	/// Buttons are routed by object name; OK and Yes both close with Yes, and any other name is
	/// ignored.
	/// </summary>
	public void OnClick( GameObject buttonObj )
	{
		switch(buttonObj.name)
		{
		case "Button (OK) Dialog":
			CloseDialog(Dialog.Result.Yes);
			break;
		case "Button (Yes) Dialog":
			CloseDialog(Dialog.Result.Yes);
			break;
		case "Button (No) Dialog":
			CloseDialog(Dialog.Result.No);
			break;
		default:
			break;
		}
	}
	#endregion

	/// <summary>
	/// Groups many transport and decoding errors under one communication message and timeouts under
	/// another; any other code looks up a message whose name matches the error name.
	/// </summary>
	public static string GetNetworkErrorMessage( App.Network.Error errorCode )
	{
		string enumName = string.Empty;

		switch ( errorCode )
		{
		case App.Network.Error.SignatureIsNull:
		case App.Network.Error.VerifySignatureFailed:
		case App.Network.Error.InvalidSignature:
		case App.Network.Error.Unknown:
		case App.Network.Error.InvalidURL:
		case App.Network.Error.NullRequest:
		case App.Network.Error.DecodeFailed:
		case App.Network.Error.EmptyRecord:
		case App.Network.Error.AssetNotFound:
		case App.Network.Error.AssetLoadFailed:
		case App.Network.Error.DecryptFailed:
		case App.Network.Error.DecryptResponceIsNull:
		case App.Network.Error.None:
		case App.Network.Error.UncompressFailed:
		case App.Network.Error.DebugForceError:
		case App.Network.Error.DetectHttpError:
		case App.Network.Error.DetectAssetHttpError:
			enumName = "ERR_COMUNICATION";
			break;
		
		case App.Network.Error.TimeOut:
			enumName = "ERR_TIMEOUT";
			break;

		default:
			enumName = errorCode.ToString();
			break;

		}


		Message.Common_msg messageId = Message.Common_msg.ERR_UNKNOWN;
		try {
			// Enum.Parse throws when no message has that name, and the catch falls back to
			// ERR_UNKNOWN.
			messageId = (Message.Common_msg)System.Enum.Parse( typeof(Message.Common_msg), enumName);
		} catch {
			messageId = Message.Common_msg.ERR_UNKNOWN;
		}


		string message = Singleton<MessageManager>.I.GetMessage( messageId);
		// An empty text for a found id also falls back to the unknown-error message.
		if( string.IsNullOrEmpty(message) )
		{
			return Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_UNKNOWN );
		}
		return message;
	}

    public UITexture FadeTexture  { get { return m_FadeTexture; } }
    public UITexture CrossFadeTexture  { get { return m_CrossFadeTexture; } }
    public Collider FadeCollider    { get { return m_FadeCollider; } }

	/// <summary>
	/// Values are indices into m_ObjectLayer, so the list order in the scene must follow this
	/// numbering.
	/// </summary>
	public enum Layer : int
	{
		NotSystemGUI	= 0,
		Filter_Collider	= 1,//入力を止める
		WallText		= 2,	//警告文等
		dummy3			= 3,	//注目UI
		PriorityLow 	= 4,	
		PriorityMiddle 	= 5,	
		PriorityHigh 	= 6,	
		dummy7 			= 7,	
		dummy8 			= 8,	
		Overlay			= 9,	//階層化されないGUI
		Max				= 10,	
	};
}
