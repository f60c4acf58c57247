/*
 * Card data as sent by the server, merged with detail data, plus helpers that derive presentation
 * from it. The weapon type comes from one digit of the card id, and the sprite-name helpers switch
 * on it; rarity picks frame and star sprites; card and model ids are formatted into asset paths.
 * The + operator copies a DeckUserCardDetailModel.CardDetail into an existing Param, which
 * IsValidDetail then recognises by a non-empty desc. talkEvents gathers the six flat talk-event
 * slots into a list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardModel : BaseModel 
{
	public Param result;

	[System.Serializable]
    public class Param
	{
		/// <summary>
		/// The numeric value of each kind is also written into the image file name by GetImagePath.
		/// </summary>
		public enum ImageKind
		{
			Icon,
			Bust,
			Full,
			Evol,
		}

		/// <summary>
		/// Member names are lowercased into talk icon paths, so renaming one changes the asset it
		/// loads.
		/// </summary>
		public enum NPCIndex
		{
			Helena = 0,
			Baron = 1,
			Catra = 2
		}

		public int cId;
		public int modelId;
		public int rar;
		public int cost;
		public string cvName;
		public int lv;
		public int hp;
		public int sp;
		public int atk;
		public int def;
		public int hit;
		public int agi;
		public int comboLevel;
		public int comboNum;
		public int motionType;
		public int exceedCnt;
		public int exceedMaxCnt;
		public int addHp;
		public int addSp;
		public int addAtk;
		public int addDef;
		public int addHit;
		public int addAgi;
		public int flameBlock;
		public int slowBlock;
		public int shockBlock;
		public int darkBlock;
		public int freezeBlock;
		public int poisonBlock;
		public int slashBlock;
		public int beatBlock;
		public int stabBlock;
		public int magicBlock;
		public int fireBlock;
		public int waterBlock;
		public int thunderBlock;	// ここまではAPIの仕様にあたるデータ
		public int lsNum1;
		public int lsNum2;
		public int lsNum3;
		public int lsNum4;
		public int asSp1;
		public float asRange1;
		public int asCancel1;
		public int asRecast1;
		public int asHitFlg1;
		public int asSp2;
		public float asRange2;
		public int asCancel2;
		public int asRecast2;
		public int asHitFlg2;
		public string ps1Name;
		public string ps1Desc;
		public int ps1Type;
		public int ps1Num1;
		public int ps1Num2;
		public int ps1Num3;
		public int ps1Num4;
		public string ps2Name;
		public string ps2Desc;
		public int ps2Type;
		public int ps2Num1;
		public int ps2Num2;
		public int ps2Num3;
		public int ps2Num4;
		public string ps3Name;
		public string ps3Desc;
		public int ps3Type;
		public int ps3Num1;
		public int ps3Num2;
		public int ps3Num3;
		public int ps3Num4;
		public int love;
		public int loveMax;
		public int loveLevel;
		public int loveMaxLevel;
		public int lovePrev;
		public int loveNext;
		public int addLove;
		public int awakeFlag;
		public int evolveStep;
		public int eventStep;
		public int excludeFlag;
		
		public string talkEventName0; 
		public int talkEventName0Status;
		public string talkEventName1;
		public int talkEventName1Status;
		public string talkEventName2;
		public int talkEventName2Status;
		public string talkEventName3;
		public int talkEventName3Status;
		public string talkEventName4;
		public int talkEventName4Status;
		public string talkEventName5;
		public int talkEventName5Status;
		//ここまでServerの仕様外

        public string ucId		= 0.ToString();

		public string name		= string.Empty;
		public string preName	= string.Empty;
		public string desc		= string.Empty;

		/// <summary>
		/// Skill ids default to -1 and stay so until the + operator copies the leader and active
		/// skill ids from a card detail.
		/// </summary>
		public int lsId			= -1;
		public string lsName	= string.Empty;
		public string lsDesc	= string.Empty;

		public int asId1		= -1;
		public string asName1	= string.Empty;
		public string asDesc1	= string.Empty;

		public int asId2		= -1;
		public string asName2	= string.Empty;
		public string asDesc2	= string.Empty;
		
		public int ps1Id		= -1;
		public int ps2Id		= -1;
		public int ps3Id		= -1;

		/// <summary>
		/// Parses ucId on every read and rewrites it on every write, so the two never drift apart.
		/// </summary>
		public ulong UcId
		{
			get{ return ulong.Parse(ucId); }
			set { ucId = value.ToString(); }
		}

		/// <summary>
		/// Order matters: the int status from the server is cast directly, so 0 is Lock, 1 Open and
		/// 2 EventEnd.
		/// </summary>
		public enum TalkEventStatus
		{
			Lock,
			Open,
			EventEnd,
		}

		[System.Serializable]
		public class TalkEvent
		{
			public string name;
			public TalkEventStatus status;

			public TalkEvent()
			{
			}

			/// <summary>
			/// The status int is cast without a range check; out-of-range values become unnamed
			/// enum values.
			/// </summary>
			public TalkEvent(string _name, int _status)
			{
				name = _name;
				status = (TalkEventStatus)_status;
			}
		}


		/// <summary>
		/// Builds a new list on each read, taking slots 0 to 5 in order and skipping any whose name
		/// is null or empty, so a card with names only in slots 1 and 4 yields two events.
		/// </summary>
		public List<TalkEvent> talkEvents { get {
				var list = new List<TalkEvent>();
				if (!string.IsNullOrEmpty(talkEventName0))
					list.Add(new TalkEvent(talkEventName0, talkEventName0Status));
				if (!string.IsNullOrEmpty(talkEventName1))
					list.Add(new TalkEvent(talkEventName1, talkEventName1Status));
				if (!string.IsNullOrEmpty(talkEventName2))
					list.Add(new TalkEvent(talkEventName2, talkEventName2Status));
				if (!string.IsNullOrEmpty(talkEventName3))
					list.Add(new TalkEvent(talkEventName3, talkEventName3Status));
				if (!string.IsNullOrEmpty(talkEventName4))
					list.Add(new TalkEvent(talkEventName4, talkEventName4Status));
				if (!string.IsNullOrEmpty(talkEventName5))
					list.Add(new TalkEvent(talkEventName5, talkEventName5Status));
				return list;
			}
		}
		
		public int cardId
		{
			set { cId = value; }
			get { return cId; }
		}

		public int level
		{
			set { lv = value; }
			get { return lv; }
		}

		public int rarity
		{
			set { rar = value; }
			get { return rar; }
		}
		
		public string LeaderSkillName {
			get{ return lsName;}
		}
		
		public string LeaderSkillDescription {
			get{ return lsDesc;}
		}

		public string nickName
		{
			get { return preName; }
		}

		/// <summary>
		/// Inserts a space only when preName is non-empty: "Sir" and "Ken" give "Sir Ken", an empty
		/// preName gives just "Ken".
		/// </summary>
		public string FullName
		{
			get { return string.Format("{0}{1}{2}", nickName, string.IsNullOrEmpty(nickName)?string.Empty:" ", name); }
		}

		public Refer.WeaponType WeaponType
		{
			get { return cIdToWeaponType(cId); }
		}

		/// <summary>
		/// Takes the hundred-thousands digit: cId 2345678 gives 2345678 / 100000 = 23, then 23 % 10
		/// = 3, cast to WeaponType.
		/// </summary>
		public static Refer.WeaponType cIdToWeaponType(int cId)
		{
			return (Refer.WeaponType)((cId / 100000) % 10);
		}

		/// <summary>
		/// Rarity 2 or lower uses the n frame, 3 or 4 the s frame, 5 and above the g frame.
		/// </summary>
		public string GetFrameSpriteName()
		{
			if (rarity <= 2)
			{
				return "card_frame_n";
			}
			else if (rarity <= 4)
			{
				return "card_frame_s";
			}
			else
			{
				return "card_frame_g";
			}
		}

		/// <summary>
		/// Any WeaponType not listed, including values outside the enum, falls back to the sword
		/// sprite; the other sprite switches below follow the same rule.
		/// </summary>
		public string GetFrameBGSpriteName()
		{
			switch (WeaponType)
			{
				case Refer.WeaponType.Sword:	return "CharaBase_swd";
				case Refer.WeaponType.Axe:		return "CharaBase_axe";
				case Refer.WeaponType.Bow:		return "CharaBase_bow";
				case Refer.WeaponType.Rod:		return "CharaBase_rod";
				case Refer.WeaponType.Glove:	return "CharaBase_glv";
				case Refer.WeaponType.Spear:	return "CharaBase_lnc";
				default:						return "CharaBase_swd";
			}
		}

		public string GetWeaponBGSpriteName()
		{
			switch (WeaponType)
			{
				case Refer.WeaponType.Sword:	return "card_elm_swd";
				case Refer.WeaponType.Axe:		return "card_elm_axe";
				case Refer.WeaponType.Bow:		return "card_elm_bow";
				case Refer.WeaponType.Rod:		return "card_elm_rod";
				case Refer.WeaponType.Glove:	return "card_elm_glv";
				case Refer.WeaponType.Spear:	return "card_elm_lnc";
				default:						return "card_elm_swd";
			}
		}

		public string GetWeaponIconSpriteName()
		{
			return GetWeaponIconSpriteName(WeaponType);
		}

		/// <summary>
		/// Repeats the digit extraction of cIdToWeaponType and must stay in step with it.
		/// </summary>
		public static string GetWeaponIconSpriteName(int cardId)
		{
			Refer.WeaponType weaponType = (Refer.WeaponType)((cardId / 100000) % 10);
			return GetWeaponIconSpriteName(weaponType);
		}

		private static string GetWeaponIconSpriteName(Refer.WeaponType type)
		{
			switch (type)
			{
				case Refer.WeaponType.Sword:	return "elm_swd";
				case Refer.WeaponType.Axe:		return "elm_axe";
				case Refer.WeaponType.Bow:		return "elm_bow";
				case Refer.WeaponType.Rod:		return "elm_rod";
				case Refer.WeaponType.Glove:	return "elm_glv";
				case Refer.WeaponType.Spear:	return "elm_lnc";
				default:						return "elm_swd";
			}
		}

		public string GetResultBGSpriteName()
		{
			switch (WeaponType)
			{
				case Refer.WeaponType.Sword:	return "bg_swd";
				case Refer.WeaponType.Axe:		return "bg_axe";
				case Refer.WeaponType.Bow:		return "bg_bow";
				case Refer.WeaponType.Rod:		return "bg_rod";
				case Refer.WeaponType.Glove:	return "bg_glv";
				case Refer.WeaponType.Spear:	return "bg_lnc";
				default:						return "bg_swd";
			}
		}

		/// <summary>
		/// Pads to two digits: rarity 3 gives "icn_raritystar_03", rarity 12 gives
		/// "icn_raritystar_12".
		/// </summary>
		public string GetRaritySpriteName()
		{
			return string.Format("icn_raritystar_{0:00}", (int)rarity);
		}

		public string GetImagePath(ImageKind kind)
		{
			return GetImagePath(kind, cardId);
		}
		/// <summary>
		/// Icon shares a case with default, so an undefined kind uses the 0_icon folder while its
		/// own int still goes into the name; Bust for card 123 gives "Card/1_bust/card_123_1.png".
		/// </summary>
		public static string GetImagePath(ImageKind kind, int cardId)
		{
			string kindName = string.Empty;
			switch (kind)
			{
				case ImageKind.Icon:
				default:				kindName = "0_icon"; break;
				case ImageKind.Bust:	kindName = "1_bust"; break;
				case ImageKind.Full:	kindName = "2_full"; break;
				case ImageKind.Evol:	kindName = "3_evol"; break;
			}
			string path = string.Format("Card/{0}/card_{1}_{2}.png", kindName, cardId, (int)kind);
			return path;
		}

		public string GetIconMaskPath()
		{
			return GetIconMaskPath(cardId);
		}
		/// <summary>
		/// The mask sits beside the icon with an _m suffix: card 123 gives
		/// "Card/0_icon/card_123_0_m.png".
		/// </summary>
		public static string GetIconMaskPath(int cardId)
		{
			string path = string.Format("Card/0_icon/card_{0}_0_m.png", cardId);
			return path;
		}

		/// <summary>
		/// Helena gives "Card/Talk/icn_helena.png"; GetNPCTalkIconMaskPath adds _m to the same
		/// name.
		/// </summary>
		public static string GetNPCTalkIconPath(NPCIndex npc)
		{
			return string.Format("Card/Talk/icn_{0}.png", npc.ToString().ToLower());
		}

		public static string GetNPCTalkIconMaskPath(NPCIndex npc)
		{
			return string.Format("Card/Talk/icn_{0}_m.png", npc.ToString().ToLower());
		}

		/// <summary>
		/// Any NPCIndex other than the three named ones falls back to Sword.
		/// </summary>
		public static Refer.WeaponType GetNPCTalkIconWeaponType(NPCIndex npc)
		{
			switch (npc)
			{
				case NPCIndex.Baron:
					return Refer.WeaponType.Axe;
				case NPCIndex.Helena:
					return Refer.WeaponType.Bow;
				case NPCIndex.Catra:
					return Refer.WeaponType.Glove;
				default:
					return Refer.WeaponType.Sword;
			}
		}

		/// <summary>
		/// Rarity 4 and above gets the rare frame, everything lower the normal one.
		/// </summary>
		public static string GetEvolFrameImagePath(int rar)
		{
			string path = "Card/frame/";
			if (4 <= rar)
			{
				path += "evol_rare.png";
			}
			else
			{
				path += "evol_normal.png";
			}
			return path;
		}

		public string GetModelPath()
		{
			return GetModelPath(modelId);
		}

		/// <summary>
		/// Zero-pads the model id to eight digits: 42 gives
		/// "Character/Prefabs/Player/ply_00000042.prefab".
		/// </summary>
		public static string GetModelPath(int modelId)
		{
			return string.Format("Character/Prefabs/Player/ply_{0:d8}.prefab", modelId);
		}

		/// <summary>
		/// desc is filled from the detail's text by the + operator, so this is false until a detail
		/// with non-empty text has been merged.
		/// </summary>
		public bool IsValidDetail()
		{
			if (string.IsNullOrEmpty(desc)) { return false; }
			return true;
		}

		/// <summary>
		/// Writes into p and returns that same instance, so p + t changes the left operand itself;
		/// name, rarity and stats keep their values. A null p or t throws on the first field
		/// access.
		/// </summary>
		public static Param operator+(Param p, DeckUserCardDetailModel.CardDetail t)
		{
		    
			p.desc		= t.text; 
			p.cvName	= t.cvName;
		    
			p.lsId		= t.lsId;
			p.lsName	= t.lsName;
			p.lsDesc	= t.lsDesc;
		    
			p.lsNum1	= t.lsNum1;
			p.lsNum2	= t.lsNum2;
			p.lsNum3	= t.lsNum3;
			p.lsNum4	= t.lsNum4;
 
			p.asId1		= t.asId1;
			p.asDesc1	= t.asDesc1;
			p.asSp1		= t.asSp1;
			p.asRange1	= t.asRange1;
			p.asCancel1	= t.asCancel1;
			p.asRecast1	= t.asRecast1;
			p.asHitFlg1	= t.asHitFlg1;
		    
			p.asId2		= t.asId2 ;
			p.asDesc2	= t.asDesc2;
			p.asSp2		= t.asSp2 ;
			p.asRange2	= t.asRange2;
			p.asCancel2	= t.asCancel2;
			p.asRecast2	= t.asRecast2;
			p.asHitFlg2	= t.asHitFlg2;
			return p;
		}
	}
}
