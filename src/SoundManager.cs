/*
 * Plays background music, jingles, sound effects and character voices, each through its own
 * AudioSource, with volumes read from and written back to the global config. BGM loads
 * asynchronously through ResourceManager, and only the most recently requested track is applied
 * once loading finishes. Jingles load synchronously from Resources, while sound effects load from
 * Resources or from ResourceManager and the asset bundle. Sound effect requests are counted per
 * name and the counts are cleared every Update, which caps how often one effect can start in a
 * frame. Voice file paths are built from a card id and a voice type, and can be preloaded in bulk
 * before playback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サウンド管理クラス
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	#region *** Enum / richtext Classes ***
	/// <summary>
	/// メニュー音種別
	/// </summary>
	public enum BGM : int {
		/// <summary>
		/// Each member's name is used as the file name by GetAssetPathBGM, so renaming one changes
		/// which asset loads. The trailing numbers track member positions: inserting a member
		/// shifts every later value.
		/// </summary>
		None	= 0,
		Title	= 1,	// タイトル
		Menu,			// メニュー
		Area,			// エリアセレクト
		Town,			// 街
		Portal,			// ポータル

		//stage
		Stg_Grass_D,
		Stg_Grass_N,
		Stg_Cave_D,
		Stg_Ruin_D,
		Stg_Mountain_D,
		Stg_Mountain_N,
		Stg_Castle_D,
		Stg_Tropical_D,
		Stg_Tropical_N,
		Stg_Factory_D,
		Stg_Factory_N,
		Stg_Forest_D,
		Stg_Forest_N,
		Stg_Boss_S,//19
		Stg_Boss_M,
		Stg_Boss_L,
		Stg_Boss_P,

		Talk_Life,	//23
		Talk_Sad,
		Talk_Serious,
		Talk_Fun,
		
		Movie_L	,
		Movie_S	,
		
		Gacha_C,	//29
		Gacha_W,	//30

		Intro		,//31
		Gacha		,//32

		Song		,//33
		Song_Portal	,//34

		Max
	};

	/// <summary>
	/// ジングル
	/// </summary>
	public enum JINGLE
	{
		/// <summary>
		/// The member name becomes the file name under Sound/Jingle through ToString in
		/// Play(JINGLE).
		/// </summary>
		Missionstart,	//start	
		Missioncomplete,//end		
		Victory,		//result	
		Missionfaild,	//end		
		Continue,		//cont_clear
		
		Build_done,		//shop
		Build_lvup,		//shop
		Rankup		,	//rank_up
		
		dummy1		,	//dummy
		
		Areaclear	,	//sc1
		Challenge	,	//chal
		
		Levelup		,	//levelup
		Levelup_love,	//levelup
		
		dummy3		,	//dummy
		
		Bossbattle	,	//battle
		Continue_alone,	//cont_clear
		Result_itemget,	//goodie
		Awake,			//Field awakening
	}

	/// <summary>
	/// SE
	/// </summary>
	public enum SE
	{
		/// <summary>
		/// The member name is the file name under Sound/SE. None is set to -1 so it can't collide
		/// with the sequential values that start at 0.
		/// </summary>
		decide,		//  決定				
		cancel,		//  キャンセル	
		ok_b,		//  いいんですね？		
		ok,			//  OK				
		cancel_a,	//  NG			
		cancel_b,	//  NG2			
		set,		//  セット			
		off,		//  ガチャ解除,			
		sell,		//  売却			
		build,		//  改築			
		trans,		//  ポータル		
		buildset,	//  建築決定:BuildSet	
		treasure,	//  宝箱			
		gacha,		//  ガチャ			
		synthesis,	//  合成			
		smithing,	//  装備合成		
		equip,		//  装備脱着		
		forge,		//  鍛冶			
		strengthen,	//  強化			
		evolution,	//  進化			
		box,		//  箱				
		tsubo,		//  壺				
		statue,		//  像				
		sword_hit_small,
		sword_small,
		glove_hit_small,
		lance_hit_small,
		hammer_hit_small,
		bow_small,
		bow_hit_small,
		magic_small,
		magic_hit_small,

		sword_hit_large,
		glove_small,
		glove_hit_large,
		lance_hit_large,
		hammer_hit_large,
		bow_hit_large,
		magic_hit_large,
		
		buff,
		hammer_large,
		
		lance_small,
		hammer_small,
		stinger,	
		sword_large,	
		glove_large,	
		lance_large,
		magic_large,	
		damage,			
		down,
		dead,
		
		poisonbreath,	
		bone,
		firebreath,	
		bubble,
		
		assault,
		bow_large,
		skill_cam,
		ineffective,
		/// <summary>
		/// The 59 matches this member's position when counted from decide = 0.
		/// </summary>
		guard,  //59 ダメージ0
		enm_death,
		
		
		// Cutscene SEID data
		se_as_000x0004,
		se_as_00010202,
		se_as_00010204,
		se_as_00010205,
		se_as_00010206,
		se_as_00010207,
		se_as_00010208,
		se_as_00010209,
		se_as_00010210,
		se_as_00010211,
		se_as_00010212,
		se_as_00010213,
		se_as_00010214,
		se_as_00010215,
		se_as_00010216,
		se_as_00010217,
		se_as_00020204,
		se_as_00020205,
		se_as_00020206,
		se_as_00020207,
		se_as_00020208,
		se_as_00020209,
		se_as_00020210,
		se_as_00020211,
		se_as_00020212,
		se_as_00020213,
		se_as_00020214,
		se_as_00020215,
		se_as_00020216,
		se_as_00020217,
		se_as_00030204,
		se_as_00030205,
		se_as_00030206,
		se_as_00030207,
		se_as_00030208,
		se_as_00030209,
		se_as_00030210,
		se_as_00030211,
		se_as_00030212,
		se_as_00030213,
		se_as_00030214,
		se_as_00030215,
		se_as_00030216,
		se_as_00030217,
		se_as_00040204,
		se_as_00040205,
		se_as_00040206,
		se_as_00040207,
		se_as_00040208,
		se_as_00040209,
		se_as_00040210,
		se_as_00040211,
		se_as_00040212,
		se_as_00040213,
		se_as_00040214,
		se_as_00040215,
		se_as_00040216,
		se_as_00040217,
		se_as_00050203,
		se_as_00050204,
		se_as_00050205,
		se_as_00050206,
		se_as_00050207,
		se_as_00050208,
		se_as_00050209,
		se_as_00050210,
		se_as_00050211,
		se_as_00050212,
		se_as_00050213,
		se_as_00050214,
		se_as_00050215,
		se_as_00050216,
		se_as_00050217,
		se_as_00060203,
		se_as_00060204,
		se_as_00060205,
		se_as_00060206,
		se_as_00060207,
		se_as_00060208,
		se_as_00060209,
		se_as_00060210,
		se_as_00060211,
		se_as_00060212,
		se_as_00060213,
		se_as_00060214,
		se_as_00060215,
		se_as_00060216,
		se_as_00060217,
		se_as_00060218,
		se_as_00060219,
		se_as_00010217_1,
		se_as_00010217_2,
		se_as_00020213_1,
		se_as_00020213_2,
		se_as_00020213_3,
		se_as_00020213_4,
		se_as_00020214_1,
		se_as_00020214_2,
		se_as_00020214_3,
		se_as_00020214_4,
		se_as_00020215_1,
		se_as_00020215_2,
		se_as_00020215_3,
		se_as_00020216_1,
		se_as_00020216_2,
		se_as_00020216_3,
		se_as_00030204_1,
		se_as_00030204_2,
		se_as_00030204_3,
		se_as_00030205_1,
		se_as_00030205_2,
		se_as_00030205_3,
		se_as_00030205_4,
		se_as_00030205_5,
		se_as_00030206_1,
		se_as_00030206_2,
		se_as_00030206_3,
		se_as_00030207_1,
		se_as_00030207_2,
		se_as_00030207_3,
		se_as_00030208_1,
		se_as_00030208_2,
		se_as_00030208_3,
		se_as_00030211_1,
		se_as_00030211_2,
		se_as_00030212_1,
		se_as_00030212_2,
		se_as_00030212_3,
		se_as_00030213_1,
		se_as_00030213_2,
		se_as_00030213_3,
		se_as_00030214_1,
		se_as_00030214_2,
		se_as_00030214_3,
		se_as_00030214_4,
		se_as_00030214_5,
		se_as_00040206_1,
		se_as_00040206_2,
		se_as_00040206_3,
		se_as_00040207_1,
		se_as_00040207_2,
		se_as_00040207_3,
		se_as_00040208_1,
		se_as_00040208_2,
		se_as_00040208_3,
		se_as_00040211_1,
		se_as_00040211_2,
		se_as_00040211_3,
		se_as_00040213_1,
		se_as_00040213_2,
		se_as_00040213_3,
		se_as_00040215_1,
		se_as_00040215_2,
		se_as_00040215_3,
		se_as_00040215_4,
		se_as_00040215_5,
		se_as_00040216_1,
		se_as_00040216_2,
		se_as_00040216_3,
		se_as_00050204_1,
		se_as_00050204_2,
		se_as_00050204_3,
		se_as_00050204_4,
		se_as_00050204_5,
		se_as_00050205_1,
		se_as_00050205_2,
		se_as_00050205_3,
		se_as_00050205_4,
		se_as_00050205_5,
		se_as_00050205_6,
		se_as_00050206_1,
		se_as_00050206_2,
		se_as_00050206_3,
		se_as_00050208_1,
		se_as_00050208_2,
		se_as_00050208_3,
		se_as_00050209_1,
		se_as_00050209_2,
		se_as_00050210_1,
		se_as_00050210_2,
		se_as_00050211_1,
		se_as_00050211_2,
		se_as_00050212_1,
		se_as_00050212_2,
		se_as_00050213_1,
		se_as_00050213_2,
		se_as_00050214_1,
		se_as_00050214_2,
		se_as_00050214_3,
		se_as_00050214_4,
		se_as_00050216_1,
		se_as_00050216_2,
		se_as_00050216_3,
		se_as_00050217_1,
		se_as_00050217_2,
		se_as_00050217_3,
		se_as_00060206_1,
		se_as_00060206_2,
		se_as_00060206_3,
		se_as_00060206_4,
		se_as_00060207_1,
		se_as_00060207_2,
		se_as_00060207_3,
		se_as_00060207_4,
		se_as_00060208_1,
		se_as_00060208_2,
		se_as_00060208_3,
		se_as_00060208_4,
		se_as_00060211_1,
		se_as_00060211_2,
		se_as_00060211_3,
		se_as_00060211_4,
		se_as_00060212_1,
		se_as_00060212_2,
		se_as_00060213_1,
		se_as_00060213_2,
		se_as_00060215_1,
		se_as_00060215_2,
		se_as_00060216_1,
		se_as_00060216_2,
		se_as_00060216_3,
		se_as_00060218_1,
		se_as_00060218_2,
		se_as_00060218_3,
		se_as_00060219_1,
		se_as_00060219_2,
		charagacha_dive,
		charagacha_fall,
		charagacha_ring,
		charagacha_land,
		charagacha_lowrare,
		charagacha_highrare,
		bukigacha_ball,
		bukigacha_insert,
		bukigacha_shake,
		bukigacha_open,
		bukigacha_lowrare,
		bukigacha_highrare,
		weapongacha,
		se_as_11000100,
		se_as_11000101,
		se_as_11000102,
		se_as_11000200,
		se_as_11000201,
		se_as_11001101,
		se_as_11001100_1,
		se_as_11001100_2,
		se_as_11001102_1,
		se_as_11001102_2,
		se_as_11001102_3,
		se_as_11001200_1,
		se_as_11001200_2,
		se_as_11002100,
		se_as_11002101,
		se_as_11002102,
		se_as_11002200_1,
		se_as_11002200_2,
		se_as_11002200_3,
		se_as_11002202,
		se_as_11002202_e,
		se_as_11002202_s_1,
		se_as_11002202_s_2,
		se_as_11002202_s_3,
		se_as_11002202_s_4,
		se_as_11002203,
		se_as_11002208,
		se_as_11002209_1,
		se_as_11002209_2,
		se_as_11002209_3,
		se_as_11003100,
		se_as_11003101,
		se_as_12000200,
		se_as_12001011,
		se_as_12001011_1,
		se_as_12001011_2,
		se_as_12001100_1,
		se_as_12001100_2,
		se_as_12001101_1,
		se_as_12001101_2,
		se_as_12001200_1,
		se_as_12001200_2,
		se_as_12001207_1,
		se_as_12001207_2,
		se_as_12001208_1,
		se_as_12001208_2,
		se_as_12001208_3,
		se_as_12001208_4,
		se_as_12001209_1,
		se_as_12001209_2,
		se_as_12001209_3,
		se_as_12001209_4,
		se_as_12003100,
		se_as_12003101_1,
		se_as_12003101_2,
		se_as_12003200,
		se_as_12003201,
		se_as_12003202,
		se_as_12003204,
		se_as_12003205,
		se_as_12003206,
		se_as_v_00000000,
		se_as_v_00000001,
		se_as_v_00000002,
		se_as_v_00000003,
		se_as_v_00000004,
		se_as_v_00000005,
		se_as_v_00000006,
		se_as_v_00000007,
		se_as_v_00000008,


		result_slide_card,
		result_star,
		fukidashi,
		text,
		count,
		get1,
		get2,
		HoshiTanukiDeath  ,	
		wep_enhance,
		wep_evolv,
		
		se_cutscene_0000,
		se_cutscene_9999,
		
		foot,
		soul_open,
		recover,
		
		gold,
		gold_drop,
		lune_get,
		pichon,
		wall_close,
		wall_open,
		enemy_appear,

		None	= -1,
	}
	/// <summary>
	/// ボイス
	/// </summary>
	public enum VoiceType
	{
		/// <summary>
		/// The declaration order fixes the voice file number, which is the value plus one: Skill
		/// maps to 01.wav and Join to 23.wav. Max is therefore 23.
		/// </summary>
		Skill,
		Start,
		Appear,
		Return,
		Win,
		Attack1,
		Attack2,
		Damage1,
		Damage2,
		Damage3,
		Die,
		Happy,
		Angry,
		Sad,
		Bath,
		Rest,
		Greet1,
		Greet2,
		Greet3,
		Greet4,
		Greet5,
		Compose,
		Join,

		Max,

		// Other names for the voices above (not counted in Max)
		Battle = Attack1,
		Victory = Attack2,
		Random_0 = Greet1,	// Random_0 + 0..4 = Greet1..Greet5
		etc5 = Happy,
		etc6 = Angry

	}

	public enum VoiceExtraType
	{
		OpeningPrologue // opening prolog
	}
	#endregion


#region *** Inspector Settings ***
	/// <summary>
	/// Each channel has its own source, so stopping or re-pitching one channel leaves the others
	/// untouched.
	/// </summary>
	[SerializeField] private AudioSource m_AudioSourceBGM = default;
	[SerializeField] private AudioSource m_AudioSourceJingle = default;
	[SerializeField] private AudioSource m_AudioSourceSE = default;
	[SerializeField] private AudioSource m_AudioSourceVoice = default;
#endregion

	/// <summary>
	/// Set as soon as a track is requested, before its clip has loaded. The load callback compares
	/// against it to drop results that are out of date. It is not changed by Play(BGM.None).
	/// </summary>
	public BGM m_LastBgmIndex{get;private set;}
	/// <summary>
	/// Path of the clip now held by the BGM source. It is released through ResourceManager when
	/// another clip replaces it.
	/// </summary>
	private string currentBGMFile = string.Empty;
	private string currentJingleFile = string.Empty;

	private bool isBGMVolumeResume = false;

	private System.Action callBackJingle = null;

	/// <summary>
	/// Number of starts per SE name since the last Update. The key is the enum name string.
	/// </summary>
	private Dictionary< string , int > m_PlaySE = new Dictionary<string, int>();
	/// <summary>
	/// Upper bound on the per-call overlap limit, applied with Mathf.Min in PlaySE.
	/// </summary>
	public int m_GlobalOverlapLimit = 3;

	#region *** Unity Methods ***
	//****** 初期化

	void Start()
	{
		// Also pushes the saved value into NGUITools.soundVolume, through ChangeSEVolume.
		ChangeSEVolume( Singleton<GlobalDataManager>.I.m_Config.volumeSe );
	}

	void Update()
	{
		// Clearing this here makes the overlap count in PlaySE a per-frame count.
		m_PlaySE.Clear();
	}

	#endregion
	
	#region *** Static/Public Func ***
	
	/// <summary>
	/// BGM再生
	/// </summary>
	public void Play( BGM index , bool isLoop = true, System.Action onPlay = null)
	{
		// Cancels a pending fade so that it can't lower or stop the new track. This works only
		// because StopBGM starts the fade by its string name.
		StopCoroutine("FadeOutBGM");
		if ( index == BGM.None )
		{
			// None stops at once and calls onPlay synchronously. m_LastBgmIndex keeps the previous
			// track, so ResumeBGM replays that track.
			StopBGM();
			if(onPlay != null)	onPlay();
		}else{
			// For a real track, onPlay runs only after the clip has loaded and started.
			PlayBGM( index , isLoop , onPlay);
		}
	}
	
	/// <summary>
	/// BGM名抽出
	/// </summary>
	public static string GetAssetPathBGM(BGM index) {
		// For example, BGM.Town gives "Sound/BGM/Town.wav".
		return string.Format("Sound/BGM/{0}.wav", index);
	}

	/// <summary>
	/// BGM再開
	/// </summary>
	public void ResumeBGM()
	{
		// If the last track is already loaded, PlayBGM's same-index branch restores the config
		// volume and restarts it without reloading.
		if( m_LastBgmIndex >= BGM.None )
		{
			Play( m_LastBgmIndex );
		}
	}
	
	/// <summary>
	/// ジングル再生
	/// </summary>
	public void Play( JINGLE index , bool isLoop = false )
	{
		PlayJingle( index.ToString(), isLoop );
	}
	/// <summary>
	/// SE再生
	/// </summary>
	public bool Play( SE index , bool isLoop = false, float octa = 0f)
	{
		float seVol = Singleton<GlobalDataManager>.I.m_Config.volumeSe;
		// Only decide and cancel load from Resources. The volume is read from the config on every
		// call. No overlap limit is passed, so it defaults to 0, and Mathf.Min(0, 3) gives 0. The
		// first call in a frame stores a count of 1, and a second call sees 1 > 0 and is skipped,
		// so each effect starts at most once per frame from here.
		PlaySE( index.ToString() , seVol, index == SE.cancel || index == SE.decide, isLoop, octa);
		// The result is false in every case, whatever PlaySE did.
		return false;
	}
	
	/// <summary>
	/// ジングル停止
	/// </summary>
	public void StopJingle(  )
	{
		m_AudioSourceJingle.Stop();
	}
	public void StopSELoop(  )
	{
		m_AudioSourceSE.Stop();
		
		// PlaySE reads the loop flag to detect a running looped effect, so the flag has to be
		// cleared along with the stop.
		m_AudioSourceSE.loop = false;
	}
	
	/// <summary>
	/// BGM停止
	/// </summary>
	public void StopBGM(float time = 0.0f)
	{
		// A time of zero or less stops the track immediately. A positive time fades it out.
		if(time <= 0.0f){
			Debug.Log("Stop" + currentBGMFile);
			if(m_AudioSourceBGM != null)
			{
				m_AudioSourceBGM.Stop();
			}
		}else{
			StartCoroutine("FadeOutBGM", time);
		}
		
	}
	
	/// <summary>
	/// Fades the volume linearly from its starting value to zero, then stops the track. Each step
	/// advances by Time.fixedDeltaTime but waits 0.02 s, so the real length depends on the fixed
	/// timestep. For example, with a duration of 1 and a fixed step of 0.02, there are 50 steps and
	/// the volume is half of firstVol after 25 of them.
	/// </summary>
	IEnumerator FadeOutBGM(float duration)
	{
		float currentTime = 0.0f;
		
		float waitTime = 0.02f;
		
		float firstVol = m_AudioSourceBGM.volume;
		
		while(duration > currentTime)
		{
			currentTime += Time.fixedDeltaTime;
			// Clamp01 stops the last step from going negative when currentTime overshoots the
			// duration. The volume is left at zero afterwards, and PlayBGM restores it from the
			// config.
			m_AudioSourceBGM.volume = Mathf.Clamp01(firstVol*(duration - currentTime) / duration);
			
			yield return new WaitForSeconds (waitTime);
		}
		m_AudioSourceBGM.Stop();
	}
	
	void PlayBGM(BGM index, bool isLoop, System.Action onPlay = null)
	{
		if( null == m_AudioSourceBGM )
		{
			return;
		}
		
		// Re-requesting the current track restores the config volume, which undoes a finished
		// fade, and restarts playback if it has stopped. The loop flag is not changed here.
		if(m_LastBgmIndex == index)
		{
			m_AudioSourceBGM.volume = Singleton<GlobalDataManager>.I.m_Config.volumeBgm;
			if(!m_AudioSourceBGM.isPlaying)
			{
				m_AudioSourceBGM.Play();
			}
			return;
		}
		// Assigned before the load starts, so that a later request overrides this one even if this
		// load finishes last.
		m_LastBgmIndex = index;
		
		string path = GetAssetPathBGM(index);
		
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) => {
			
			// Another Play call changed the track while this one was loading, so this result is
			// ignored.
			if(!GetAssetPathBGM(m_LastBgmIndex).Equals(path))	return;
			
			// Releases the previous clip before swapping, both through Unity and through
			// ResourceManager under its recorded path.
			if(m_AudioSourceBGM.clip != null)
			{
				Resources.UnloadAsset(m_AudioSourceBGM.clip);
				m_AudioSourceBGM.clip = null;
			
				Singleton<ResourceManager>.I.Unload(currentBGMFile, this);
			}
			
			currentBGMFile = path;
			
			var uAudioCLip = asset.asset as AudioClip;
			// If the asset is not an AudioClip, the old clip has already been released and
			// currentBGMFile updated, so the source is left with no clip.
			if (uAudioCLip == null) return;
			
			m_AudioSourceBGM.transform.parent = this.transform;
			
			m_AudioSourceBGM.clip = uAudioCLip;
			m_AudioSourceBGM.volume = Singleton<GlobalDataManager>.I.m_Config.volumeBgm;
			m_AudioSourceBGM.loop = isLoop;
			m_AudioSourceBGM.Play();
			if(onPlay != null)	onPlay();
		}));
	}

	/// <summary>
	/// BGM再生中か?
	/// </summary>
	public bool IsPlayingBGM()
	{
		// Returns false both when there is no source and when no clip has loaded yet, as after a
		// failed load.
		if( null == m_AudioSourceBGM )
		{
			return false;
		}

		if( null == m_AudioSourceBGM.clip )
		{
			return false;
		}

		return m_AudioSourceBGM.isPlaying;
	}
	
	/// <summary>
	/// BGM volume proc
	/// </summary>
	public void ChangeBGMVolume( float volume)
	{
		// The value is stored in the config so that later PlayBGM calls apply it. A running fade
		// will overwrite the source volume on its next step.
		Singleton<GlobalDataManager>.I.m_Config.volumeBgm = volume;
		
		if(m_AudioSourceBGM != null)
		{
			m_AudioSourceBGM.volume = volume;
		}
	}
	/// <summary>
	/// SE volume proc
	/// </summary>
	public void ChangeSEVolume( float volume )
	{
		// The value also drives NGUI's UI sounds. Play(SE) reads the config on each call, so the
		// change applies to the next effect.
		Singleton<GlobalDataManager>.I.m_Config.volumeSe = volume;
		
		NGUITools.soundVolume = volume;
	}
	/// <summary>
	/// VOICE volume proc
	/// </summary>
	public void ChangeVoiceVolume( float volume )
	{
		// Only stored here. PlayVoice reads it on each play.
		Singleton<GlobalDataManager>.I.m_Config.volumeVoice = volume;
	}
	
	/// <summary>
	/// ジングル再生
	/// </summary>
	void PlayJingle( string name , bool isLoop)
	{
		// Replaying the current jingle only restarts it if it has stopped, without reloading it.
		if( currentJingleFile.Equals( name ) && m_AudioSourceJingle != null )
		{
			if(!m_AudioSourceJingle.isPlaying)
			{
				m_AudioSourceJingle.Play();
			}
			return;
		}
		
		m_AudioSourceJingle.transform.parent = this.transform;
		
		string base_path = "Sound/Jingle";
		// The path has no extension, because Resources.Load takes none. For example,
		// JINGLE.Victory gives "Sound/Jingle/Victory".
		string path = base_path + "/" + name;
		m_AudioSourceJingle.clip = Resources.Load( path ) as AudioClip;
		
		// Jingles use the SE volume setting, not the BGM setting.
		m_AudioSourceJingle.volume = Singleton<GlobalDataManager>.I.m_Config.volumeSe;
		m_AudioSourceJingle.loop = isLoop;
		m_AudioSourceJingle.Play();
	}
	
	void OnCompleteJingle()
	{
		

	}
	
	/// <summary>
	/// SE再生
	/// </summary>
	GameObject PlaySE( string name,float volume, bool isLocal, bool isLoop, float octa = 0f, int overlapLimit = 0 )
	{
		// The effective limit is the smaller of the argument and m_GlobalOverlapLimit. A name is
		// refused once its count for this frame exceeds that limit. With a limit of 3, four starts
		// are allowed and the fifth returns null.
		overlapLimit = Mathf.Min(overlapLimit, m_GlobalOverlapLimit);
		if(m_PlaySE.ContainsKey(name) && m_PlaySE[name] > overlapLimit) return null;
		if(!m_PlaySE.ContainsKey(name))
		{
			m_PlaySE.Add(name, 0);
		}
		m_PlaySE[name]++;
		AudioClip clip = null;

		string base_path = "Sound/SE";
		// Local effects load from Resources without an extension. Other effects use a ".wav" path,
		// either through ResourceManager or, when asset bundles are enabled, from the bundle
		// registered under "Sound/SE".
		if (isLocal)
		{
			clip = Resources.Load(base_path + "/" + name) as AudioClip;
		}else{
			string path = base_path + "/" + name + ".wav";
			if (!NetworkManager.UseAssetBundle) {
				clip = Singleton<ResourceManager>.I.Load(path) as AudioClip;
			} else {
				var assetModel = Singleton<ResourceManager>.I.GetAssetModel( base_path );
				clip = assetModel.assetBundle.Load(path) as AudioClip; 
			}
		}

		// A running looped effect is stopped before any new effect, one-shots included. Because
		// Stop acts on the whole shared source, sounds already playing on it end too.
		if(m_AudioSourceSE.loop) StopSELoop();
		
		// Converts semitones to a pitch ratio: 12 gives 2.0, -12 gives 0.5, and 0 gives 1. Pitch
		// is set on every call, so it never carries over to the next effect.
		m_AudioSourceSE.pitch = Mathf.Pow(2.0f, octa/12.0f);
		if(isLoop) 
		{
			m_AudioSourceSE.loop = true;
			m_AudioSourceSE.clip = clip;
			m_AudioSourceSE.Play();
		}
		else
		{
			// A one-shot uses the volume argument as its scale. A looped clip plays at the
			// source's own volume instead.
			m_AudioSourceSE.PlayOneShot(clip, volume);
		}
		return null;
	}
	
	///<summary>
	/// ボイスデータのパスを生成する
	/// cardの編隊番号から. ファイル名はvoicIdと型数値
	///</summary>
	public static string GetAssetVoicePath( int cardId, VoiceType type ){
		// For example, cardId 1234 with VoiceType.Win (value 4) gives
		// "Sound/Voice/Player/00001234/05.wav".
		return string.Format("Sound/Voice/Player/{0:00000000}/{1:00}.wav",cardId,(int)type+1);
	}
	
	/// <summary>
	/// ボイス抽出
	/// </summary>
	public static string GetAssetVoicePath( VoiceExtraType type ){
		switch(type){
		case VoiceExtraType.OpeningPrologue:
			return "Sound/Voice/Opening/prolog.wav";
		}
		return "Sound/Voice/Opening/prolog.wav";
	}

	///<summary>
	/// ボイスセットファイルパスを生成する
	/// cardの編隊番号から
	///</summary>
	public static string[] GetAssetVoicePaths( int cardId ){
		// There is one path per voice from 0 to Max - 1, so array index i holds file number i + 1.
		// Aliases add no entries.
		var paths = new string[(int)VoiceType.Max];
		for(int i = 0 ; i < (int)VoiceType.Max ; i++){
			paths[i] = GetAssetVoicePath(cardId, (VoiceType)i);
		}
		return paths;
	}

	///<summary>
	/// ボイスセット一括ロード
	///</summary>
	public IEnumerator LoadAsyncVoiceSet( int cardId, System.Action<AssetsModel> oncomplete ){
		// Loads every voice path for the card in one request, with this gameObject as the owner.
		// The coroutine finishes only after ResourceManager's own load coroutine completes.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(new List<string>(GetAssetVoicePaths(cardId)), this.gameObject, oncomplete));
	}

	///<summary>
	/// ボイスロード
	///</summary>
	public IEnumerator LoadAsyncVoice( int cardId, VoiceType voiceType, System.Action<AssetModel> oncomplete ){
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(GetAssetVoicePath(cardId, voiceType), this.gameObject, oncomplete));
	}

	///<summary>
	/// ボイス再生
	///</summary>
	public void PlayVoice( int cardId, VoiceType type ){
		PlayVoice(GetAssetVoicePath(cardId, type));
	}

	public void PlayVoice( VoiceExtraType type ){
		PlayVoice(GetAssetVoicePath(type));
	}

	public void PlayVoice( string path ){
		// Loads synchronously through ResourceManager, then plays the clip.
		var clip = Singleton<ResourceManager>.I.Load(path) as AudioClip;
		PlayVoice(clip);
	}
	public void PlayVoice( AudioClip audioClip ){
		float volume = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;
		// PlayOneShot lets several voices overlap on the one voice source, each at the voice
		// volume from the config.
		m_AudioSourceVoice.PlayOneShot(audioClip, volume);
	}

	/// <summary>
	/// ボイス止める
	/// </summary>
	public void StopVoice(){
		m_AudioSourceVoice.Stop();
	}

	#endregion
}
