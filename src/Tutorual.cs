/*
 * Tracks a saved tutorial step and tells menus and scenes whether a feature is unlocked or which
 * tutorial stage is running. The checks go through CurrentStep, which reports NotTutorial whenever
 * the current area's id is above 1, and IsTutorial, which holds only for steps strictly between
 * NotTutorial and Complete. The unlock gates pass whenever IsTutorial is false and otherwise
 * compare CurrentStep with a Step threshold. Some gates also read flags from the common save data
 * at the boundary step. Several Step names share one number, so they are interchangeable in both
 * comparisons and switch cases.
 */
using System;

[Serializable]
public class Tutorual
{
	/// <summary>
	/// Steps are compared by number with &lt;, &lt;= and ==, so a step's value decides which gates
	/// it falls before or after.
	/// </summary>
	public enum Step
	{
		/// <summary>
		/// A step of 0 already counts as in the tutorial, because IsTutorial only excludes -1 and
		/// below.
		/// </summary>
		CreateUser		= 0,
		
		QuestDream		= 10, //イベントパートあり

		Quest1st = QuestDream, //名前入力(名前入力に入ったらセーブ)

		UpdateUserName = 20,

		/// <summary>
		/// LocationSelect, QuestSelect, HelperSelect, Quest2nd and NeedSave are all 30 and compare
		/// equal.
		/// </summary>
		LocationSelect = 30,
		QuestSelect = 30,
		HelperSelect = 30,
		Quest2nd = 30,

		NeedSave	= 30,

		UnitEnhance = 80, //スキル育成１回
		
		Quest3rd = 100, //ストーリー＋Kyle戦

		Quest4th = 120,	//ストーリー
		GachaWeapon	= Quest4th,	//武器召喚 天井召喚

		WeaponEquip	= 130,	//武器装着

		WeaponEnhance = 140,//武器強化

		Quest5th = 150,	//ストーリーパート

		GachaChara	= 155, //キャラ召喚　天井召喚
		
		DeckEdit		= 160,	//デッキ編集
		
		Portal	= 165,	//ポータルストーン破壊
		DeckSelect = Portal,

		AirisFirstMeet = 170,
		Quest6th = AirisFirstMeet,//Airisと遭遇(ストーリー)
		
		Town = 190,	//村に帰る
		
		TownBuildStart	= 200, //施設バトン作成 5分まち

		TownBuildWait	= 210, //建物建築開始　イベントパート

		World	= 220, //ワールド解放　イベント

		/// <summary>
		/// Complete (230) and any larger value count as finished, since IsTutorial needs
		/// CurrentStep below Complete.
		/// </summary>
		Complete		= 230,	//チュートリアル終了		
		
		NotTutorial	= -1, //入った瞬間はチュートリアルする状態ではないが		
	}
	public Step CurrentStep
	{
		// Example: with areaId 2 this returns NotTutorial whatever step holds, so IsTutorial is
		// false and every gate written as !IsTutorial() || ... passes; with areaId 0 or 1 the
		// stored step is returned.
		get{
			//チュートリアルは未解放エリアでは動作しない
			return 1 < Singleton<GlobalDataManager>.I.m_CurrentArea.areaId ? Step.NotTutorial : (Step)step;
		}
	}
	/// <summary>
	/// A number not named in Step still casts and compares numerically; for example 95 passes
	/// UnitEnhance &lt; CurrentStep but matches no equality check.
	/// </summary>
	public int step = (int)Step.NotTutorial;

	/// <summary>
	/// クエスト選択メニューが有効か
	/// </summary>
	public bool IsEnableQuest()
	{ return true;}

	/// <summary>
	/// 街に移動できるか
	/// </summary>
	public bool IsEnableTown()
	{
		// At the Town step itself, the town opens only once the save data reports IsLeaveKyle;
		// from any later step it is open.
		return !IsTutorial() || Step.Town < CurrentStep ||
			( Step.Town == CurrentStep &&
			  Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLeaveKyle()
			 );
	}

	/// <summary>
	/// 宿屋が有効か
	/// </summary>
	public bool IsEnableInn()
	{
		// At UnitEnhance the inn opens once IsMetRune is set; IsEnableInnUnitEnhance uses the same
		// rule.
		return !IsTutorial() || Step.UnitEnhance < CurrentStep ||
			( Step.UnitEnhance == CurrentStep &&
			  Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune()
			 );
	}

	/// <summary>
	/// Unlike the strict &lt; gates, &lt;= opens the portal at Portal (165) itself.
	/// </summary>
	public bool IsEnablePortal()
	{ return !IsTutorial() || Step.Portal <= CurrentStep ;}
	
