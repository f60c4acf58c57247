/*
 * Drives a pre-game sequence that prepares account and quest data and then plays a prologue and a
 * cut scene before handing off to the game. Open preloads the sequence's prefabs and sounds, then
 * RequestNext chains network calls until GlobalDataManager holds a generated quest. RequestNext
 * re-enters itself after each chain so that the token checks decide the next step. After that, a
 * state machine runs Prologue, then CutScene, then Exit; each state is built by CreateState and
 * held in m_StateContext, which Update ticks every frame. Every request and the asset load share
 * one error rule: a Yes/No dialog where Yes retries and No changes to the Fatal scene.
 */
using UnityEngine;
using System;

public class UI_Dream : UIController
{
	// CONST
	private const string pathCutScene = "CutScene/Prefabs/CutScene_9999.prefab";
	private const string pathPrologue = "OutGame/Opening/Opening.prefab";

	/// <summary>
	/// CreateState turns each value into a nested class name by prefixing "State_", so a value's
	/// name must match a State_ class declared inside UI_Dream for it to be created.
	/// </summary>
	public enum StateIndex
	{
		Prologue,
		Story,
		CutScene,
		Exit,
	}

	/// <summary>
	/// Adds a no-op OnButton hook so the screen can forward background taps to whichever state is
	/// current; states that ignore taps need not override it.
	/// </summary>
	public abstract class State_Base : UIStateBase<UI_Dream>
	{
		public virtual void OnButton(GameObject buttonObj)
		{
		}
	}

	/// <summary>
	/// Holds the one current state; every transition here happens by assigning CurrentState.
	/// </summary>
	private UIStateContext<State_Base> m_StateContext = new UIStateContext<State_Base>();

	/// <summary>
	/// Ticks the current state each frame; State_Prologue relies on this to notice when its
	/// animation has stopped.
	/// </summary>
	void Update()
	{
		m_StateContext.Update();
	}
	
	/// <summary>
	/// onComplete is called only from RequestNext, after the assets and every needed request have
	/// succeeded.
	/// </summary>
	public override void Open(System.Action<bool> onComplete)
	{
		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false);
		// Clearing the quest token sends RequestNext down the request path on every open, so a
		// token left from an earlier run never skips quest generation.
		Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt = string.Empty;

