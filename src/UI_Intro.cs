/*
 * Runs the first-launch intro. It preloads the prologue and cut-scene assets and makes sure the
 * player has an account and a generated quest on the server. It then plays a prologue text
 * animation and an opening cut scene, and finally switches to the in-game scene. Open starts a
 * chain of network requests; each request stores its result in the GlobalDataManager singleton and
 * calls the next one, and RequestNext repeats until a quest token is present. Frame updates and
 * button input go to the current state in m_StateContext, and states advance when fade-out
 * callbacks assign a new instance from CreateState.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// シーン[ UI_Intro ]
/// ゲームを始めて起動した時のイントロ演出
/// </summary>
public class UI_Intro : UIController
{
	/// <summary>
	///  ステート：インデックス
	/// </summary>
	public enum StateIndex
	{
		/// <summary>
		/// The member names must match the nested State_ class suffixes, because CreateState builds
		/// the class name from ToString.
		/// </summary>
		Prologue,		// プロローグ
		CutScene,		// ムービー(オープニング)
		Exit,			// 終了（本編に飛ぶ）
	}


	/// <summary>
	///  ステート：基底クラス.
	/// </summary>
	/// <remarks>
	///  インスタンスは作成時にオーナーが設定されます
	/// </remarks>
	public abstract class State_Base : UIStateBase<UI_Intro>
	{
		/// <summary>
		/// By default input is ignored; states that allow skipping override this. UI_Intro.OnButton
		/// forwards only background taps here.
		/// </summary>
		public virtual void OnButton( GameObject buttonObj )
		{
		}
	}


	/// <summary>
	///  ステート：プロローグ.
	/// </summary>
	public class State_Prologue : State_Base
	{
		enum State
		{
			Exec,		// 実行
			FadeOut,	// フェードアウト
		}

		// テキストのプレハブ
		GameObject m_ObjPrologue = null;
		Animator m_TargetAnimator = null;
		/// <summary>
		/// This is never set in OnEnter, so it starts at its default value, Exec. ChangeNext sets
		/// FadeOut, so Update starts the fade only once.
		/// </summary>
		private State m_State;
		
		public override void OnEnter( IState prevState )
		{
			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable( false, 0);
			{
				Singleton<SoundManager>.I.StopBGM(3.5f);
			}
			// Instantiates the prologue prefab preloaded by RequestAssets. The text animation runs
			// on the Animator of the child named ita02. If the prefab or the animator is missing,
			// Update goes straight to the fade.
			m_ObjPrologue = (GameObject)GameObject.Instantiate( Singleton<ResourceManager>.I.Load( pathPrologue ) )as GameObject;
			if( m_ObjPrologue != null ) {
				// テキストのゲームオブジェクト探して アニメーター探す
				Transform child = m_ObjPrologue.transform.FindChild("ita02");
				GameObject child2 = child == null ? null : child.gameObject;
				if( child2 != null )
				{
					m_TargetAnimator = child2.GetComponent<Animator>();
				}
			}

			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable( false, 0);
		}
		
		public override IState Update()
		{
			if( m_ObjPrologue == null || m_TargetAnimator == null )
			{
				if( m_State != State.FadeOut ) ChangeNext();
				return this;
			}

			// 状態に応じた処理
			switch( m_State )
			{
				// 実行
				case State.Exec:
					// Layer 0 is polled every frame. The prologue counts as finished as soon as
					// the animator is no longer in the black_trans state, so the fade starts on
					// the first frame if the animator is already in another state.
					AnimatorStateInfo animeInfo = m_TargetAnimator.GetCurrentAnimatorStateInfo(0);
					if( animeInfo.IsName("black_trans") == false )
					{
						ChangeNext();
					}
					break;
					
				// フェードアウト中
				case State.FadeOut:
					break;
			}
			return this;
		}

		/// <summary>
		/// Starts a colour fade-out and sets FadeOut, which stops Update from calling this again.
		/// The owner's current state is replaced with a new CutScene state only when the fade
		/// completes, and that state's OnEnter fades back in.
		/// </summary>
		private void ChangeNext()
		{
			// ムービー開始にする
			TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();
			transitionInfo.onComplete = () => {
				owner.m_StateContext.CurrentState = owner.CreateState( UI_Intro.StateIndex.CutScene );
			};
			Singleton<TransitionManager>.I.ColorOut( transitionInfo );
			m_State = State.FadeOut;
		}

		/// <summary>
		/// Runs when the state context moves to the cut scene. It destroys the prologue object,
		/// stops the BGM with 0 and closes any dialog still open, passing No.
		/// </summary>
		public override void OnExit( IState nextState )
		{
			if( m_ObjPrologue != null ) {
				GameObject.Destroy( m_ObjPrologue );
				m_ObjPrologue = null;
			}
			
			{
				Singleton<SoundManager>.I.StopBGM(0.0f);
			}
			Singleton<UIManager>.I.CommonUI.CloseDialog( Dialog.Result.No );
		}
		
		/// <summary>
		/// UIのボタン入力
		/// </summary>
		/// <param name="buttonObj"></param>
		public override void OnButton( GameObject buttonObj )
		{

			// スキップ 確認
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, "スキップしますか？",
				(sel)=>{
					// Only Yes skips; it takes the same fade path as the natural end of the
					// animation.
					if( sel == Dialog.Result.Yes ) {
						ChangeNext();
					}
				}
			);
		}
	}

	/// <summary>
	///  ステート：カットシーン.
	/// </summary>
	public class State_CutScene : State_Base
	{
		enum State
		{
			Loading,	// ローディング
			Exec,		// 実行
			FadeOut,	// フェードアウト
		}

		// カットシーン
		GameObject m_ObjCutScene = null;
		private State m_State;
		
		public override void OnEnter( IState prevState )
		{
			// Loading lasts until the BGM play callback fires. While the state is Loading,
			// OnButton ignores input, so a skip cannot be asked for before the cut scene object
			// exists.
			m_State = State.Loading;
			Singleton<TransitionManager>.I.ColorIn( new TransitionManager.TransitionInfo() );	// フェードイン

			Singleton<SoundManager>.I.Play( SoundManager.BGM.Talk_Fun, true, ()=>{
				m_State = State.Exec;
			
				// カットシーン再生
				PlayCutScene();
			});
		}
	
		/// <summary>
		/// Instantiates the cut scene prefab, starts a looping sound effect, and passes the object
		/// and the far lightmap texture to CutSceneManager. The onComplete handler set right after
		/// turns off the voice icon, stops the looping SE and fades out; the fade's own callback
		/// then moves to the Exit state.
		/// </summary>
		private void PlayCutScene()
		{
			// カットシーン開始
			m_ObjCutScene = (GameObject)GameObject.Instantiate( 
				Singleton<ResourceManager>.I.Load( pathCutScene ) )as GameObject;
			
			Singleton<SoundManager>.I.Play( SoundManager.SE.se_cutscene_0000, true, 0);
			Singleton<CutSceneManager>.I.Play( m_ObjCutScene,
				Singleton<ResourceManager>.I.Load( pathLightMapTex ) as Texture2D, true );
			// 終了通知ハンドラを登録
			Singleton<CutSceneManager>.I.onComplete = () => {
				// フェードアウトして終了する
				TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();
				Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
				Singleton<SoundManager>.I.StopSELoop();
				transitionInfo.onComplete = () => {
					owner.m_StateContext.CurrentState = owner.CreateState( UI_Intro.StateIndex.Exit );
				};
				Singleton<TransitionManager>.I.ColorOut( transitionInfo );
			};
			Singleton<UIManager>.I.CommonUI.VoiceIcon = true;
		}
		
		/// <summary>
		/// Does no per-frame work. Returning this keeps the state current, and transitions happen
		/// only in the callbacks.
		/// </summary>
		public override IState Update()
		{
			// 状態に応じた処理
			switch( m_State )
			{
				// 実行中
				case State.Exec:
					break;
					
				// フェードアウト中
				case State.FadeOut:
					break;
			}
			return this;
		}

		public override void OnExit( IState nextState )
		{
			if( m_ObjCutScene != null ) {
				GameObject.Destroy( m_ObjCutScene );
				m_ObjCutScene = null;
			}
			
			Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
			// Replaces the scene lightmaps with an empty array after the cut scene object is
			// destroyed, so no lightmap from the cut scene stays in the global settings.
			LightmapSettings.lightmaps = new LightmapData[ 0 ];
			Singleton<UIManager>.I.CommonUI.CloseDialog( Dialog.Result.No );
		}
		
		/// <summary>
		/// UIのボタン入力
		/// </summary>
		/// <param name="buttonObj"></param>
		public override void OnButton( GameObject buttonObj )
		{
			// Taps during loading are dropped without showing the skip dialog.
			if( m_State == State.Loading )
			{
				return;
			}

			// スキップ 確認
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, "スキップしますか？",
				(sel)=>{
					if( sel == Dialog.Result.Yes ) {
						// フェードアウト後カットシーン終了
						TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();
						// Yes mirrors the natural end: it clears the voice icon, stops the looping
						// SE and fades out. Only after the fade does it tell CutSceneManager to
						// end play with SetPlayEnd(true).
						Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
						Singleton<SoundManager>.I.StopSELoop();
						transitionInfo.onComplete = () => {
							Singleton<CutSceneManager>.I.SetPlayEnd( true );
						};
						Singleton<TransitionManager>.I.ColorOut( transitionInfo );
					}
				}
			);
		}
	}

	/// <summary>
	///  ステート：終了（本編へ）.
	/// </summary>
	public class State_Exit : State_Base
	{
		public override void OnEnter( IState prevState )
		{
			// Leaves the intro by asking OutGameManager to change to the in-game scene.
			Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.GoToInGame, true );
		}
	}


	// ステートマシン
	UIStateContext< State_Base > m_StateContext = new UIStateContext< State_Base >();
	
	// プロローグ
	const string pathPrologue = "OutGame/OpeningText/Opening_text02.prefab";
	
	// カットシーン
	const string pathCutScene = "CutScene/Prefabs/CutScene_0000.prefab";
	/// <summary>
	/// Loaded together with the other two paths in RequestAssets, then passed to CutSceneManager as
	/// a Texture2D.
	/// </summary>
	const string pathLightMapTex = "CutScene/Textures/CutScene_0000_LightMapFar.exr";
	
	
	/// <summary>
	///  生成（任意のインスタンス）.
	/// </summary>
	public State_Base CreateState( StateIndex stateIndex )
	{
		State_Base result = null;
		try {
			// The plus sign is the reflection separator for nested types, so StateIndex.CutScene
			// gives UI_Intro+State_CutScene. If the type is not found, GetType returns null and
			// CreateInstance throws. The catch logs the index and the exception, and the method
			// returns null.
			string typeName = "UI_Intro+State_" + stateIndex.ToString();
			System.Type t = System.Type.GetType( typeName );
			result = System.Activator.CreateInstance( t ) as State_Base;
			// Every state gets this controller as its owner, which its callbacks use to reach
			// m_StateContext and CreateState.
			result.owner = this;
		}
		catch( System.Exception e ) {
			Debug.LogError( stateIndex );
			Debug.LogError( e );
		}
		return result;
	}

	// 更新
	void Update ()
	{
		// Forwards the Unity frame tick to the state context.
		m_StateContext.Update();
	}
	

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="onComplete">Completeイベント</param>
	public override void Open( System.Action<bool> onComplete )
	{
		// Clearing the quest token makes RequestNext fetch a new one instead of jumping straight
		// to the prologue.
		Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt = string.Empty;
		// Assets load first; the network chain starts only after they succeed.
		RequestAssets(() => {
			RequestNext(onComplete);
		});
	}

	/// <summary>
	/// Called again after each step until a quest token exists. With no account token, it registers
	/// the user and calls itself again. With an account token but no quest token, it fetches decks,
	/// worlds, areas and quests, generates a quest and calls itself again. With a quest token, it
	/// starts the prologue and reports true. A fresh install therefore takes three passes.
	/// </summary>
	public void RequestNext(System.Action<bool> onComplete)
	{
		// ネットワーク送信データ初期化
		if(string.IsNullOrEmpty( Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt )) {
			if(string.IsNullOrEmpty( Singleton<GlobalDataManager>.I.m_Account.token )) {
				// ユーザー登録リクエスト
				RequestRegisterUser(() => {
					RequestNext(onComplete);
				});
			}
			else {
				// 今から使うtokenのデッキを取得
				RequestDeckAllList(() => {
					// ワールド一覧取得
					RequestWorldList(() => {
						// エリア一覧取得
						RequestAreaList(() => {
							// クエスト一覧取得
							RequestQuestList(() => {
								// クエストトークン生成
								QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm();
								// The token is made locally and sent with quest 1's id and with
								// the helper's user and card ids chosen in RequestQuestList; the
								// deck id is sent as 0.
								sendParam.qt = QuestGenerateModel.CreateQuestToken();
								sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
								sendParam.did = 0;
								sendParam.fid = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
								sendParam.fcid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
								RequestQuestGenerate(sendParam, () => {
									RequestNext(onComplete);
								});
							});
						});
					});
				});
			}
		}
		else
		{
			// プロローグへ行く
			m_StateContext.CurrentState = CreateState( UI_Intro.StateIndex.Prologue );
			// onComplete may be null; it is then skipped.
			if( onComplete != null )
			{
				onComplete( true );
			}
		}
	}

	
	// 必要最低限のアセットを先に読む
	void RequestAssets( System.Action onComplete )
	{
		// The same three paths are first unloaded, then requested asynchronously with this
		// controller passed along.
		List< string > data = new List< string >();
		data.Add( pathPrologue );
		data.Add( pathCutScene );
		data.Add( pathLightMapTex );
		// 先にUnloadしておく
		Singleton<ResourceManager>.I.Unload( data, this );
		Singleton<ResourceManager>.I.LoadAsyncRequest( data,
			this, (assets) =>
			{
				// 読み込みエラーなら通知
				if( assets.Error != App.Network.Error.NoError ) {
					// This retry pattern repeats in every request below. Yes calls the same method
					// again with the same callback, so one success continues the chain once. No
					// abandons the intro for the fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, assets.Error, 
						(sel) => {
							if( sel == Dialog.Result.Yes ) {
								RequestAssets( onComplete );
							} else {
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					return;
				}
				onComplete();
			}, true, false
		);
	}

	/// <summary>
	/// ユーザー登録リクエスト
	/// </summary>
	void RequestRegisterUser( System.Action onComplete )
	{
		UserRegisterSendParam sendParam = new UserRegisterSendParam();
		string d = NetworkNative.getUniqueDeviceId();
		// A null device id is sent as an empty string. The referrer fields are filled only when
		// install referrer data exists.
		sendParam.d = d == null ? string.Empty : d;
		UserFromAttributeData fromdata = Native.GetInstallReferrer();
		if( fromdata != null ) {
			sendParam.fromCode = fromdata.fromCode;
			sendParam.fromParam = fromdata.fromParam;
			sendParam.fromAffiliate = fromdata.fromAffiliate;
		}

		Singleton<NetworkManager>.I.Request< UserRegisterSendParam, UserRegisterModel >( UserRegisterModel.URL, sendParam,
			( ret ) =>
			{
				// エラー回避
				if( ret.Error != App.Network.Error.NoError )
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, 
						( sel ) =>
						{
							if( sel == Dialog.Result.Yes ) {
								RequestRegisterUser( onComplete );
							} 
							else 
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					return;
				}
				
				// ユーザーデータ更新
				Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
				Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;
				SaveData.SetData< GlobalDataManager.Account >( SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account );
				SaveData.Save();
				
				Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
				Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
				Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
				Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;

				onComplete();
			},
			string.Empty
		);
	}

	/// <summary>
	/// デフォルトの武器リクエスト
	/// </summary>
	void RequestDefaultWeapon(System.Action onComplete)
	{
		// Stores the default weapons in the environment data, then rebuilds the decks with
		// RefreshDecks, using the same retry dialog on error.
		Singleton<NetworkManager>.I.Request< DefaultWeaponModel >( DefaultWeaponModel.URL, 
			( ret ) =>
			{
				// エラー回避
				if( ret.Error != App.Network.Error.NoError )
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, 
						( sel ) =>
						{
							if( sel == Dialog.Result.Yes ) {
								RequestDefaultWeapon( onComplete );
							} 
							else 
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					return;
				}

				Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				// ユーザーデータ更新
				onComplete();
			},
			string.Empty
		);
	}

	/// <summary>
	/// 全デッキ取得リクエスト
	/// </summary>
	void RequestDeckAllList(System.Action onComplete)
	{
		Singleton<NetworkManager>.I.Request< DeckAllListModel >( DeckAllListModel.URL, 
			( ret ) =>
			{
				// エラー回避
				if( ret.Error != App.Network.Error.NoError )
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, 
						( sel ) =>
						{
							if( sel == Dialog.Result.Yes ) {
								RequestDeckAllList( onComplete );
							} 
							else 
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					return;
				}

				// ユーザーデータ更新
				Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
				Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

				onComplete();
			},
			string.Empty
		);
	}

	/// <summary>
	/// ワールド一覧取得リクエスト
	/// </summary>
	void RequestWorldList(System.Action onComplete)
	{
		Singleton<NetworkManager>.I.Request< WorldListModel >( WorldListModel.URL, 
			( ret ) =>
			{
				// エラー回避
				if( ret.Error != App.Network.Error.NoError )
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, 
						( sel ) =>
						{
							if( sel == Dialog.Result.Yes ) {
								RequestWorldList( onComplete );
							} 
							else 
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					return;
				}

				// ユーザーデータ更新
				WorldModel.Param target = ret.result.worlds.Find(i => i.id == 1);
				if(target != null)
				{
					Singleton<GlobalDataManager>.I.m_CurrentWorld = target;
					Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = target.id;
					onComplete();
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, App.Network.Error.Unknown, 
						( sel ) =>
						{
							if( sel == Dialog.Result.Yes ) {
								RequestWorldList( onComplete );
							} 
							else 
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					return;
				}
			},
			string.Empty
		);
	}

	/// <summary>
	/// エリア一覧取得
	/// </summary>
	void RequestAreaList(System.Action onComplete)
	{
		// 送りデータ
		AreaListSendParam sendParam = new AreaListSendParam();
		// Reads m_CurrentWorld, which RequestWorldList sets, so this must run after it.
		sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;

		Singleton<NetworkManager>.I.Request< AreaListSendParam, WorldModel >( WorldModel.URL, sendParam,
			( ret ) =>
			{
				// エラー回避
				if( ret.Error != App.Network.Error.NoError )
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, 
						( sel ) =>
						{
							if( sel == Dialog.Result.Yes ) {
								RequestAreaList( onComplete );
							} 
							else 
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					return;
				}
				// ユーザーデータ更新
				List< AreaModel.Param > list = ret.result.areas;
				// Area id 1 is required. On success the whole area list is stored on the current
				// world and area 1 becomes current.
				AreaModel.Param target = list.Find(i => i.areaId == 1);
				if(target != null)
				{
					Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = list;
					Singleton<GlobalDataManager>.I.m_CurrentArea = target;

					// 最後のプレイしたエリアを保存しておく
					Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = target.areaId;
					onComplete();
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, App.Network.Error.Unknown, 
						( sel ) =>
						{
							if( sel == Dialog.Result.Yes ) {
								RequestAreaList( onComplete );
							} 
							else 
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					return;
				}
			},
			string.Empty
		);
	}

	/// <summary>
	/// クエスト一覧リクエスト
	/// </summary>
	void RequestQuestList(System.Action onComplete)
	{
		// サーバーに送る情報
		int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;

		// Sends the world and area chosen by the two previous requests.
		QuestListSendParam sendParam = new QuestListSendParam();
		sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
		sendParam.aid = areaId;

		Singleton<NetworkManager>.I.Request< QuestListSendParam, QuestListModel >( QuestListModel.URL, sendParam,
			( ret ) =>
			{
				// エラー回避
				if( ret.Error != App.Network.Error.NoError )
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, 
						( sel ) =>
						{
							if( sel == Dialog.Result.Yes ) {
								RequestQuestList( onComplete );
							} 
							else 
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					return;
				}
				// ユーザーデータ更新
				QuestModel.Param target = ret.result.quests.Find(i => i.questId == 1);
				// Quest 1 is accepted only if it has at least one npc, because npc[0] becomes the
				// helper whose ids the generate request sends.
				if(target != null && target.npc.Count > 0)
				{
					Singleton<GlobalDataManager>.I.m_CurrentArea.questList = ret.result;
					Singleton<GlobalDataManager>.I.m_CurrentQuest = target;

					Singleton<GlobalDataManager>.I.m_HelperInfo = target.npc[0];
					onComplete();
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, App.Network.Error.Unknown, 
						( sel ) =>
						{
							if( sel == Dialog.Result.Yes ) {
								RequestQuestList( onComplete );
							} 
							else 
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					return;
				}
			},
			string.Empty
		);
	}

	/// <summary>
	/// クエスト生成リクエスト
	/// </summary>
	void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam, System.Action onComplete)
	{
		Singleton<NetworkManager>.I.Request< QuestGenerateModel.RequestSendForm, QuestGenerateModel >( QuestGenerateModel.addres, sendParam,
		(ret) =>
		{
			if( ret.Error != App.Network.Error.NoError ) 
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, 
					( sel ) =>
					{
						if( sel == Dialog.Result.Yes ) {
							RequestQuestGenerate(sendParam, onComplete);
						} 
						else 
						{
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					}
				);
				return;
			}

			// マップ情報更新
			Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
			// The response replaces the generated quest; RequestNext then checks its qt. The
			// location is looked up by the current quest's locationId. An empty list or no match
			// leaves m_CurrentLocation null, while lastLocationId is saved either way.
			int locationId = Singleton<GlobalDataManager>.I.m_CurrentQuest.locationId; 
			List< LocationModel.Param > locationList = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations;
			LocationModel.Param target = locationList.Count < 1 ? 
				null : locationList.Find(loc => loc.locationId == locationId);
			Singleton<GlobalDataManager>.I.m_CurrentLocation = target;

			// 最後のプレイしたロケーションを保存しておく
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = locationId;
			onComplete();
		},
		string.Empty);
	}
	

	/// <summary>
	/// UIのボタン入力
	/// </summary>
	/// <param name="buttonObj"></param>
	public void OnButton( GameObject buttonObj )
	{
		// ボタンにより分岐
		switch( buttonObj.name )
		{
			// 入力受付 : スキップ可能な処理の時に使う 
			case "Collider BG":
				// ステート移譲
				if( m_StateContext.CurrentState != null )
				{
					// Only the background collider is handled. Its taps go to the current state,
					// whose OnButton decides whether to show a skip dialog; any other button name
					// is ignored.
					m_StateContext.CurrentState.OnButton( buttonObj );
				}
				break;
		}
	}


}