	/// <summary>
	/// ガチャが有効か
	/// </summary>
	public bool IsEnableGacha()
	{
		// At Quest4th, which GachaWeapon shares, gacha opens once IsMetBaron is set;
		// IsGachaWeaponTutorial uses the same flag to mark the weapon draw as running.
		return !IsTutorial() || Step.Quest4th < CurrentStep ||
			( Step.Quest4th == CurrentStep &&
			  Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetBaron()
			 );
	}
	
	/// <summary>
	/// ショップが有効か
	/// </summary>
	public bool IsEnableShop()
	{ return true;}
	
	/// <summary>
	/// ワールド切り替えが可能か
	/// </summary>
	public bool IsEnableWorld()
	{ return !IsTutorial() || Step.World <= CurrentStep ;}
	
	/// <summary>
	/// クエスト発生が可能か(場面によっては不可能)
	/// </summary>
	public bool IsEnableQuestGenerate()
	{
		// && binds tighter than ||, so generation is allowed outside the tutorial, or when none of
		// the four listed stages is active.
		return !IsTutorial() ||
			!IsDeckEditTutorial() && 
			!IsTownBuildWaitTutorial() &&
			!IsGachaTutorial() && 
			!IsSoulBoardTutorial();
	}

	
	/// <summary>
	/// 宿屋の編成ボタンが有効か
	/// </summary>
	public bool IsEnableInnDeckEdit()
	{ return !IsTutorial() || Step.DeckEdit <= CurrentStep;}
	
	/// <summary>
	/// 宿屋のリーダー変更ボタンが有効か
	/// </summary>
	public bool IsEnableInnLeaderChange()
	{ return !IsTutorial() || Step.WeaponEnhance < CurrentStep; }
	
	/// <summary>
	/// 宿屋のユニット強化が有効か
	/// </summary>
	public bool IsEnableInnUnitEnhance()
	{
		return !IsTutorial() || Step.UnitEnhance< CurrentStep ||
			( Step.UnitEnhance == CurrentStep &&
			  Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune()
			 );
	}
		
	
	/// <summary>
	/// ルーン売却が有効か
	/// </summary>
	public bool IsEnableSellRune()
	{ return !IsTutorial() || Step.UnitEnhance< CurrentStep;}

	/// <summary>
	/// 装備売却が有効か
	/// </summary>
	public bool IsEnableSellWeapon()
	{ return !IsTutorial() || Step.WeaponEnhance < CurrentStep;}
	
	/// <summary>
	/// 宿屋の装備ボタンが有効か
	/// </summary>
	public bool IsEnableInnWeaponChange()
	{ return !IsTutorial() || Step.WeaponEquip <= CurrentStep ;}
	
	/// <summary>
	/// 宿屋のSHOPボタンが有効か
	/// </summary>
	public bool IsEnableInnWeaponShop()
	{ return !IsTutorial() || Step.WeaponEnhance <= CurrentStep ;}
	
	/// <summary>
	/// 宿屋の装備強化ボタンが有効か
	/// </summary>
	public bool IsEnableInnWeaponEnhance()
	{ return !IsTutorial() || Step.WeaponEnhance <= CurrentStep ;}
	
	/// <summary>
	/// 宿屋の装備進化ボタンが有効か
	/// </summary>
	public bool IsEnableInnWeaponEvolve()
	{ return !IsTutorial() || Step.WeaponEnhance < CurrentStep;}

	/// <summary>
	/// 宿屋の装備売却ボタンが有効か
	/// </summary>
	public bool IsEnableInnWeaponSell()
	{ return true ;}
	
	/// <summary>
	/// キャラクター召喚が有効か
	/// </summary>
	public bool IsEnableGachaChara()
	{ return !IsTutorial() || Step.GachaChara <= CurrentStep;}
	
	/// <summary>
	/// 武器召喚が有効か
	/// </summary>
	public bool IsEnableGachaWeapon()
	{ return !IsTutorial() || Step.GachaWeapon<= CurrentStep ;}
	
	/// <summary>
	/// 街建築ボタンが有効か
	/// </summary>
	public bool IsEnableTownBuild()
	{ return !IsTutorial() || Step.Town <= CurrentStep ;}
	
	/// <summary>
	/// 街でキャラクター移動が有効か
	/// </summary>
	public bool IsEnableTownWalk()
	{ return !IsTutorial() || Step.TownBuildWait < CurrentStep ;}


	/// <summary>
	/// チュートリアル中か
	/// </summary>
	public bool IsTutorial()
	{ return Step.NotTutorial < CurrentStep && CurrentStep < Step.Complete; }

	/// <summary>
	/// 街でのチュートリアル中か
	/// </summary>
	public bool IsTownTutorial()
	{ return IsTutorial() && ( IsTownAppear() || IsTownBuildStartTutorial() || IsTownBuildWaitTutorial() ); }

