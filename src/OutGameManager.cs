/*
 * Runs the out-of-game side of the app. At startup a chain of states creates the menu, loads the
 * asset version and master data, waits for messages and effects, then opens the default scene.
 * Each later ChangeScene fades to black. A coroutine then runs the stored m_CloseGroup teardown,
 * unloads character assets except the leader's, refreshes the asset bundle version, builds the new
 * scene's UI and fades back in. A non-None m_NextScene marks a change in progress and blocks
 * further changes until the coroutine commits it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Network;

public class OutGameManager : Singleton<OutGameManager>
{
	/// <summary>
	/// Scenes reached through the default branch of ChangeScene_Impl load the prefab UI/Prefabs/UI_
	/// followed by the member name, so Gacha loads UI_Gacha and renaming a member needs a renamed
	/// prefab.
	/// </summary>
	public enum Scene
	{
		None = 0,

		//常駐
		Dream,
		Intro,
		Title,
		World,
		Area,

		Inn,
		Portal,
		Gacha,
		Friend,

		GoToInGame,

		Town,

		CharaEvolu,

		Fatal,
		StartupDownload,
		Result,
	}
	
	Scene m_CurrentScene = Scene.None;
	Scene m_NextScene = Scene.None;

	/// <summary>
	/// This is the scene State_Exec opens once startup loading finishes.
	/// </summary>
	public static Scene m_DefaultScene = Scene.Title;

	public UI_Menu Menu { get; private set; }
	/// <summary>
	/// When set, it receives the fade-out action and decides when to run it. It is cleared when
	/// that action runs, so it applies to one change only.
	/// </summary>
	public Action<Action> m_OnChangeScene;

	UIController m_GroupInn = null;
	UIController m_CurrentGroup = null;

	[SerializeField]
	float m_FadeTimeSec = 0;

	TownManager m_TownManager = null;

	/// <summary>
	/// Holds the teardown for the scene now shown; ChangeScene_Impl sets it and runs it at the
	/// start of the next change.
	/// </summary>
	Action m_CloseGroup = null;

	UIStateContext<State_Base> m_StateContext = new UIStateContext<State_Base>();

	protected override void Awake()
	{
		base.Awake();
		if (Singleton<TransitionManager>.IsValid())
		{
			// A zero fade time makes the screen start black before the first scene fades in.
			Singleton<TransitionManager>.I.FadeOut(0f, 0f, null);
		}
		camera.backgroundColor = Color.black;
	}

	void Start()
	{
		m_StateContext.SetState(new State_Init(this));
	}

	void Update()
	{
		m_StateContext.Update();
	}

	public Scene GetCurrentScene()
	{
		return m_CurrentScene;
	}

	public void ChangeScene(Scene scene, bool forceChange = true)
	{
		// m_NextScene is set only inside fadeOutFunc, so this guard starts blocking once that
		// action has run and stops when ChangeScene_Impl commits the scene.
		if (m_NextScene != Scene.None)
		{
			return;
		}

		if (!forceChange && (m_CurrentScene == scene))
		{
			return;
		}

		Action fadeOutFunc = () =>
		{
			// The tutorial check runs when the fade actually starts, not when ChangeScene was
			// called. While the first-quest tutorial is active, Area is replaced by Intro.
			if( Singleton<GlobalDataManager>.I.m_Tutorial.IsInGameFirstQuestTutorial() &&
				scene == Scene.Area ){
					scene = Scene.Intro;
			}

			m_OnChangeScene = null;
			m_NextScene = scene;

			TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
			info.time = m_FadeTimeSec;
			info.isShowHint = true;

			//デフォルトでタイトル表示を出すため、タイトルに初遷移の場合は遷移ヒントを出さないように
			if(m_NextScene == Scene.Title && m_CurrentScene == Scene.None )
				info.isShowHint = false;

			//インゲームに行く際は遷移ヒントを出さないように
			if( m_NextScene == Scene.GoToInGame)
				info.isShowHint = false;

			// This runs after the screen is fully covered, so the coroutine's teardown and loading
			// happen out of sight.
			info.onComplete = () =>
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				if (Menu != null)
				{
					Menu.CloseAll();
				}

				StartCoroutine(ChangeScene_Impl());
			};

			Singleton<TransitionManager>.I.ColorOut( info );
		};

		if (m_OnChangeScene != null)
		{
			m_OnChangeScene(fadeOutFunc);
		}
		else
		{
			fadeOutFunc();
		}
	}

	IEnumerator ChangeScene_Impl()
	{
		if (m_CloseGroup != null)
		{
			m_CloseGroup();
			m_CloseGroup = null;
		}

		Debug.Log("[OutGame] switch scene: " + m_CurrentScene + " -> " + m_NextScene);

		// Clearing m_NextScene here lets ChangeScene accept new calls while the new scene is still
		// loading below.
		m_CurrentScene = m_NextScene;
		m_NextScene = Scene.None;

		// The three-frame wait lets the previous scene's destroyed objects go away before assets
		// are released.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		if (Singleton<CharacterManager>.IsValid())
		{
			DeckModel.Param deckParam = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
			if (deckParam != null)
			{
				UnitModel.Param leaderUnit = deckParam.HandLeaderUnit;

				List<string> leaderAssetPaths = new List<string>();
				// Collects every asset path of the hand leader's card; all other resources held by
				// CharacterManager are unloaded, so the leader stays loaded across scenes.
				if (leaderUnit.Card != null)
				{
					leaderAssetPaths.Add(leaderUnit.Card.GetImagePath(CardModel.Param.ImageKind.Icon));
					leaderAssetPaths.Add(leaderUnit.Card.GetImagePath(CardModel.Param.ImageKind.Bust));
					leaderAssetPaths.Add(leaderUnit.Card.GetImagePath(CardModel.Param.ImageKind.Full));
					leaderAssetPaths.Add(leaderUnit.Card.GetImagePath(CardModel.Param.ImageKind.Evol));
					leaderAssetPaths.Add(leaderUnit.Card.GetIconMaskPath());
					leaderAssetPaths.Add(leaderUnit.Card.GetModelPath());
					leaderAssetPaths.AddRange(SoundManager.GetAssetVoicePaths(leaderUnit.Card.cId));
				}
				
				var infos = Singleton<ResourceManager>.I.GetResourceInfos(Singleton<CharacterManager>.I);
				var paths = infos.Keys.ToList().FindAll(i => !leaderAssetPaths.Contains(i));
				Singleton<ResourceManager>.I.Unload(paths, Singleton<CharacterManager>.I);
			}
		}
		Singleton<ResourceManager>.I.CheckRemoveAllAsset(false);

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Resources.UnloadUnusedAssets();

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();


		//Asset版数取得
		bool isSuccess = false;
		bool isExec = true;
		// The callback only sets flags and the loop below polls them each frame. A failed request
		// skips the master data update and goes on to build the scene.
		Singleton<NetworkManager>.I.Request<AssetBundleVersionModel>( AssetBundleVersionModel.URL,(ret) =>{
			isSuccess =	( ret.Error == Error.None);
			isExec = false;
		} );
		while( isExec ){
			yield return new WaitForEndOfFrame();
		}

		//情報取得成功していたらマスターデータ更新処理
		if( isSuccess ){
			//マスターデータ最新更新
			isExec = true;
			Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest( ()=>{
				isExec = false;
			});
			while( isExec ){
				yield return new WaitForEndOfFrame();
			}
		}

		switch (m_CurrentScene)
		{
		case Scene.Inn:
			// State_Exec creates the Inn group once and it is kept, so its teardown closes and
			// hides it instead of destroying it.
			m_GroupInn.gameObject.SetActive(true);
			m_CurrentGroup = m_GroupInn;
			m_CloseGroup = () =>
			{
				m_CurrentGroup.Close();
				m_CurrentGroup.gameObject.SetActive(false);
				m_CurrentGroup = null;
			};
			break;

		case Scene.GoToInGame:
			// Hands off to the in-game scene without setting a teardown or fading in here.
			SceneManager.ChangeScene(SceneManager.Scene.InGame);
			yield break;

		case Scene.Town:
		{
			if (m_TownManager == null)
			{
				GameObject townManagerObject = Instantiate(Resources.Load("Town/TownManager")) as GameObject;
				m_TownManager = townManagerObject.GetComponent<TownManager>();
				m_TownManager.transform.parent = this.transform;
			}
			else
			{
				m_TownManager.Resume();
			}
			m_CloseGroup = () =>{
				// Suspend's return value replaces the stored reference, which decides whether the
				// next visit resumes this instance or builds a new one.
				m_TownManager = m_TownManager.Suspend();
				m_CloseGroup = null;
			};
			// The fade-in below is not reached for Town.
			yield break;
		}
		default:
			// Example: Scene.Friend loads UI/Prefabs/UI_Friend, which is placed under the UI root
			// at unit scale.
			GameObject ui = Instantiate(Resources.Load("UI/Prefabs/UI_" + m_CurrentScene.ToString())) as GameObject;
			m_CurrentGroup = ui.GetComponent<UIController>();
			m_CurrentGroup.transform.parent = Singleton<UIManager>.I.UIParent.transform;
			m_CurrentGroup.transform.localScale = Vector3.one;
			m_CloseGroup = () =>
			{
				m_CurrentGroup.Close();

				Destroy(m_CurrentGroup.gameObject);
				m_CurrentGroup = null;
			};
			break;
		}

		if (m_CurrentGroup != null)
		{
			// A false result from Open sends the app to the Fatal scene, which is also loaded
			// through the default branch as UI_Fatal.
			m_CurrentGroup.Open((ret) =>
			{
				if (ret)
				{
					// フェードイン
					TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
					info.time = m_FadeTimeSec;
					Singleton<TransitionManager>.I.ColorIn( info );
				}
				else
				{
					ChangeScene(Scene.Fatal);
				}
			} );
		}

		yield break;
	}

	#region State

	/// <summary>
	/// Each startup state is bound to the OutGameManager that owns the state context.
	/// </summary>
	public abstract class State_Base : StateBase<OutGameManager>
	{
		public State_Base(OutGameManager owner)
			: base(owner)
		{
		}
	}
	
	public class State_Init : State_Base
	{
		public State_Init(OutGameManager owner)
			: base(owner)
		{
		}
		
		/// <summary>
		/// Runs once, as the first state set in Start.
		/// </summary>
		public override void OnEnter(IState prevState)
		{
			// アプリ起動初回のみあるべき処理
			Native.CheckReferrerSendToAppBrowser();

			Singleton<UIManager>.I.CommonUI.OpenTouchEffect();
			Singleton<NetworkManager>.I.LeaveSession();

			RenderSettings.fog = false;
		}
		
		/// <summary>
		/// Moves on at the first update.
		/// </summary>
		public override IState Update()
		{
			return new State_ServerSelect(owner);
		}
	}
	
	public class State_ServerSelect : State_Base
	{
		public State_ServerSelect(OutGameManager owner)
			: base(owner)
		{
		}

		public override void OnEnter(IState prevState)
		{
			// Switches straight to the asset version load on entry and does nothing else.
			owner.m_StateContext.SetState(new State_LoadAssetBundleVersion(owner));
		}
	}
	
	public class State_LoadAssetBundleVersion : State_Base
	{
		public State_LoadAssetBundleVersion(OutGameManager owner)
			: base(owner)
		{
		}
		
		public override void OnEnter(IState prevState)
		{
			// メニュー生成
			if (owner.Menu == null)
			{
				GameObject ui = Instantiate(Resources.Load("UI/Prefabs/UI_Menu")) as GameObject;
				ui.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
				ui.transform.localScale = Vector3.one;
				owner.Menu = ui.GetComponent<UI_Menu>();
			}

			// The state advances to State_LoadMessage only after both the version request and the
			// master data update have called back.
			RequestAssetVersion(() => 
			{
				Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest( ()=>{
					owner.m_StateContext.SetState(new State_LoadMessage(owner));
				});
			});
		}
		
		/// <summary>
		/// After each dialog this method retries itself with the same onSuccess, so the chain
		/// continues only once a request returns no error. A banned user gets the BAN screen and no
		/// retry, so startup stops there.
		/// </summary>
		private void RequestAssetVersion(System.Action onSuccess)
		{
			Singleton<NetworkManager>.I.Request<AssetBundleVersionModel>( AssetBundleVersionModel.URL,(ret) =>{
				switch (ret.Error)
				{
				case App.Network.Error.None:
					onSuccess();
					break;
				
				case App.Network.Error.ERR_MAINTENANCE:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, sel => {
						// The retry waits until the news page is closed.
						Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_News, (v) =>
						{
							RequestAssetVersion(onSuccess);
						} );
					});
					break;
				}
				
				case App.Network.Error.ERR_UPDATE_FORCE:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, sel => {
						Native.launchMyselfMarket();
						RequestAssetVersion(onSuccess);
					});
					break;
				}
				
				case App.Network.Error.ERR_BAN_USER:
				{
					//BAN状態になった方向け表示用処理
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

					GameObject bandUiGo = Instantiate(Resources.Load("UI/Prefabs/UI_BAN")) as GameObject;
					bandUiGo.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[6].transform;
					bandUiGo.transform.localScale = Vector3.one;
					bandUiGo.transform.localPosition = Vector3.zero;

					UI_BAN bandUi = bandUiGo.GetComponent<UI_BAN>();
					bandUi.m_UserId = ret.result.userInfo.id;
					break;
				}

				case App.Network.Error.ERR_RESIGNED_USER:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, sel => {
						RequestAssetVersion(onSuccess);
					});
					break;
				}

				default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, sel => {
						RequestAssetVersion(onSuccess);
					});
					break;
				}
				}
			} );
		}
	}
	
	public class State_LoadMessage : State_Base
	{
		public State_LoadMessage(OutGameManager owner)
			: base(owner)
		{
		}
		
		public override void OnEnter(IState prevState)
		{
			// MessageManager：Unity通信終了後に初期化が行われるため、ここでの制御は無し
		}
		
		public override IState Update()
		{
			// Returns itself, staying in this state, until MessageManager reports ready.
			if( !Singleton<MessageManager>.I.IsReady() ){
				return this;
			}
			return new State_LoadEffect(owner);
		}
	}

	public class State_LoadEffect : State_Base
	{
		public State_LoadEffect(OutGameManager owner)
			: base(owner)
		{
		}

		public override void OnEnter(IState prevState)
		{
			// A load is requested only if effects are not ready, so re-entering does not load
			// twice. Update then waits for IsReady.
			if (!Singleton<EffectManager>.I.IsReady)
			{
				Singleton<EffectManager>.I.LoadRequest();
			}
		}

		public override IState Update()
		{
			if (!Singleton<EffectManager>.I.IsReady)
			{
				return this;
			}
			return new State_Exec(owner);
		}
	}

	public class State_Exec : State_Base
	{
		public State_Exec(OutGameManager owner)
			: base(owner)
		{
		}
		
		public override void OnEnter(IState prevState)
		{
			CallNextScene();
		}
		
		private void CallNextScene()
		{
			// The Inn UI is built once here, left inactive and reused by every later Inn scene.
			if (owner.m_GroupInn == null)
			{
				GameObject ui = Instantiate(Resources.Load("UI/Prefabs/UI_Inn")) as GameObject;
				ui.transform.parent = Singleton<UIManager>.I.UIParent.transform;
				ui.transform.localScale = Vector3.one;
				owner.m_GroupInn = ui.GetComponent<UIController>();
				owner.m_GroupInn.gameObject.SetActive(false);
			}
			// With no current scene yet, a first change to Title shows no transition hint.
			owner.ChangeScene(OutGameManager.m_DefaultScene);
		}
	}

	#endregion
}