		// リソースを先読みして終わったら次の処理
		RequestAssets(delegate () 
		{
			// 次処理
			RequestNext(onComplete);
		});
	}

	/// <summary>
	/// Each pass checks the data again. With no account token it registers first; with an account
	/// token but no quest token it generates a quest; with a quest token it starts the prologue. A
	/// failing request reaches this method again only if the user retries it.
	/// </summary>
	public void RequestNext(System.Action<bool> onComplete)
	{
		// ユーザー登録
		if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt))
		{
			if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token))
			{
				RequestRegisterUser(delegate () 
				{
					RequestNext(onComplete);
				});
			}
			else
			{
				// The order matters: default weapons are stored and decks refreshed first, then
				// RequestDreamQuest replaces the current deck's units, and only then is the
				// generate form filled from that deck.
				RequestDefaultWeapon(delegate ()
				{
					RequestDreamQuest(delegate ()
					{
						QuestGenerateModel.RequestSendForm	sendParam	= new QuestGenerateModel.RequestSendForm();
						
						// A new quest token is made for each pass; a retry inside
						// RequestQuestGenerate reuses this same form and so the same token.
						sendParam.qt	= QuestGenerateModel.CreateQuestToken();
						sendParam.qid	= 9999999;
						sendParam.did	= 0;
						sendParam.fid	= Singleton<GlobalDataManager>.I.m_Player.info.id;
						// fcid is read after RequestDreamQuest has set the current deck's units to
						// the single unit sent by the server.
						sendParam.fcid	= Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.cId;

						RequestQuestGenerate(	sendParam,
												delegate ()
												{
													// Returns to RequestNext, which ends the loop only
													// if the stored generated quest now has a non-empty
													// qt; an empty qt starts another pass.
													RequestNext(onComplete);
												});
					});
				});
			}
		}
		// プロローグ
		else
		{
			// 最初のステートへ
			m_StateContext.CurrentState = CreateState(StateIndex.Prologue);		// NOT STACK

			// 戻る
			if (onComplete != null)	onComplete(true);
		}
	}

	/// <summary>
	/// Only the collider named "Collider BG" is routed; taps go to the current state, and nothing
	/// happens while no state exists yet.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Collider BG":
			if (m_StateContext.CurrentState != null)	{ m_StateContext.CurrentState.OnButton(buttonObj); }
			break;
		}
	}
	
	/// <summary>
	/// Builds the registration form from the device id and any install referrer data, then sends
	/// it. On success it stores the account, saves it to the device and copies the returned player
	/// data into GlobalDataManager.
	/// </summary>
	private void RequestRegisterUser(System.Action onComplete)
	{
		// ユーザー情報登録
		var sendParam = new UserRegisterSendParam();

		string	uuid	= NetworkNative.getUniqueDeviceId();
		// A null device id is sent as an empty string.
		sendParam.d	= ( uuid == null ) ? string.Empty : uuid;

		UserFromAttributeData	fromData	= Native.GetInstallReferrer();

		// Referrer fields keep their defaults when no referrer data is returned.
		if( fromData != null )
		{
			sendParam.fromCode		= fromData.fromCode;
			sendParam.fromParam		= fromData.fromParam;
			sendParam.fromAffiliate	= fromData.fromAffiliate;
		}

		Singleton<NetworkManager>.I.Request<UserRegisterSendParam, UserRegisterModel>(	UserRegisterModel.URL,
																						sendParam, 
																						delegate (UserRegisterModel ret){
																							// On error a Yes/No dialog shows the error: Yes
																							// repeats the whole registration with the same
																							// onComplete, No changes to the Fatal scene, and in
																							// both cases this callback stops here.
																							if(ret.Error != App.Network.Error.NoError)
																							{
																								Singleton<UIManager>.I.CommonUI.OpenDialog(	Dialog.Type.YesNo,
																																			ret.Error,
																																			delegate(Dialog.Result sel) {
																																				if(	sel == Dialog.Result.Yes)
																																				{
																																					RequestRegisterUser(onComplete);
																																				}
																																				else
																																				{
																																					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
																																				}
																																			});
																								return;
																							}
								
																							// The token is taken from
																							// NetworkManager.m_TokenTemp, not from the response;
																							// the user hash comes from the response.
																							Singleton<GlobalDataManager>.I.m_Account.token		= Singleton<NetworkManager>.I.m_TokenTemp;
																							Singleton<GlobalDataManager>.I.m_Account.userHash	= ret.result.uh;

																							// 端末へのセーブ
																							SaveData.SetData(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
																							// The account is written to the device right after
																							// the token and hash are set, before the player
																							// fields are filled.
																							SaveData.Save();

																							// データ
																							Singleton<GlobalDataManager>.I.m_Player.info			= ret.result.userInfo;
																							Singleton<GlobalDataManager>.I.m_Player.status			= ret.result.userStatus;
																							Singleton<GlobalDataManager>.I.m_Player.addParameter	= ret.result.addParameter;
																							Singleton<GlobalDataManager>.I.m_Player.stockCards		= ret.result.cards;
																							Singleton<GlobalDataManager>.I.m_Player.stockWeapons	= ret.result.weapons;
																							Singleton<GlobalDataManager>.I.m_Player.stockItems		= ret.result.items;
																							Singleton<GlobalDataManager>.I.m_Player.decks	  	 	= ret.result.decks;

																							// Control goes back to RequestNext, which now sees a
																							// token and moves on to the weapon and quest
																							// requests.
																							onComplete();
																						},
								 														string.Empty);
	}

	/// <summary>
	/// Stores the server's default weapons and only then refreshes the player's decks, so the
	/// refresh sees the new list.
	/// </summary>
	private void RequestDefaultWeapon(System.Action onComplete)
	{
		// 初期装備武器
		Singleton<NetworkManager>.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL,
																delegate (DefaultWeaponModel ret){
																	if(ret.Error != App.Network.Error.NoError)
																	{
																		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
																			ret.Error,
																			delegate(Dialog.Result sel) {
																				if(sel == Dialog.Result.Yes)
																				{
																					RequestDefaultWeapon(onComplete);
																				}
																				else
																				{
																					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
																				}
																			});
																		return;
																	}
								
																	Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;

																	Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

																	onComplete();
																},
																string.Empty);
	}
	
	/// <summary>
	/// Stores the quest from the response and makes the current deck hold only the unit sent with
	/// it, with no helper.
	/// </summary>
	private void RequestDreamQuest(System.Action onComplete)
	{
		// ドリームクエスト情報
		Singleton<NetworkManager>.I.Request<QuestGetDreamModel>(QuestGetDreamModel.URL,
																delegate (QuestGetDreamModel ret){
																	if(ret.Error != App.Network.Error.NoError)
																	{
																		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
																			ret.Error,
																			delegate(Dialog.Result sel) {
																				if(sel == Dialog.Result.Yes)
																				{
																					RequestDreamQuest(onComplete);
																				}
																				else
																				{
																					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
																				}
																			});
																		return;
																	}
								
																	Singleton<GlobalDataManager>.I.m_CurrentQuest	= ret.result.quest;

																	UnitModel.Param	unitParam	= ret.result.unit;
																	// The unit gets order 0 because it becomes the only
																	// member of the deck.
																	unitParam.order	= 0;

																	DeckModel.Param	deckParam	= Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;							
																	// A new list replaces whatever units the current
																	// deck had instead of adding to them.
																	deckParam.units					= new System.Collections.Generic.List<UnitModel.Param>();
																	deckParam.units.Add(unitParam);

																	Singleton<GlobalDataManager>.I.m_HelperInfo = null;

																	onComplete();
																},
																string.Empty);
	}
	
	/// <summary>
	/// Sends the generate form and stores the whole result as the current generated quest; on
	/// error, choosing Yes resends the same form.
	/// </summary>
	private void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam, System.Action onComplete)
	{
		// クエスト生成
		Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres,
																									sendParam,
																									delegate(QuestGenerateModel ret)
																									{
																										if (ret.Error != App.Network.Error.NoError)
																										{
																											Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
																												if (sel == Dialog.Result.Yes)
																												{
																													RequestQuestGenerate(sendParam, onComplete);
																												}
																												else
																												{
																													SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
																												}
																											});
																											return;
																										}

																										// 生成パラメータ保存
																										Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;

																										// The result stored just above replaces
																										// m_CurrentGeneratedQuest, and its qt is what
																										// RequestNext checks when this returns.
																										onComplete();
																									},
																									string.Empty);
	}

	/// <summary>
	/// Creates a state by reflection from its enum value and sets its owner to this screen; on any
	/// exception it logs the index and the exception and returns null.
	/// </summary>
	public State_Base CreateState(StateIndex stateIndex)
	{
		State_Base	state	= null;

		try
		{
			// For example, StateIndex.CutScene gives "UI_Dream+State_CutScene", the runtime name
			// of the nested class; only the simple outer name is used, with no namespace or
			// assembly.
			Type	classType	= Type.GetType(typeof(State_Base).DeclaringType.Name + "+State_" + stateIndex);

			state			= Activator.CreateInstance(classType) as State_Base;
			state.owner		= this;
		}
		catch(Exception e)
		{
			Debug.LogError(stateIndex);
			Debug.LogError(e);
		}

		return state;
	}

	/// <summary>
	/// Preloads the two prefabs, the intro BGM, the prologue voice and the BGM the cut scene plays,
	/// with this screen as owner, then calls onComplete.
	/// </summary>
	private void RequestAssets(System.Action onComplete)
	{
		System.Collections.Generic.List<string> requestAssets = new System.Collections.Generic.List<string>();

		requestAssets.Add(pathCutScene);
		requestAssets.Add(pathPrologue);

		// サウンド
		requestAssets.Add(SoundManager.GetAssetPathBGM(		SoundManager.BGM.Intro));
		requestAssets.Add(SoundManager.GetAssetVoicePath(	SoundManager.VoiceExtraType.OpeningPrologue));

		requestAssets.Add(SoundManager.GetAssetPathBGM(SoundManager.BGM.Stg_Boss_S));

		// Unload is called for the same list and owner right before every load, including each
		// retry made through the error dialog.
		Singleton<ResourceManager>.I.Unload(requestAssets, this);

		Singleton<ResourceManager>.I.LoadAsyncRequest(	requestAssets,
														this,
														delegate(AssetsModel assets)
														{
															// A load error follows the same Yes/No
															// retry-or-Fatal rule as the network requests.
															if(assets.Error != App.Network.Error.NoError)
															{
																Singleton<UIManager>.I.CommonUI.OpenDialog(	Dialog.Type.YesNo,
																									assets.Error,
																									delegate(Dialog.Result sel)
																									{
																										if(sel == Dialog.Result.Yes)
																										{
																											RequestAssets(onComplete);
																										}
																										else
																										{
																											SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
																										}
																									});
																return;
															}

															onComplete();
														},
														true,
														false);
	}

	// State Index.0 プロローグ
	public class State_Prologue : State_Base
	{
		/// <summary>
		/// Loading lasts until the intro BGM callback has created the prefab, Exec polls its
		/// animation, and FadeOut waits while the transition runs.
		/// </summary>
		private enum State
		{
			Loading,
			Exec,
			FadeOut,
		}
		
		private GameObject	m_ObjPrologue;
		private State		m_State = State.Loading;

		// 入場
		public override void OnEnter(IState prevState)
		{
			// Reset to Loading so that taps are ignored and Update does nothing until the prefab
			// exists.
			m_State = State.Loading;

			// The voice, prefab and voice icon are set up only in the BGM callback, so Update
			// never reads m_ObjPrologue before it is assigned.
			Singleton<SoundManager>.I.Play(SoundManager.BGM.Intro, true,delegate()
			{
				// ボイス再生
				Singleton<SoundManager>.I.PlayVoice(SoundManager.VoiceExtraType.OpeningPrologue);
			
				m_ObjPrologue = Instantiate(Singleton<ResourceManager>.I.Load(pathPrologue)) as GameObject;
				{
					Singleton<UIManager>.I.CommonUI.VoiceIcon = true;
				}

				// Switching to Exec last lets Update start polling and enables the skip dialog.
				m_State = State.Exec;
			});
		}

		public override IState Update()
		{
			switch (m_State)
			{
			// アニメーション中
			case State.Exec:
				{
					// The prologue counts as finished when the prefab has no Animation in its
					// children or the one found is no longer playing.
					Animation component = m_ObjPrologue.GetComponentInChildren<Animation>();
					{
						// アニメーション終了
						if (component == null || !component.isPlaying)
						{
							// The next state is set in the fade-out's completion callback, so the
							// cut scene starts only after the fade.
							var info = new TransitionManager.TransitionInfo();

							Singleton<UIManager>.I.CommonUI.VoiceIcon = false;

							info.onComplete = () => 
							{
								owner.m_StateContext.CurrentState = owner.CreateState(StateIndex.CutScene);
							};

							// 遷移
							Singleton<TransitionManager>.I.ColorOut(info);

							// フェードアウト
							m_State = State.FadeOut;
						}
					}
				}
				break;

			// Moving to FadeOut right after starting the fade keeps Exec from starting a second
			// fade on the next frame; this case just waits for the transition callback.
			case State.FadeOut:
				// フェードアウトが終わったら次のステートに移行
				break;
			}

			return this;
		}

		// 退場
		public override void OnExit(IState nextState)
		{
			// Runs on any exit, whether the animation ended or the user skipped, so all cleanup is
			// in one place.
			if (m_ObjPrologue != null)
			{
				Destroy(m_ObjPrologue);
				m_ObjPrologue = null;
			}

			// Closing with No covers a skip dialog still open when the state changes.
			Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);

			Singleton<SoundManager>.I.StopBGM();
			Singleton<SoundManager>.I.StopVoice();

			Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
		}

		public override void OnButton(GameObject buttonObj)
		{
			// Taps during Loading are ignored because the BGM callback has not yet set up the
			// prologue.
			if (m_State == State.Loading)	return;

			Singleton<UIManager>.I.CommonUI.OpenDialog(	Dialog.Type.YesNo,
														"スキップしますか？",
														delegate (Dialog.Result sel)
														{
															if (sel == Dialog.Result.Yes)
															{
																// A confirmed skip switches straight to the cut
																// scene without the fade used on normal completion;
																// OnExit then stops the sound and removes the
																// prefab.
																owner.m_StateContext.CurrentState = owner.CreateState(StateIndex.CutScene);
															}
														});
		}
	}

	// State Index.2 ムービー
	public class State_CutScene : State_Base
	{
		/// <summary>
		/// Loading lasts until the BGM callback starts the cut scene, after which Exec covers the
		/// rest of the state's life.
		/// </summary>
		private enum State
		{
			Loading,
			Exec,
			FadeOut,
		}
		
		private GameObject	m_ObjCutScene;
		private State		m_State = State.Loading;

		// 入場
		public override void OnEnter(IState prevState)
		{
			m_State = State.Loading;

			// Everything in this state starts from the BGM callback: fade-in, prefab, looping
			// effect, playback and the completion handler.
			Singleton<SoundManager>.I.Play(SoundManager.BGM.Stg_Boss_S, true, delegate(){
				m_State	= State.Exec;

				Singleton<TransitionManager>.I.ColorIn(new TransitionManager.TransitionInfo());

				m_ObjCutScene = Instantiate(Singleton<ResourceManager>.I.Load(pathCutScene)) as GameObject;

				// サウンド再生しつつシーン再生
				Singleton<SoundManager>.I.Play(SoundManager.SE.se_cutscene_9999, true);
				
				// The cut scene and its looping sound effect start together; the loop is stopped
				// in the completion handler, on skip and in OnExit.
				Singleton<CutSceneManager>.I.Play(m_ObjCutScene, null, true);
				
				{
					Singleton<UIManager>.I.CommonUI.VoiceIcon = true;
					
					// On completion the handler hides the voice icon, stops the looping effect and
					// fades out, moving to Exit once the fade finishes.
					Singleton<CutSceneManager>.I.onComplete	= delegate () 
					{
						var info = new TransitionManager.TransitionInfo();
						
						Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
						
						// 最後に効果音が鳴ってるのでループを終わらせる
						Singleton<SoundManager>.I.StopSELoop();
						
						info.onComplete = () => 
						{
							owner.m_StateContext.CurrentState = owner.CreateState(StateIndex.Exit);
						};
						
						// 転場
						Singleton<TransitionManager>.I.ColorOut(info);
					};
				}
			});
		}

		/// <summary>
		/// Nothing is polled here; progress comes from the cut scene manager's completion handler
		/// and the transition callbacks.
		/// </summary>
		public override IState Update()
		{
			return this;
		}

		// 退場
		public override void OnExit(IState nextState)
		{
			if (m_ObjCutScene != null)
			{
				Destroy(m_ObjCutScene);
				m_ObjCutScene = null;
			}

			// Closes any skip dialog still open and stops the loop in case the state is left
			// before the completion handler has run.
			Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
			Singleton<SoundManager>.I.StopSELoop();
			
			Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
		}

		public override void OnButton(GameObject buttonObj)
		{
			// Taps made before the BGM callback has started the cut scene are ignored.
			if (m_State == State.Loading)	return;

			Singleton<UIManager>.I.CommonUI.OpenDialog(	Dialog.Type.YesNo,
														"スキップしますか？",
														delegate (Dialog.Result sel) 
														{
															if (sel == Dialog.Result.Yes)
															{
																var info = new TransitionManager.TransitionInfo();

																Singleton<SoundManager>.I.StopSELoop();
																Singleton<UIManager>.I.CommonUI.VoiceIcon = false;

																// 再生終了通知
																info.onComplete = () => 
																{
																	// A skip fades out and then only calls
																	// SetPlayEnd(true); unlike the prologue skip, it
																	// does not set the Exit state here.
																	Singleton<CutSceneManager>.I.SetPlayEnd(true);
																};
																
																Singleton<TransitionManager>.I.ColorOut(info);
															}
														});
		}
	}

	// State Index.3 ゲーム画面へ
	public class State_Exit : State_Base
	{
		// 入場
		public override void OnEnter(IState prevState)
		{
			// ゲームへ
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
		}
	}
}