	/// <summary>
	/// SoulBoardアニメ中１はチュートリアル扱い
	/// </summary>
	public bool IsSoulBoardTutorial()
	{ return IsTutorial() && (IsUnitEnahnaceTutorial() && ! IsUnitEnahnaceTutorialIntroEnd()); }
	
	/// <summary>
	/// ガチャ中はチュートリアル扱い
	/// </summary>
	public bool IsGachaTutorial()
	{ return IsTutorial() && ( IsGachaCharaExecTutorial() || IsGachaWeaponTutorial() ); }
	
	/// <summary>
	/// クエストチュートリアル中か
	/// </summary>
	public bool IsQuestTutorial()
	{
		if (!IsTutorial())
			return false;

		bool ret = false;
		// Each case label covers every Step name sharing its number: LocationSelect also matches
		// QuestSelect, HelperSelect, Quest2nd and NeedSave, Quest4th matches GachaWeapon, and
		// Portal matches DeckSelect. Any step without a case, such as CreateUser or WeaponEquip,
		// yields false.
		switch( CurrentStep )
		{
		case Step.UpdateUserName:
		case Step.LocationSelect:
		case Step.Quest3rd:
		case Step.Quest5th:
		case Step.Portal:
		case Step.AirisFirstMeet:
			ret = true;
			break;
		// At UnitEnhance the quest stage lasts until IsMetRune is set; after that IsInnTutorial
		// reports the same step as an inn stage.
		case Step.UnitEnhance:
			if( ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune() ) ret = true;
			break;
		case Step.Quest4th:
			if( ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetBaron() ) ret = true;
			break;
		// At Town the quest stage ends once the save data records the location talk
		// "talk_area_01_clear"; IsTownAppear tests the same flag.
		case Step.Town:
			if( ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear"))
				ret = true;
			break;
		}
		return ret;
	}

	/// <summary>
	/// 宿屋中か
	/// </summary>
	public bool IsInnTutorial()
	{
		if (!IsTutorial())
			return false;
		
		bool ret = false;
		switch( CurrentStep )
		{
		case Step.WeaponEquip:
		case Step.WeaponEnhance:
		case Step.DeckEdit:
			ret = true;
			break;
		// Complement of the UnitEnhance case in IsQuestTutorial, so at this step exactly one of
		// the two is true.
		case Step.UnitEnhance:
			if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune() )ret = true;
			break;
		}
		return ret;
	}

	/// <summary>
	/// ポータルスレ中か
	/// </summary>
	public bool IsPortalTutorial()
	{
		if (!IsTutorial() )
			return false;

		return false;
	}

	/// <summary>
	/// ロケーション選択をうながしているチュートリアルか
	/// </summary>
	public bool IsLocationSelectTutorial()
	{
		return ( ( IsTutorial() && CurrentStep == Step.LocationSelect ) && ( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetKyle() ));
	}
	
	/// <summary>
	/// 多段ガチャチュートリアル中か
	/// </summary>
	public bool IsGachaCharaExecTutorial()
	{
		return IsTutorial() && CurrentStep == Step.GachaChara;
	}
	
	
	/// <summary>
	/// デッキ編成チュートリアル中か
	/// </summary>
	public bool IsDeckEditTutorial()
	{
		return IsTutorial() && CurrentStep == Step.DeckEdit;
	}
	/// <summary>
	/// ポータルスレチュートリアル中か
	/// </summary>
	public bool IsGoToPortalTutorial()
	{
		return IsTutorial() && CurrentStep == Step.Portal;
	}
	/// <summary>
	/// クエスト選択チュートリアル中か
	/// </summary>
	public bool IsQuestSelectTutorial()
	{
		return IsTutorial() && (CurrentStep == Step.LocationSelect || CurrentStep == Step.LocationSelect);
	}
	/// <summary>
	/// フレンド選択チュートリアル中か
	/// </summary>
	public bool IsFriendSelectTutorial()
	{
		return IsTutorial() && CurrentStep == Step.LocationSelect;
	}
	/// <summary>
	/// ヘルパー選択チュートリアル中か
	/// </summary>
	public bool IsHelperSelectTutorial()
	{
		return IsTutorial() && CurrentStep == Step.LocationSelect;
	}
	/// <summary>
	/// デッキ選択チュートリアル中か
	/// </summary>
	public bool IsDeckSelectTutorial()
	{
		return IsTutorial() && CurrentStep == Step.Portal;
	}

