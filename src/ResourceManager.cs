/*
 * Keeps a registry of loaded assets keyed by path, where each entry holds the loaded AssetModel
 * and the objects that own it, and drives network loads through coroutines on this singleton.
 * Public loads run one at a time behind m_IsExec and all go through LoadRequest. LoadRequest
 * reloads entries whose cached version changed, reuses valid entries, requests the rest from
 * NetworkManager, and registers the results unless the load is a preload. The preload and
 * quest-generation coroutines walk stage data, field tables, placement objects, doors, map chips
 * and unit assets in batches, checking a continuation flag that the Cancel methods clear. Entries
 * are freed once their owner list empties, through Unload and CheckRemoveAllAsset.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App;

/// <summary>
/// リソース管理クラス
/// </summary>
public class ResourceManager : Singleton<ResourceManager> {
	/// <summary>
	/// The list form of LoadAsync sets this while it waits for LoadRequest and clears it after
	/// onComplete, and any other LoadAsync polls it each frame, so public loads run one at a time.
	/// The private LoadRequestAsync used by the preload and quest coroutines never touches it.
	/// </summary>
	public bool m_IsExec			 = false; // アセット取得同時実行防止用
	/// <summary>
	/// Set when LoadInGameGenerateQuestAsync starts and cleared by CancelInGameGenerateQuest; the
	/// coroutine reads it only between steps, so a cancel takes effect after the current load
	/// returns.
	/// </summary>
	private bool m_isInGameExecContinuation; // イングゲーム用非同期読込継続フラグ
	/// <summary>
	/// Same role for LoadInGameAssetPreloadAsync and CancelInGameAssetPreload; it is also cleared
	/// when the preload ends or fails, and is checked after each batch and each connection wait.
	/// </summary>
	private bool m_isPreloadContinuation;    // プリロード用非同期読込継続フラグ
	private List<StageData> m_preloadStageDataList;

	/// <summary>
	/// 読み込んだリソースの情報
	/// </summary>
	[System.Serializable]
	public class ResourceInfo {
		// パッキングされたアセット
		public AssetModel m_Asset = null;
		
		// 読み込んだResources
		public List<Object> m_Owners = new List<Object>();

		/// <summary>
		/// 有効かどうかのチェック
		/// </summary>
		public bool IsValid() { return GetErrorCode() == App.Network.Error.None; }

		/// <summary>
		/// A missing AssetModel counts as its own error code, so an entry without an asset is never
		/// valid; otherwise the asset's own Error decides.
		/// </summary>
		public App.Network.Error GetErrorCode() {
			return m_Asset == null ? App.Network.Error.ResourceLoadSucceededButNoObj : m_Asset.Error;
		}
	}

	/// <summary>
	/// Keyed by the path exactly as requested. An entry stays until CheckRemoveAsset frees it,
	/// which needs an empty owner list unless forced, or until LoadRequest drops it after a version
	/// change.
	/// </summary>
	private Dictionary<string, ResourceInfo> m_ResourceInfos = new Dictionary<string, ResourceInfo>();

	/// <summary>
	/// True while LoadInGameGenerateQuestAsync is past its initial wait; the preload and a second
	/// quest generation both wait on it.
	/// </summary>
	public bool IsInGameExec { get; private set; }

	/// <summary>
	/// Raised during preload and quest generation and read by LoadRequest's error branch; the
	/// Cancel methods and every exit of those coroutines lower it again.
	/// </summary>
	public bool IsNotCareInGameError { get; private set; }

	/// <summary>
	/// True while the preload coroutine works through its maps; a later preload waits until it
	/// drops.
	/// </summary>
	public bool IsPreloadInGameAsset { get; private set; }

	//==========================================================================================
	// Use Methods
	//==========================================================================================
	/// <summary>
	/// 更新
	/// </summary>
	private void Update() {
	}

	private void OnDestroy() {
		// AssetBundle.Unload(true) also destroys the objects already loaded from each bundle, so
		// anything still holding them loses them when this manager is destroyed.
		foreach( var resourceInfo in m_ResourceInfos ) {
			AssetModel asset = resourceInfo.Value.m_Asset;
			if( asset.assetBundle != null ) {
				asset.assetBundle.Unload( true );
			}
			resourceInfo.Value.m_Owners.Clear();
		}
		m_ResourceInfos.Clear();

		Update();
	}

	/// <summary>
	/// アセット読み込み要求
	/// </summary>
	/// <param name="path"></param>
	/// <param name="owner"></param>
	/// <param name="onComplete"></param>
	/// <param name="isAssetLoad"></param>
	/// <param name="isPreload"></param>
	public void LoadAsyncRequest( string path, Object owner, System.Action<AssetModel> onComplete = null,
		bool isAssetLoad = true, bool isPreload = false ) {
		// The coroutine runs on this component, so the load stops if its GameObject is deactivated
		// or destroyed.
		StartCoroutine( LoadAsync( path, owner, onComplete, isAssetLoad, isPreload ) );
	}
		
	public IEnumerator LoadAsync( string path, Object owner, System.Action<AssetModel> onComplete = null,
		bool isAssetLoad = true, bool isPreload = false ) {

		List<string> paths = new List<string>();
		paths.Add( path );
		AssetModel asset = null;
		// Wraps the path in a one-item list and picks its AssetModel out of the results by the
		// same key; a preload gets null, because LoadRequest registers nothing for preloads and
		// returns an empty result.
		yield return StartCoroutine( LoadAsync( paths, owner, assets => {
			asset = isPreload ? null : assets.results[ path ]; // isPreloadならnullを返す
			if( onComplete != null ) { onComplete( asset ); }
		}, isAssetLoad, isPreload ) );
	}

	/// <summary>
	/// アセット読み込み要求 (受け取りをすぐ返す)
	/// The AssetModel handed back at once gets the asset and the error code of path when its load
	/// is through, and then isDone.
	/// </summary>
	public AssetModel LoadAsyncRequest_Immediate( string path, Object owner, bool isAssetLoad = true, bool isPreload = false ) {
		// ret is a fresh model, not the registry entry, so callers poll ret.isDone and see only
		// the three copied fields. For a preload the callback receives null, so only isDone
		// changes.
		AssetModel ret = new AssetModel();
		LoadAsyncRequest( path, owner, asset => {
			if( asset != null ) {
				ret.asset       = asset.asset;
				ret.assetBundle = asset.assetBundle;
				ret.Error       = asset.Error;
			}
			ret.isDone = true;
		}, isAssetLoad, isPreload );
		return ret;
	}

	/// <summary>
	/// 読み込み要求を進める (要求はそれぞれのコルーチンで進むので、毎フレームの Update と同じ)
	/// </summary>
	public void LoadAsyncRequestUpdate() {
		Update();
	}
		
	/// <summary>
	/// アセット読み込み要求
	/// </summary>
	/// <param name="paths"></param>
	/// <param name="owner"></param>
	/// <param name="onComplete"></param>
	/// <param name="isAssetLoad"></param>
	/// <param name="isPreload"></param>
	public void LoadAsyncRequest( List<string> paths, Object owner, System.Action<AssetsModel> onComplete = null,
		bool isAssetLoad = true, bool isPreload = false ) {
		StartCoroutine( LoadAsync( paths, owner, onComplete, isAssetLoad, isPreload ) );
	}

	public IEnumerator LoadAsync( List<string> paths, Object owner, System.Action<AssetsModel> onComplete = null,
		bool isAssetLoad = true, bool isPreload = false ) {

		// 同時実行防止
		while( m_IsExec ) {
			yield return new WaitForEndOfFrame();
		}
		m_IsExec = true;
		
		AssetsModel assets = null;
		bool isComplete = false;
		LoadRequest( paths, owner, retAssets => {
			assets = retAssets;
			isComplete = true;
		}, isAssetLoad, isPreload );
		
		while( !isComplete ) {
			yield return new WaitForEndOfFrame();
		}

		// onComplete runs while m_IsExec is still set, so a LoadAsync started from inside it waits
		// until this coroutine finishes.
		if( onComplete != null ) { onComplete( assets ); }

		m_IsExec = false;
	}

	/// <summary>
	/// Only clears flags. The running preload sees the cancel at its next check, which comes after
	/// the current request returns; it then unloads its stage and field-table bundles and calls
	/// onComplete.
	/// </summary>
	public void CancelInGameAssetPreload() {
		m_isPreloadContinuation = false;
		IsNotCareInGameError    = false;
		NetworkManager.I.SetPreload( false ); // プリロードフラグ解除
	}
		
	public void LoadInGameAssetPreloadRequest( List<int> mapIds, System.Action onComplete = null ) {
		StartCoroutine( LoadInGameAssetPreloadAsync( mapIds, onComplete ) );
	}

	public IEnumerator LoadInGameAssetPreloadAsync(  List<int> mapIds, System.Action onComplete = null ) {

		// Set before waiting, so a cancel issued while this preload is still queued behind another
		// run ends it at once, with onComplete.
		m_isPreloadContinuation = true;
		while( (IsPreloadInGameAsset || IsInGameExec) && m_isPreloadContinuation ) {
			yield return new WaitForEndOfFrame();
		}
		if( !m_isPreloadContinuation ) {
			if( onComplete != null ) { onComplete(); }
			yield break;
		}

		IsNotCareInGameError    = true;
		IsPreloadInGameAsset    = true;
		// Gathers every path requested so far across all maps, so a placement object, door or chip
		// used by several maps is requested only once.
		List<string> allPaths   = new List<string>();
		string		path		= string.Empty;

		foreach( int mapId in mapIds ) {

			// ステージデータのロード
			AssetModel stageDataAsset = null;
			AssetModel fieldTableAsset = null;
			path = AssetModel.StageData.GetAssetPath( mapId );
			allPaths.Add( path );
			// Stage data and field tables load as registered, non-preload assets owned by this
			// manager, so their AssetModel comes back; the later batches are preloads and return
			// nothing.
			yield return StartCoroutine( LoadRequestAsync( path, this, asset => {
				stageDataAsset = asset;
			}, true, false ) );
			// The as cast gives null when the loaded object is not StageData, and that ends the
			// whole preload, not just this map.
			StageData map = stageDataAsset.asset as StageData;
			if ( null == map ) {
				IsPreloadInGameAsset = false;
				IsNotCareInGameError = false;
				m_isPreloadContinuation = false;
				if ( null != stageDataAsset ) {
					stageDataAsset.UnloadAssetBundle( true );
				}
				if( onComplete != null ) { onComplete(); }
				yield break;
			}
			// Holds the next request until NetworkManager is idle; a cancel during the wait exits
			// through the check below.
			while ( NetworkManager.I.IsConnecting() && m_isPreloadContinuation ) {
				yield return new WaitForEndOfFrame();
			}
			if( !m_isPreloadContinuation ) {
				IsPreloadInGameAsset = false;
				IsNotCareInGameError = false;
				if ( null != stageDataAsset ) {
					stageDataAsset.UnloadAssetBundle( true );
				}
				if( onComplete != null ) { onComplete(); }
				yield break;
			}

			// フィールドテーブルのロード
			path = AssetModel.FieldTable.GetAssetPath( map.MapChipID );
			allPaths.Add( path );
			yield return StartCoroutine( ResourceManager.I.LoadRequestAsync( path, this, asset => {
				fieldTableAsset = asset;
			}, true, false ) );
			TextAsset stageMap = fieldTableAsset.asset as TextAsset;
			if ( null == stageMap ) {
				IsPreloadInGameAsset = false;
				IsNotCareInGameError = false;
				m_isPreloadContinuation = false;
				if ( null != stageDataAsset ) {
					stageDataAsset.UnloadAssetBundle( true );
				}
				if ( null != fieldTableAsset ) {
					fieldTableAsset.UnloadAssetBundle( true );
				}
				if( onComplete != null ) { onComplete(); }
				yield break;
			}

			// マップチップデータの解析
			int stageMapXSize  = 0;
			int stageMapZSize  = 0;
			// Returns the chip list and writes the map's X and Z sizes to the out parameters; a
			// null list ends the preload.
			List<int> mapChips = FieldModel.ParseMapChipData( stageMap, out stageMapXSize, out stageMapZSize );
			if ( null == mapChips ) {
				IsPreloadInGameAsset = false;
				IsNotCareInGameError = false;
				m_isPreloadContinuation = false;
				if ( null != stageDataAsset ) {
					stageDataAsset.UnloadAssetBundle( true );
				}
				if ( null != fieldTableAsset ) {
					fieldTableAsset.UnloadAssetBundle( true );
				}
				if( onComplete != null ) { onComplete(); }
				yield break;
			}
			while ( NetworkManager.I.IsConnecting() && m_isPreloadContinuation ) {
				yield return new WaitForEndOfFrame();
			}
			if( !m_isPreloadContinuation ) {
				IsPreloadInGameAsset = false;
				IsNotCareInGameError = false;
				if ( null != stageDataAsset ) {
					stageDataAsset.UnloadAssetBundle( true );
				}
				if ( null != fieldTableAsset ) {
					fieldTableAsset.UnloadAssetBundle( true );
				}
				if( onComplete != null ) { onComplete(); }
				yield break;
			}

			// 設置物のロード
			for( int index = 0; index < map.Objects.Count; ) {
				List<string> paths = new List<string>();
				for( int i = 0; i < 10; ++i ) {
					if( map.Objects.Count <= index ) {
						break;
					}
					// Reads the prefab ID from eight characters of the name, starting at index 4;
					// Substring throws on names shorter than 12 characters, and int.Parse throws
					// if those characters are not a number.
					path = AssetModel.PlacementObject.GetPrefabAssetPath( int.Parse( map.Objects[index].name.Substring( 4, 8 ) ) );
					if( !allPaths.Contains( path ) ) {
						paths.Add( path );
					}
					index++;
				}
				allPaths.AddRange( paths );
				// With isAssetLoad false NetworkManager gets null asset names, and with isPreload
				// true LoadRequest returns before registering anything, so m_ResourceInfos does
				// not change.
				yield return StartCoroutine( ResourceManager.I.LoadRequestAsync( paths, this, null, false, true ) );
				
				while( NetworkManager.I.IsConnecting() && m_isPreloadContinuation ) {
					yield return new WaitForEndOfFrame();
				}
				if( !m_isPreloadContinuation ) {
					IsPreloadInGameAsset = false;
					IsNotCareInGameError = false;
					if ( null != stageDataAsset ) {
						stageDataAsset.UnloadAssetBundle( true );
					}
					if ( null != fieldTableAsset ) {
						fieldTableAsset.UnloadAssetBundle( true );
					}
					if( onComplete != null ) { onComplete(); }
					yield break;
				}
			}

			// 扉のロード
			for( int index = 0; index < map.Doors.Count; ) {
				List<string> paths = new List<string>();
				for( int i = 0; i < 10; ++i ) {
					if( map.Doors.Count <= index ) {
						break;
					}
					path = AssetModel.PlacementObject.GetPrefabAssetPath( int.Parse( map.Doors[index].name.Substring( 4, 8 ) ) );
					if( !allPaths.Contains( path ) ) {
						paths.Add( path );
					}
					index++;
				}
				allPaths.AddRange( paths );
				yield return StartCoroutine( ResourceManager.I.LoadRequestAsync( paths, this, null, false, true ) );

				while( NetworkManager.I.IsConnecting() && m_isPreloadContinuation ) {
					yield return new WaitForEndOfFrame();
				}
				if( !m_isPreloadContinuation ) {
					IsPreloadInGameAsset = false;
					IsNotCareInGameError = false;
					if ( null != stageDataAsset ) {
						stageDataAsset.UnloadAssetBundle( true );
					}
					if ( null != fieldTableAsset ) {
						fieldTableAsset.UnloadAssetBundle( true );
					}
					if( onComplete != null ) { onComplete(); }
					yield break;
				}
			}

			// マップチップのロード
			List<int> loadMapChips = new List<int>();
			// Removes duplicate chip IDs and keeps the order in which they first appear, so each
			// chip's paths are built only once for this map.
			foreach( int chip in mapChips ) {
				if ( !loadMapChips.Contains( chip ) ) {
					loadMapChips.Add( chip );
				}
			}
			// Common chip assets are grouped by integer division by 10000: chips 120003 and 120517
			// both give group 12, and the allPaths check sends that group only once.
			if( NetworkManager.UseAssetBundle ) {
				for( int index = 0; index < loadMapChips.Count; ) {
					List<string> paths = new List<string>();
					for( int i = 0; i < 10; ++i ) {
						if( loadMapChips.Count <= index ) {
							break;
						}
						path = AssetModel.MapChip.GetCommonAssetPath( loadMapChips[index] / 10000 );
						if( !allPaths.Contains( path ) ) {
							paths.Add( path );
						}
						index++;
					}
					allPaths.AddRange( paths );
					yield return StartCoroutine( LoadRequestAsync( paths, this, null, false, true ) );

					while( NetworkManager.I.IsConnecting() && m_isPreloadContinuation ) {
						yield return new WaitForEndOfFrame();
					}
					if( !m_isPreloadContinuation ) {
						IsPreloadInGameAsset = false;
						IsNotCareInGameError = false;
						if ( null != stageDataAsset ) {
							stageDataAsset.UnloadAssetBundle( true );
						}
						if ( null != fieldTableAsset ) {
							fieldTableAsset.UnloadAssetBundle( true );
						}
						if( onComplete != null ) { onComplete(); }
						yield break;
					}
				}
			}

			// マップチップのロード(もう持ってたらDLしない
			for( int index = 0; index < loadMapChips.Count; ) {
				List<string> paths = new List<string>();
				// Takes five chips per batch, each adding up to four paths (prefab, attribute
				// texture, mini map, mini map line), so a batch holds at most 20 paths.
				for( int i = 0; i < 5; ++i ) {
					if( loadMapChips.Count <= index ) {
						break;
					}
					path = AssetModel.MapChip.GetPrefabAssetPath( loadMapChips[index] );
					if( !allPaths.Contains( path ) ) {
						paths.Add( path );
					}
					path = AssetModel.MapChip.GetAttributeTextureAssetPath( loadMapChips[index] );
					if( !allPaths.Contains( path ) ) {
						paths.Add( path );
					}
					path = AssetModel.MapChip.GetMiniMapTextureAssetPath( loadMapChips[index] );
					if ( !allPaths.Contains( path ) ) {
						paths.Add( path );
					}
					path = AssetModel.MapChip.GetMiniMapLineTextureAssetPath( loadMapChips[index] );
					if ( !allPaths.Contains( path ) ) {
						paths.Add( path );
					}

					index++;
				}
				allPaths.AddRange( paths );
				yield return StartCoroutine( ResourceManager.I.LoadRequestAsync( paths, this, null, false, true ) );
				while( NetworkManager.I.IsConnecting() && m_isPreloadContinuation ) {
					yield return new WaitForEndOfFrame();
				}
				if( !m_isPreloadContinuation ) {
					IsPreloadInGameAsset = false;
					IsNotCareInGameError = false;
					if ( null != stageDataAsset ) {
						stageDataAsset.UnloadAssetBundle( true );
					}
					if ( null != fieldTableAsset ) {
						fieldTableAsset.UnloadAssetBundle( true );
					}
					if( onComplete != null ) { onComplete(); }
					yield break;
				}
			}
			// Unloads this map's stage data and field table with true before the next map, which
			// also destroys the map and stageMap objects read from them.
			if ( null != stageDataAsset ) {
				stageDataAsset.UnloadAssetBundle( true );
			}
			if ( null != fieldTableAsset ) {
				fieldTableAsset.UnloadAssetBundle( true );
			}
		}

		// At the normal end every flag drops before onComplete runs.
		m_isPreloadContinuation = false;
		IsPreloadInGameAsset    = false;
		IsNotCareInGameError    = false;
		if( onComplete != null ) { onComplete(); }
	}

	/// <summary>
	/// The quest coroutine sees this cancel only after each stage load, inside LoadInGameStageMap,
	/// and after the stage asset list load.
	/// </summary>
	public void CancelInGameGenerateQuest() {
		m_isInGameExecContinuation = false;
		IsNotCareInGameError       = false;
		NetworkManager.I.SetPreload( false ); // プリロードフラグ解除
	}

	public void LoadInGameGenerateQuestRequest( QuestGenerateModel.Param quistData, System.Action onComplete = null ) {
		StartCoroutine( LoadInGameGenerateQuestAsync( quistData, onComplete ) );
	}

	public IEnumerator LoadInGameGenerateQuestAsync( QuestGenerateModel.Param quistData, System.Action onComplete = null ) {

		m_isInGameExecContinuation = true;
		// Waits only on another quest generation, not on a running preload, so both can request
		// assets at the same time.
		while( IsInGameExec && m_isInGameExecContinuation == true ) {
			yield return new WaitForEndOfFrame();
		}
		if( !( m_isInGameExecContinuation ) ) {
			if( onComplete != null ) { onComplete(); }
			yield break;
		}

		IsNotCareInGameError = true;
		IsInGameExec         = true;

		// マスターデータ群のロード
		ActionSkillTable.Setup( quistData );
		MonsterTable.Setup( quistData );
		// These three loads run one after another, and their results are not checked here.
		yield return StartCoroutine( GlobalDataManager.I.LoadPlacementObjectData( null, false ) );
		yield return StartCoroutine( GlobalDataManager.I.LoadProjectileWeaponData( null, false ) );
		yield return StartCoroutine( GlobalDataManager.I.LoadStageEnvironmentData( null, false ) );

		// ステージのロード
		List<StageData> stageDatas = new List<StageData>();
		bool isFailed = false;
		foreach( QuestGenerateModel.Stage stageData in quistData.stageDatas ) {
			// Stages with stageId 0 or below are skipped, not counted as failures.
			if( 0 >= stageData.stageId ) {
				continue;
			}
			// The callback gets null when the stage data is missing or generation was cancelled;
			// that sets isFailed and ends generation below.
			yield return StartCoroutine( LoadInGameStageMap( stageData, map => {
				if( null == map ) {
					isFailed = true;
				} else {
					stageDatas.Add( map );
				}
			} ) );
			if( isFailed || !m_isInGameExecContinuation ) {
				// onComplete runs before the two flags are reset, so it still sees IsInGameExec as
				// true; the later exits keep the same order.
				if( onComplete != null ) { onComplete(); }
				IsNotCareInGameError = false;
				IsInGameExec         = false;
				yield break;
			}
		}
		List<int> monsterIds = new List<int>();
		foreach( QuestGenerateModel.Monster m in quistData.monsters ) {
			// Tests single decimal digits: (id / 10000000) % 10 is the eighth digit from the right
			// and id / 1000 % 10 is the fourth. For 30012345 the first test gives 3, so it is
			// skipped; for 10019345 the second gives 9, so it is skipped; 10012345 passes and adds
			// its modelId once.
			if( ( ( m.id / 10000000 ) % 10 ) == 3 ) {
				continue; // プレイヤーユニットの場合は取らない
			}
			if( ( m.id / 1000 % 10 ) == 9 ) {
				continue;  // プレイヤー生成制限戦闘禁止ユニットは取らない
			}
			if( -1 == monsterIds.IndexOf( m.modelId ) ) {
				monsterIds.Add( m.modelId );
			}
		}
		yield return StartCoroutine( GlobalDataManager.I.LoadMonsterMotions( monsterIds, null, true ) );
		// Built from the stages that loaded and requested as a preload, so nothing is registered.
		List<string> loadPaths = StageManager.GetStageDataAssetsList( stageDatas );
		AssetsModel assets = null;
		yield return StartCoroutine( LoadRequestAsync( loadPaths, this, retAssets => {
			assets = retAssets;
		}, false, true ) );
		// This is the last cancel check; after it, generation runs to the end even if cancelled.
		if( assets == null || !m_isInGameExecContinuation ) {
			if( null != onComplete ) { onComplete(); }
			IsNotCareInGameError = false;
			IsInGameExec         = false;
			yield break;
		}
		List<string> paths = new List<string>();
		paths.Add( AssetModel.Data.GetBytesAssetPath( "Effect" ) );
		// In coop only the Effect data is requested.
		if( !CoopManager.I.IsCoop ) {
			foreach( var unit in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits ) {
				paths.Add( CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Icon, unit.Card.cardId ) );
				paths.Add( CardModel.Param.GetIconMaskPath( unit.Card.cardId ) );
				paths.Add( CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Bust, unit.Card.cardId ) );
				paths.Add( CardModel.Param.GetModelPath( unit.Card.modelId ) );
				paths.Add( WeaponModel.GetModelPath( unit.Weapon.weaponId ) );
				paths.AddRange( SoundManager.GetAssetVoicePaths( unit.Card.cardId ) );
			}
			// Unlike the deck units, the helper gets no Bust image.
			if( GlobalDataManager.I.m_Helper != null ) {
				paths.Add( CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Icon, GlobalDataManager.I.m_Helper.Card.cardId ) );
				paths.Add( CardModel.Param.GetIconMaskPath( GlobalDataManager.I.m_Helper.Card.cardId ) );
				paths.Add( CardModel.Param.GetModelPath( GlobalDataManager.I.m_Helper.Card.modelId ) );
				paths.Add( WeaponModel.GetModelPath( GlobalDataManager.I.m_Helper.Weapon.weaponId ) );
				paths.AddRange( SoundManager.GetAssetVoicePaths( GlobalDataManager.I.m_Helper.Card.cardId ) );
			}
		}
		yield return StartCoroutine( LoadRequestAsync( paths, this, retAssets => {
			assets = retAssets;
		}, false, true ) );

		if( null != onComplete ) { onComplete(); }
		IsNotCareInGameError = false;
		IsInGameExec         = false;
	}

	/// <summary>
	/// Loads the stage's StageData as a registered asset owned by this manager and then preloads
	/// its field table. It reports the StageData, or null when the stage data is missing or
	/// generation was cancelled.
	/// </summary>
	IEnumerator LoadInGameStageMap( QuestGenerateModel.Stage stageData, System.Action<StageData> onComplete ) {
		List<string> paths = new List<string>();

		// ステージデータのロード
		AssetModel stageDataAsset = null;
		string path = AssetModel.StageData.GetAssetPath( stageData.mapId );
		yield return StartCoroutine( LoadRequestAsync( path, this, retAssets => {
			stageDataAsset = retAssets;
		}, true, false ) );
		if( stageDataAsset == null || !m_isInGameExecContinuation ) {
			if( onComplete != null ) { onComplete( null ); }
			yield break;
		}

		StageData map = stageDataAsset.asset as StageData;

		paths.Clear();
		path = AssetModel.FieldTable.GetAssetPath( map.MapChipID );
		paths.Add( path );
		// The field-table result is not examined; as a preload, LoadRequest skips its error
		// handling for it.
		yield return StartCoroutine( ResourceManager.I.LoadRequestAsync( paths, this, null, true, true ) );

		if( onComplete != null ) {
			onComplete( map );
		}
	}

	/// <summary>
	/// Same single-path wrapper as LoadAsync, but it neither waits on nor holds m_IsExec, so
	/// internal coroutines do not queue behind public loads.
	/// </summary>
	private IEnumerator LoadRequestAsync( string path, Object owner, System.Action<AssetModel> onComplete = null,
		bool isAssetLoad = true, bool isPreload = false ) {

		List<string> paths = new List<string>();
		paths.Add( path );
		yield return StartCoroutine( LoadRequestAsync( paths, owner, assets => {
			AssetModel asset = isPreload ? null : assets.results[ path ]; // isPreloadならnullを返す
			if( onComplete != null ) { onComplete( asset ); }
		}, isAssetLoad, isPreload ) );
	}

	/// <summary>
	/// アセット読み込み要求
	/// </summary>
	private IEnumerator LoadRequestAsync( List<string> paths, Object owner, System.Action<AssetsModel> onComplete = null,
		bool isAssetLoad = true, bool isPreload = false ) {
		
		// Polls the flag that LoadRequest's callback clears, once per frame end, then forwards the
		// result.
		bool isLoad      = true;
		AssetsModel asset = null;
		LoadRequest( paths, owner, retAsset => {
			asset = retAsset;
			isLoad = false;
		}, isAssetLoad, isPreload );
		
		while( isLoad ) {
			yield return new WaitForEndOfFrame();
		}

		if( null != onComplete ) {
			onComplete( asset );
		}
	}
	
	/// <summary>
	/// Paths already held with a valid asset only gain owner; the rest go to NetworkManager in one
	/// request. When it answers, the results are registered and gathered for every path, and an
	/// invalid entry leads to a retry dialog or to the Fatal scene.
	/// </summary>
	private void LoadRequest( List<string> paths, Object owner, System.Action<AssetsModel> onComplete = null,
		bool isAssetLoad = true, bool isPreload = false ) {
		
		// 読み込み済みでバージョンが異なる場合は改めて読み込みする
		List<string> updatedPaths = paths.Distinct().Where( p => m_ResourceInfos.ContainsKey( p ) ).ToList();
		// Only registered paths are checked. Without asset bundles isCachedAsset is always true
		// and nothing is dropped; with bundles, an entry whose URL and current version are missing
		// from Unity's cache is removed, so it is requested again below.
		foreach( string path in updatedPaths ) {
			string requestURL   = NetworkManager.GetRequestURL( path );

			int version        = NetworkManager.GetAssetVersion( path );
			bool isCachedAsset = !NetworkManager.UseAssetBundle || Caching.IsVersionCached( requestURL, version );
			if( !isCachedAsset ) {
				// アセットを削除する
				RemoveAsset( path );

				Debug.LogWarning( string.Format( "[Resource] Remove asset: {0}\nversion was changed to {1}", requestURL, version ) );
			}
		}

		// 読み込んだリソースの情報が有効なリストを作成
		List<string> alreadyLoadedResourcePaths = paths.FindAll( p => m_ResourceInfos.ContainsKey( p ) && m_ResourceInfos[ p ].IsValid() );
		foreach( string path in alreadyLoadedResourcePaths ) {
			if( !m_ResourceInfos[ path ].m_Owners.Contains( owner ) ) {
				m_ResourceInfos[ path ].m_Owners.Add( owner );
			}
		}

		// 読み込んでいないと思われるリスト
		List<string> requestPaths = paths.FindAll( p => !alreadyLoadedResourcePaths.Contains( p ) );
		List<string> assetNames = new List<string>();
		foreach( string path in requestPaths ) {
			// The name is the path with '/' and '.' turned into '_', so "a/b.c" becomes "a_b_c",
			// the same key Load uses to pull the object from a bundle; null is sent when
			// isAssetLoad is false.
			assetNames.Add( isAssetLoad ? path.Replace( "/", "_" ).Replace( ".", "_" ) : null );
		}

		NetworkManager.I.RequestAssets( requestPaths, assetNames, ret => {

			// エラー許容有無
			AssetsModel assets = new AssetsModel();

			// Preloads get an empty AssetsModel here, before anything is registered or checked for
			// errors.
			if( isPreload ) {
				if( null != onComplete ) { onComplete( assets ); }
				return;
			}

			// AddAsset keeps an entry that is already valid and only adds owner, so a fresh result
			// does not replace it.
			foreach( string path in requestPaths ) {
				AddAsset( path, ret.results[ path ], owner );
			}

			// Covers every requested path, reused ones included; a duplicate path just writes the
			// same key again. If several entries are invalid, Error ends up holding the code of
			// the last one in path order.
			foreach( string path in paths ) {
				ResourceInfo resourceInfo = m_ResourceInfos[ path ];
				AssetModel asset = resourceInfo.m_Asset;
				assets.results[ path ] = asset;
				if( !resourceInfo.IsValid() ) {
					assets.Error = resourceInfo.GetErrorCode();
				}
			}
			if( App.Network.Error.None == assets.Error ) {
				if( null != onComplete ) { onComplete( assets ); }
			} else if( isPreload && IsNotCareInGameError ) {
				if( null != onComplete ) { onComplete( assets ); }
			} else if( UIManager.IsValid() ) {
				UIManager.I.CommonUI.OpenDialog( Dialog.Type.YesNo, assets.Error, s => {
					switch( s ) {
						case Dialog.Result.Yes:
							// Yes repeats the whole request with the same callback, so the waiting
							// coroutine continues only once a retry succeeds; any other answer
							// moves to the Fatal out-game scene.
							LoadRequest( paths, owner, onComplete, isAssetLoad, isPreload );
							break;
						default:
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							break;
					}
				} );
			} else {
				SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			}

		}, isPreload );
	}
	
	/// <summary>
	/// 読み込み済みのリソース情報を取得
	/// </summary>
	public UnityEngine.Object Load( string path ) {
		// When bundles are in use the log fires for any unregistered path; in either mode an
		// unregistered path returns null.
		if( !( m_ResourceInfos.ContainsKey(path) ) && NetworkManager.UseAssetBundle) {
			Debug.LogError( "[Resource] load local data: " + path );
		}

		if( !m_ResourceInfos.ContainsKey( path ) ) { return null; }
		// An entry can hold only the bundle; the object is then loaded under the underscore name
		// on the first call and cached in the entry.
		if( m_ResourceInfos[ path ].m_Asset.asset == null && m_ResourceInfos[ path ].m_Asset.assetBundle != null ) {
			m_ResourceInfos[ path ].m_Asset.asset
			= m_ResourceInfos[ path ].m_Asset.assetBundle.Load( path.Replace( "/", "_" ).Replace( ".", "_" ) );
		}

		return m_ResourceInfos[ path ].m_Asset.asset;
	}

	/// <summary>
	/// 読み込まれているかチェック
	/// </summary>
	public bool IsLoaded( string path ) {
		// True for any registered entry with a non-null AssetModel, even one whose Error is set,
		// so it does not imply IsValid.
		return GetAssetModel( path ) != null;
	}

	public AssetModel GetAssetModel( string path ) {
		if( !m_ResourceInfos.ContainsKey( path ) ) { return null; }
		return m_ResourceInfos[ path ].m_Asset;
	}

	/// <summary>
	/// The dictionary is new, but its values are the same ResourceInfo instances, so changing one
	/// through it changes the registry.
	/// </summary>
	public Dictionary<string, ResourceInfo> GetResourceInfos( Object owner ) {
		Dictionary<string, ResourceInfo> resoueceInfos = new Dictionary<string, ResourceInfo>();
		foreach( var resourceInfo in m_ResourceInfos ) {
			if( resourceInfo.Value.m_Owners.Contains( owner ) ) {
				resoueceInfos.Add( resourceInfo.Key, resourceInfo.Value );
			}
		}
		return resoueceInfos;
	}

	/// <summary>
	/// アセットを所有者から削除
	/// </summary>
	public int Unload( string path, Object owner ) {
		List<string> paths = new List<string>();
		paths.Add( path );
		return Unload( paths, owner );
	}
		
	/// <summary>
	/// アセットを所有者から削除
	/// </summary>
	public int Unload( List<string> paths, Object owner ) {
		// Counts every path that was registered when reached, whether or not owner was in its
		// list; it is not the number of entries freed.
		int unloadCount = 0;
		foreach( string path in paths ) {
			if( !m_ResourceInfos.ContainsKey( path ) ) { continue; }
			m_ResourceInfos[ path ].m_Owners.Remove( owner );
			// Runs a full non-forced sweep after each path, which frees any ownerless entry,
			// including entries unrelated to this call; a later path freed that way is skipped and
			// not counted.
			CheckRemoveAllAsset();
			unloadCount++;
		}
		return unloadCount;
	}

	/// <summary>
	/// アセットを所有者から削除
	/// </summary>
	public int Unload( Object owner ) {
		// Collects the paths first, because Unload removes dictionary entries while it frees them.
		List<string> paths = new List<string>();
		foreach( var resourceInfo in m_ResourceInfos ) {
			if( resourceInfo.Value.m_Owners.Contains( owner ) ) {
				paths.Add( resourceInfo.Key );
			}
		}
		return Unload( paths, owner );
	}

	/// <summary>
	/// アセットを追加
	/// </summary>
	private void AddAsset( string path, AssetModel asset, Object owner ) {

		// リソース情報がない場合は作る
		if( !m_ResourceInfos.ContainsKey( path ) ) {
			m_ResourceInfos.Add( path, new ResourceInfo() );
		}

		// 所有リソースがない場合は追加する
		if( !m_ResourceInfos[ path ].IsValid() ) {
			m_ResourceInfos[ path ].m_Asset = asset;
		}

		// リソースの所有者情報がない場合は追加する
		if( !m_ResourceInfos[ path ].m_Owners.Contains( owner ) ) {
			m_ResourceInfos[ path ].m_Owners.Add( owner );
		}
	}
	
	/// <summary>
	/// アセットを削除
	/// </summary>
	private void RemoveAsset( string path ) {
		// Callers pass only registered paths; the entry's bundle is unloaded with true before the
		// entry is dropped.
		AssetModel asset = m_ResourceInfos[ path ].m_Asset;
		asset.UnloadAssetBundle( true );
		m_ResourceInfos[ path ].m_Owners.Clear();
		m_ResourceInfos.Remove( path );
	}

	/// <summary>
	/// アセット削除チェック
	/// </summary>
	private bool CheckRemoveAsset( string path, bool isForce = false ) {
		// List.Remove drops only the first null owner, so an entry with two null owners still
		// counts as owned after one check.
		m_ResourceInfos[ path ].m_Owners.Remove( null );
		if( !isForce && m_ResourceInfos[ path ].m_Owners.Count > 0 ) { return false; }
		RemoveAsset( path );
		return true;
	}

	/// <summary>
	/// すべてのアセット削除チェック
	/// </summary>
	public int CheckRemoveAllAsset( bool isForce = false ) {
		int removeCount = 0;
		// The keys are copied first because CheckRemoveAsset removes entries, which would break a
		// direct dictionary enumeration; with isForce true every entry is unloaded and removed.
		var keys = m_ResourceInfos.Keys.ToList();
		foreach( string path in keys ) {
			removeCount += CheckRemoveAsset( path, isForce ) ? 1 : 0;
		}
		return removeCount;
	}
}