	/// <summary>
	/// ユニット強化チュートリアル中か
	/// </summary>
	public bool IsUnitEnahnaceTutorial()
	{
		// IsSoulBoardTutorial combines this with IsUnitEnahnaceTutorialIntroEnd: true after
		// IsMetRune is set and before the save data records "soul_board_intro".
		return IsTutorial() && CurrentStep == Step.UnitEnhance && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune();
	}

	/// <summary>
	/// ユニット強化チュートリアルイントロ終了
	/// </summary>
	public bool IsUnitEnahnaceTutorialIntroEnd()
	{
		return IsTutorial() && CurrentStep == Step.UnitEnhance && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("soul_board_intro");
	}
	
	/// <summary>
	/// ユニット強化チュートリアルが終わったか
	/// </summary>
	public bool IsUnitEnahnaceTutorialEnd()
	{
		// True only at Quest3rd (100), the step that follows UnitEnhance; later steps return
		// false.
		return IsTutorial() && CurrentStep == Step.Quest3rd;
	}

	/// <summary>
	/// 武器召喚チュートリアル中か
	/// </summary>
	public bool IsGachaWeaponTutorial()
	{
		return IsTutorial() && CurrentStep == Step.Quest4th && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetBaron();
	}
	/// <summary>
	/// 武器装着チュートリアル中か
	/// </summary>
	public bool IsWeaponEquipTutorial()
	{
		return IsTutorial() && CurrentStep == Step.WeaponEquip;
	}
	/// <summary>
	/// 武器強化チュートリアル中か
	/// </summary>
	public bool IsWeaponEnhanceTutorial()
	{
		return IsTutorial() && CurrentStep == Step.WeaponEnhance;
	}
	/// <summary>
	/// 武器強化チュートリアルが終わったか
	/// </summary>
	public bool IsWeaponEnhanceTutorialEnd()
	{
		// Unlike IsWeaponEnhanceTutorial, this holds for any step from 141 up to 229.
		return IsTutorial() && Step.WeaponEnhance<CurrentStep;
	}
	/// <summary>
	/// アイリスと遭遇したか
	/// </summary>
	public bool IsAirisFirstMeet()
	{
		return IsTutorial() && CurrentStep == Step.AirisFirstMeet && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetAiris();
	}
	/// <summary>
	/// 街に帰るチュートリアルをうながされているか
	/// </summary>
	public bool IsTownAppear()
	{
		//街に出現中
		return IsTutorial() &&
					(CurrentStep == Step.Town || CurrentStep == Step.TownBuildStart ) &&
					!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear");
	}
	/// <summary>
	/// 施設建築チュートリアル中か
	/// </summary>
	public bool IsTownBuildStartTutorial()
	{
		return IsTutorial() && CurrentStep == Step.TownBuildStart;
	}
	/// <summary>
	/// 施設建築完了までのチュートリアル中か
	/// </summary>
	public bool IsTownBuildWaitTutorial()
	{
		return IsTutorial() && CurrentStep == Step.TownBuildWait;
	}
	/// <summary>
	/// ワールドマップに行きましょうチュートリアル中か
	/// </summary>
	public bool IsGoToWorldTutorial()
	{
		return IsTutorial() && CurrentStep == Step.World;
	}
	/// <summary>
	/// スタンバイ画面からクエストスタートまではユーザー所属なし扱い
	/// </summary>
	public bool IsQuestDream()
	{
		// && binds tighter than ||: true at CreateUser or QuestDream during the tutorial, and also
		// at any step, in the tutorial or not, while the account token is null or empty.
		return IsTutorial() && CurrentStep <= Step.QuestDream || string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token);
	}
	/// <summary>
	/// チュートリアル中でユーザー作成時か
	/// </summary>
	public bool IsCreateUser()
	{
		return IsTutorial() && CurrentStep == Step.CreateUser;
	}
	/// <summary>
	/// クエストスタート後最初のチュートリアル中かどうか
	/// </summary>
	public bool IsInGameFirstQuestTutorial()
	{
		// Matches QuestDream and its alias Quest1st (10).
		return IsTutorial() && CurrentStep == Step.QuestDream;
	}
	/// <summary>
	/// インゲーム中にキャラクターチェンジが出来ない為
	/// </summary>
	public bool IsInGameCharaChangeTutorial()
	{
		// Shares Portal (165) with IsGoToPortalTutorial and IsDeckSelectTutorial, so all three are
		// true together.
		return IsTutorial() && CurrentStep == Step.Portal;
	}

	/// <summary>
	/// ユーザー名を入力されたか
	/// </summary>
	public bool IsQuest1stCleared()
	{
		// True from UpdateUserName (20) on, and whenever the tutorial is not running, including
		// after Complete and in areas above 1.
		return !IsTutorial() || Step.Quest1st < CurrentStep;
	}
}
