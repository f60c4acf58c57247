/*
 * Holds the request and reply shapes for town, user-account and weapon calls: each model derives
 * from BaseModel and exposes a result Param for the reply, while nested Request classes and the
 * SendParam classes carry request fields, with a static endpoint path or URL beside them. Most
 * records are plain fields, and the logic sits in a few places. UnitModel.Param combines a card, a
 * weapon and the player's per-weapon-type boosts from UserStatusModel.AddParameter into final
 * stats, and falls back to WeaponModel.GetDefaultWeapon when no weapon is given. WeaponModel.Param
 * decodes its type and evolution step from the digits of wId and maps stat codes to sprite and
 * label names. Large ids are kept as decimal strings with ulong accessors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Reply for one page of the friend list; result starts as an empty Param, so readers find an empty
/// list rather than null before anything is filled in.
/// </summary>
public class TownFriendModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<FriendInfo> friendInfoList = new List<FriendInfo>();
		public int pageNumMax;
	}


	/// <summary>
	/// Request body for the friend list, where page selects the page; being static, path is shared
	/// by all requests and is not one of an instance's fields.
	/// </summary>
	public class RequestFriendList
	{
		public static string path = "ajax/city/friendlist";
		public int page;
	}
}

/// <summary>
/// Reply to an aether collection; its request class is also named RequestGetGold but sends an id
/// and uses the aether endpoint.
/// </summary>
public class TownGetAetherModel : BaseModel {
	public TownGetAetherModel.Param result = new TownGetAetherModel.Param();
	public class Param {
		public int addAether;
	}
	public class RequestGetGold {
		public static string path = "ajax/city/aether";
		public int id;
	}
}

/// <summary>
/// Reply to a money collection; unlike TownMoveModel and TownStorageModel, userStatus starts null
/// here, so callers must check it before use.
/// </summary>
public class TownGetGoldModel : BaseModel
{
	public Param result = new Param();
	
	public class Param {
		public UserStatusModel.Param userStatus;
		public int addMoney;
	}
	
	public class RequestGetGold {
		public static string path = "ajax/city/money";
		public int ubId;
	}
}
/// <summary>
/// Town master data: field size, builder limit, and the lists of buildable entries, building
/// definitions, regions and positions; for this call the endpoint path sits on Param rather than on
/// the model.
/// </summary>
public class TownMasterModel : BaseModel {
	public Param result = new Param();

	/// <summary>
	/// Values of BuildingModel.Param.category (Refer.BuildingCategory) the shop tells apart.
	/// </summary>
	public class Category {
		public const int Deco = (int)Refer.BuildingCategory.Decoration;
	}

	/// <summary>
	/// Values of BuildingModel.Param.shop: No, the shop does not sell the building.
	/// </summary>
	public class Shop {
		public const int No = 0;
	}
	
	public class Param {
		public static string path = "ajax/city/master";
		public int fieldXMax;
		public int  fieldZMax;
		public int  carpenterNumMax;
		public int  skipCrystalPerSecond;
		public List<Buildable> cityBuildableMasterArr = new List<Buildable>();
		public List<BuildingModel.Param> cityBuildingMasterArr = new List<BuildingModel.Param>();
		public List<RegionInfo> cityRegionMasterArr = new List<RegionInfo>();
		public List<RegionPos> cityPosMasterArr = new List<RegionPos>();

		/// <summary>
		/// Treats the master data as usable only if the buildable, building and position lists each
		/// hold at least one entry; cityRegionMasterArr is not checked, so an empty region list
		/// still passes.
		/// </summary>
		public bool IsValid() {
			if (cityBuildableMasterArr.Count == 0) {
				return false;
			}
			if (cityBuildingMasterArr.Count == 0) {
				return false;
			}
			if (cityPosMasterArr.Count == 0) {
				return false;
			}
			return true;
		}
	}
	public class Buildable {
		public int level;
		public int bId;
		public int bLevel;
		public int bNum;
	}

	/// <summary>
	/// A region keeps up to five builder spots as separate X and Z field pairs, read by index
	/// through GetCarpenterPos.
	/// </summary>
	public class RegionInfo{
		public int id;
		public int carpenterNum;
		public int carpenter1PosX;
		public int carpenter1PosZ;
		public int carpenter2PosX;
		public int carpenter2PosZ;
		public int carpenter3PosX;
		public int carpenter3PosZ;
		public int carpenter4PosX;
		public int carpenter4PosZ;
		public int carpenter5PosX;
		public int carpenter5PosZ;

		/// <summary>
		/// Maps a zero-based index to the numbered fields, so index 2 returns carpenter3PosX and
		/// carpenter3PosZ. Any index outside 0 to 4, negative or too large, yields -1 for both, so
		/// callers must test for -1 before placing anything there.
		/// </summary>
		public void GetCarpenterPos(int index, out int posX, out int posZ) {
			switch (index) {
			case 0:
				posX = carpenter1PosX;
				posZ = carpenter1PosZ;
				break;
			case 1:
				posX = carpenter2PosX;
				posZ = carpenter2PosZ;
				break;
			case 2:
				posX = carpenter3PosX;
				posZ = carpenter3PosZ;
				break;
			case 3:
				posX = carpenter4PosX;
				posZ = carpenter4PosZ;
				break;
			case 4:
				posX = carpenter5PosX;
				posZ = carpenter5PosZ;
				break;
			default:
				posX = -1;
				posZ = -1;
				break;
			}
		}
	}

	public class RegionPos {
		public int regionId;
		public int posX;
		public int posZ;
		/// <summary>
		/// status is kept as a raw int; the Status enum below names values by declaration order,
		/// with Valid as 0 and Road as 1.
		/// </summary>
		public int status;

		public enum Status {
			Valid,
			Road,
		}
	}
}

/// <summary>
/// Town state for the player, or for a friend through RequestFriendTown: builder count, region,
/// placed buildings and walking characters.
/// </summary>
public class TownModel : BaseModel
{
	public Param result = new Param();

	public static string path = "ajax/city/info";

	public class Param
	{
		public int carpenterNum;
		public int crystalForCarpenter;
		public int regionId;
		public int levelUpFlaga;
		public List<BuiltBuildingInfo> userCityBuildingArr = new List<BuiltBuildingInfo>();
		public List<WalkCardInfo> walkCardArr = new List<WalkCardInfo>();
	}
	public class BuiltBuildingInfo {
		public int ubId;
		public int bId;
		public int bLevel;
		public int posX;
		public int posZ;
		public int status;
		/// <summary>
		/// buildRestTime and spendTime arrive as strings and are kept unparsed here.
		/// </summary>
		public string buildRestTime;
		public string spendTime;

		/// <summary>
		/// Overwrites this instance field by field instead of replacing it, so references held
		/// elsewhere see the new values; a field added to the class must also be added here, or it
		/// keeps its old value.
		/// </summary>
		public void Copy(BuiltBuildingInfo info) {
			ubId = info.ubId;
			bId = info.bId;
			bLevel = info.bLevel;
			posX = info.posX;
			posZ = info.posZ;
			status = info.status;
			buildRestTime = info.buildRestTime;
			spendTime = info.spendTime;
		}
	}

	public class WalkCardInfo
	{
		/// <summary>
		/// The id is stored as a decimal string defaulting to "0", and UcId converts on every
		/// access: the getter uses UInt64.Parse, which throws on non-numeric, negative or oversized
		/// text, and the setter writes the number back as text, so 42 becomes "42".
		/// </summary>
		public string ucId = 0.ToString();
		public UInt64 UcId
		{
			get { return UInt64.Parse(ucId); }
			set { ucId = value.ToString(); }
		}
		public bool evolevFlag;
		public int greetFlag;
		public List<EvoluCosts> costs = new List<EvoluCosts>();
	}

	public class EvoluCosts
	{
		public int iId;
		public string name;
		public int num;
	}

	public class RequestFriendTown
	{
		public static string path = "ajax/city/friendinfo";
		public int friendUserId;
	}
}


/// <summary>
/// Reply to moving a placed building; both status fields start as new objects, so they are not null
/// before a reply is applied.
/// </summary>
public class TownMoveModel : BaseModel {
	public Param result = new Param();
	
	public class Param {
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
	}

	/// <summary>
	/// Names the placed building by ubId and the target cell by posX and posZ.
	/// </summary>
	public class RequestMoveBuilding {
		public static string path = "ajax/city/move";
		public int ubId;
		public int posX;
		public int posZ;
	}
}

/// <summary>
/// Reply to putting a placed building into storage, shaped the same as TownMoveModel's reply.
/// </summary>
public class TownStorageModel : BaseModel {
	public Param result = new Param();
	
	public class Param {
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
	}

	public class RequestStorageBuilding {
		public static string path = "ajax/city/keep";
		public int ubId;
	}
}
/// <summary>
/// Unlike most models here, result has no initializer and stays null until assigned.
/// </summary>
public class UnitModel : BaseModel
{
	public Param result;

    /// <summary>
    /// A unit ties a card to a weapon, keeps its ids as decimal strings whose UInt64 accessors
    /// parse on every read, and derives displayed stats from the card, the weapon and the town
    /// boosts.
    /// </summary>
    [Serializable]
	public class Param
	{
		public string ueId = 0.ToString();
		public UInt64 UeId
		{
			get { return UInt64.Parse(ueId); }
			set { ueId = value.ToString(); }
		}

		public string ucId = 0.ToString();
		public UInt64 UcId
		{
			get { return UInt64.Parse(ucId); }
			set { ucId = value.ToString(); }
		}

		public string uwId = 0.ToString();
		public UInt64 UwId
		{
			get { return UInt64.Parse(uwId); }
			set { uwId = value.ToString(); }
		}

		/// <summary>
		/// odrNo starts at -1, and order is a plain alias for it.
		/// </summary>
		public int odrNo = -1;
		public int order
		{
			get { return odrNo; }
			set { odrNo = value; }
		}


		public CardModel.Param m_CachedCard;
		public CardModel.Param Card
		{
			get { return m_CachedCard; }
			set { m_CachedCard = value; }
		}

		public WeaponModel.Param m_CachedWeapon;
		public WeaponModel.Param Weapon
		{
			get { return m_CachedWeapon; }
			// When a card is present, the setter never stores a null weapon or one with wId -1:
			// either is swapped for WeaponModel.GetDefaultWeapon of the card's weapon type. Card
			// must therefore be assigned before Weapon. Otherwise the error is logged and the
			// given value is stored as is, and Atk, Def, Hit and Agi, which read Weapon fields,
			// throw on a stored null.
			set {
				var w = value;
                if (w == null) {
                    if (Card != null) {
                        w = WeaponModel.GetDefaultWeapon(Card.WeaponType);
                    } else {
                        Debug.LogError ("[Unit] Default weapon is not found.");
                    }
                }
                else if (w.wId == -1) {
                    if (Card != null) {
                        w = WeaponModel.GetDefaultWeapon(Card.WeaponType);
                    } else {
                        Debug.LogError ("[Unit] Default weapon is not found.");
                    }
                }
				m_CachedWeapon = w;
			}
		}

		/// <summary>
		/// Percentage boosts per stat; the TownAdd rate properties divide each by 100, so 10 means
		/// plus ten percent.
		/// </summary>
		[Serializable]
		public class TownParamInfo{
			public float hp;
			public float sp;
			public float atk;
			public float def;
			public float hit;
			public float agi;
		}

        public TownParamInfo m_CachedTownParam;
        public TownParamInfo TownParam
        {
			get
			{
                // Built lazily from the player's AddParameter on first read, then cached: later
                // changes to the player's boosts are not seen until TownParam is set to null or
                // replaced. Reading it needs Card, because the switch reads Card.WeaponType. A
                // weapon type outside the six cases leaves every boost at zero. Every case sets hp
                // to zero and none sets sp, so HP and SP get no town boost this way.
                if(m_CachedTownParam == null) {
                    var param = Singleton<GlobalDataManager>.I.m_Player.addParameter;
                    m_CachedTownParam = new TownParamInfo();
                    switch (Card.WeaponType) {
                        case Refer.WeaponType.Sword:
                            m_CachedTownParam.hp = 0.0f;
                            m_CachedTownParam.atk = param.swordAtkUp;
                            m_CachedTownParam.def = param.swordDefUp;
                            m_CachedTownParam.hit = param.swordHitUp;
                            m_CachedTownParam.agi = param.swordAgiUp;
                            break;
                        case Refer.WeaponType.Glove:
                            m_CachedTownParam.hp = 0.0f;
                            m_CachedTownParam.atk = param.gloveAtkUp;
                            m_CachedTownParam.def = param.gloveDefUp;
                            m_CachedTownParam.hit = param.gloveHitUp;
                            m_CachedTownParam.agi = param.gloveAgiUp;
                            break;
                        case Refer.WeaponType.Axe:
                            m_CachedTownParam.hp = 0.0f;
                            m_CachedTownParam.atk = param.axeAtkUp;
                            m_CachedTownParam.def = param.axeDefUp;
                            m_CachedTownParam.hit = param.axeHitUp;
                            m_CachedTownParam.agi = param.axeAgiUp;
                            break;
                        case Refer.WeaponType.Spear:
                            m_CachedTownParam.hp = 0.0f;
                            m_CachedTownParam.atk = param.spearAtkUp;
                            m_CachedTownParam.def = param.spearDefUp;
                            m_CachedTownParam.hit = param.spearHitUp;
                            m_CachedTownParam.agi = param.spearAgiUp;
                            break;
                        case Refer.WeaponType.Bow:
                            m_CachedTownParam.hp = 0.0f;
                            m_CachedTownParam.atk = param.bowAtkUp;
                            m_CachedTownParam.def = param.bowDefUp;
                            m_CachedTownParam.hit = param.bowHitUp;
                            m_CachedTownParam.agi = param.bowAgiUp;
                            break;
                        case Refer.WeaponType.Rod:
                            m_CachedTownParam.hp = 0.0f;
                            m_CachedTownParam.atk = param.rodAtkUp;
                            m_CachedTownParam.def = param.rodDefUp;
                            m_CachedTownParam.hit = param.rodHitUp;
                            m_CachedTownParam.agi = param.rodAgiUp;
                            break;					
                    }
                }
				return m_CachedTownParam;
			}
            set { m_CachedTownParam = value; }
        }

		#region BaseStatus
		/// <summary>
		/// Card must be set before any of these is read, and the Atk through Agi values also read
		/// Weapon.
		/// </summary>
		public int Level { get { return Card.level; } }
		public string Name { get { return Card.name; } }
		public string FullName { get { return Card.FullName; } }
		/// <summary>
		/// Each full stat adds the card base, the card bonus and, for Atk through Agi, the weapon
		/// value, then scales by one plus the town rate and truncates to int. Example: atk 100,
		/// addAtk 20, weapon attack 30 and a 10 percent boost give 150 times 1.1, so Atk is 165.
		/// </summary>
		public int HP { get { return (int)((Card.hp + Card.addHp) * (1.0f + TownAddHPRate)); } }
		public int SP { get { return (int)((Card.sp + Card.addSp) * (1.0f + TownAddSPRate)); } }
		public int Atk { get { return (int)((Card.atk + Card.addAtk + Weapon.attack) * (1.0f + TownAddAtkRate)); } }
		public int Def { get { return (int)((Card.def + Card.addDef + Weapon.defense) * (1.0f + TownAddDefRate)); } }
		public int Hit { get { return (int)((Card.hit + Card.addHit + Weapon.hit) * (1.0f + TownAddHitRate)); } }
		public int Agi { get { return (int)((Card.agi + Card.addAgi + Weapon.agi) * (1.0f + TownAddAgiRate)); } }
		/// <summary>
		/// These give only the boost part of the same sum and truncate on their own, so with the
		/// numbers above TownAddAtk is 15; with fractional results, base plus boost can differ by
		/// one from the full stat.
		/// </summary>
		public int TownAddHP { get { return (int)((Card.hp + Card.addHp) * TownAddHPRate); } }
		public int TownAddSP { get { return (int)((Card.sp + Card.addSp) * TownAddSPRate); } }
		public int TownAddAtk { get { return (int)((Card.atk + Card.addAtk + Weapon.attack) * TownAddAtkRate); } }
		public int TownAddDef { get { return (int)((Card.def + Card.addDef + Weapon.defense) * TownAddDefRate); } }
		public int TownAddHit { get { return (int)((Card.hit + Card.addHit + Weapon.hit) * TownAddHitRate); } }
		public int TownAddAgi { get { return (int)((Card.agi + Card.addAgi + Weapon.agi) * TownAddAgiRate); } }
		/// <summary>
		/// Each rate is its TownParam percentage over 100, so the first read of any rate builds the
		/// TownParam cache.
		/// </summary>
		public float TownAddHPRate { get { return TownParam.hp / 100.0f; } }
		public float TownAddSPRate { get { return TownParam.sp / 100.0f; } }
		public float TownAddAtkRate { get { return TownParam.atk / 100.0f; } }
		public float TownAddDefRate { get { return TownParam.def / 100.0f; } }
		public float TownAddHitRate { get { return TownParam.hit / 100.0f; } }
		public float TownAddAgiRate { get { return TownParam.agi / 100.0f; } }
		/// <summary>
		/// Sum of the six full stats, each already truncated.
		/// </summary>
		public int TotalParam { get { return HP + SP + Atk + Def + Hit + Agi; } }
		#endregion

        /// <summary>
        /// Valid only with a card whose cId is positive and a non-null weapon; the Weapon getter
        /// returns whatever the setter stored.
        /// </summary>
        public bool IsValid() {
            return Card != null && Weapon != null && Card.cId > 0;
        }
	}
}

/// <summary>
/// Reply to setting the birthday; result reuses UserInfoModel.Param's fields unchanged.
/// </summary>
public class UserBirthdayModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/user/birthday";

	public class Param : UserInfoModel.Param
	{
	}
}

/// <summary>
/// Birthday request body, with year, month and day sent as strings.
/// </summary>
public class UserRegisterBirthdaySendParam
{
	public string year;
	public string month;
	public string day;
}

/// <summary>
/// Purchase eligibility check; its result Param declares no fields.
/// </summary>
public class UserCanPurchaseModel : BaseModel
{
	public Param result = new Param();
	
	public static string URL = "ajax/gold/canpurchase";
	
	public class Param
	{
	}
}
/// <summary>
/// Request body naming a productId, with safetyLockPassword sent alongside it.
/// </summary>
public class UserCanPurchaseSendParam
{
	public string productId;
	public string safetyLockPassword;
}

public class UserCheckPasswordModel : BaseModel
{
	public Param result = new Param();
	
	public static string URL = "ajax/user/checkpassword";
	
	public class Param
	{
		public bool bCorrect;
	}
}

public class UserCheckPasswordSendParam
{
	public string password = string.Empty;
}

/// <summary>
/// Login bonus reply: counters, the list of bonus presents, the present granted now, and a separate
/// campaign bonus, each starting as an empty object.
/// </summary>
public class UserLoginBonusModel : BaseModel
{
	public Param result = new Param();
	
	public class Param
	{
		public LoginBonusInfo 			loginBonus = new LoginBonusInfo();
		public CampaignBonusInfo		campaignbonus = new CampaignBonusInfo();
		
		public class LoginBonusInfo
		{
			public int totalLoginCount;
			public int lapCount;
			public int dayNumber;
			public List<PresentModel.Param> loginBonusList = new List<PresentModel.Param>();
			public PresentModel.Param getLoginBonus = new PresentModel.Param();
		}

		public class CampaignBonusInfo
		{
			public PresentModel.Param getCampaignBonus = new PresentModel.Param();
		}
	}
}

/// <summary>
/// Shop list in which each Info gives the price with and without tax, a product id, a display name,
/// an icon and a crystal count.
/// </summary>
public class UserPurchaseItemListModel : BaseModel
{
	public Param result = new Param();
	
	public static string URL = "ajax/gold/purchaseitemlist";
	
	public class Param
	{
		public List<Info> shopList = new List<Info>();
		
		public class Info
		{
			public int		price;
			public int		priceIncludeTax;
			public string	productId 		= string.Empty;
			public string	name			= string.Empty;
			public string	iconImg			= string.Empty;
			public int		crystalNum;
		}
	}
}

/// <summary>
/// Registration reply: extends DeckAllListModel.Param with userId, uh, and the user's info, status
/// and boosts, the last three starting as new objects.
/// </summary>
public class UserRegisterModel : BaseModel
{
	public Param result = new Param();
	
	public static string URL = "ajax/regist/create";
	
	public class Param : DeckAllListModel.Param
	{
		public int userId;
		public string uh = string.Empty;
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
	}
}

/// <summary>
/// Registration body; every field defaults to an empty string rather than null.
/// </summary>
public class UserRegisterSendParam
{
	public string d = string.Empty;
	public string fromCode = string.Empty;
	public string fromParam = string.Empty;
	public string fromAffiliate = string.Empty;
}

/// <summary>
/// success comes back as an int rather than a bool, as it does in the other reset and set replies
/// below.
/// </summary>
public class UserResetParentPassModel : BaseModel
{
	public Param result = new Param();
	
	public static string URL = "ajax/user/resetparentpass";
	
	public class Param
	{
		public int success;
	}
}

public class UserResetParentPassSendParam
{
	public string password = string.Empty;
}

public class UserResetStopperModel : BaseModel
{
	public Param result = new Param();
	
	public static string URL = "ajax/user/resetstopper";
	
	public class Param
	{
		public int success;
	}
}

public class UserSetPasswordModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/user/setpassword";

	public class Param
	{
		public int success;
	}
}

/// <summary>
/// Password change body: current password, new password and confirmation, all defaulting to empty
/// strings.
/// </summary>
public class UserSetPasswordSendParam
{
	public string password 			= string.Empty;
	public string newPassword		= string.Empty;
	public string confirmPassword 	= string.Empty;
}

public class UserSetStopperModel : BaseModel
{
	public Param result = new Param();
	
	public static string URL = "ajax/user/setstopper";
	
	public class Param
	{
		public int success;
	}
}

public class UserStaminaRecoveryModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/user/staminarecovery";

	public class Param
	{	
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}
}

public class UserStaminaRecoverySendParam
{
	public int		nowCrystal;
}

/// <summary>
/// Player status record, plus the per-weapon-type boosts that UnitModel.Param reads through
/// TownParam.
/// </summary>
public class UserStatusModel : BaseModel
{
	public static string URL = "ajax/user/status";

	/// <summary>
	/// Boost values grouped by weapon type; UnitModel.Param uses the four float fields matching its
	/// card's weapon type as percentages, and never reads hp or sp boosts from here.
	/// </summary>
	[Serializable]
	public class AddParameter
	{
		public int 		costUp;
		public int 		weaponUp;
		public int 		followUp;
		public float	swordAtkUp;
		public float	swordDefUp;
		public float	swordHitUp;
		public float	swordAgiUp;
		public float	gloveAtkUp;
		public float	gloveDefUp;
		public float	gloveHitUp;
		public float	gloveAgiUp;
		public float	spearAtkUp;
		public float	spearDefUp;
		public float	spearHitUp;
		public float	spearAgiUp;
		public float	axeAtkUp;
		public float	axeDefUp;
		public float	axeHitUp;
		public float	axeAgiUp;
		public float	bowAtkUp;
		public float	bowDefUp;
		public float	bowHitUp;
		public float	bowAgiUp;
		public float	rodAtkUp;
		public float	rodDefUp;
		public float	rodHitUp;
		public float	rodAgiUp;
		public int		addTotalMoneyMax;
	}

    [Serializable]
    public class BoostDate
    {
        public string date;
        public int timezone_type;
        public string timezone;
    }

	[Serializable]
	public class Param
	{
		public int 		level;
		public int 		exp;
		public int 		expPrev;
		public int 		expNext;
		public int 		crystal;
		public int 		money;
		public int 		soul;
		public int 		deckNo;
		public int 		maxCost;
		public int 		maxWeapon;
		public int 		maxFollow;
		public int 		presentNum;
		public int		noReadNum;
		public int		canInviteCount;
		public int		boostType;
        public int      boostEffectTime;
        public BoostDate boostEndDate = new BoostDate();
        public int      boostItemId;
        public int bp;
        public string bpName = string.Empty;
        public int bpLevel;
        public int bpPrev;
        public int bpNext;

        public System.DateTime BoostEndDate
        {
            // Recomputed on every read. It looks up the timezone id, formats the zone's base
            // offset as signed hours and minutes, and parses the date with that offset appended.
            // If anything throws, such as an unknown id,
            // it parses the date alone. date must match yyyy-MM-dd HH:mm:ss under the invariant
            // culture, or the fallback throws too.
            get {
                try {
                    System.TimeZoneInfo timeZone = System.TimeZoneInfo.FindSystemTimeZoneById(boostEndDate.timezone);
                    System.TimeSpan offset = timeZone.BaseUtcOffset;
                    string dateStr = boostEndDate.date + " " + (offset < System.TimeSpan.Zero ? "-" : "+") + offset.ToString("hh\\:mm");
                    return System.DateTime.ParseExact(dateStr, "yyyy-MM-dd HH:mm:ss zzz", System.Globalization.CultureInfo.InvariantCulture);
                } catch {
                    return System.DateTime.ParseExact(boostEndDate.date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
        /// <summary>
        /// Progress toward the next bp step works the same way as the exp progress below:
        /// RelativeBp over RelativeBpNext, or 1 when that span is not positive.
        /// </summary>
        public int RelativeBp { get { return bp - bpPrev; } }
        public int RelativeBpNext { get { return bpNext - bpPrev; } }
        public float BpProgress01 { get { return RelativeBpNext <= 0 ? 1.0f : (float)RelativeBp / (float)RelativeBpNext; } }
        /// <summary>
        /// gold is another name for money; both read and write the same field.
        /// </summary>
        public int gold { get { return money; } set { money = value; } }
        public int Exp{ get { return exp; } set { exp = value; } }
        public int ExpPrev{ get { return expPrev; } set { expPrev = value; } }
        public int ExpNext{ get { return expNext; } set { expNext = value; } }
        public int RelativeExp { get { return Exp - ExpPrev; } }
        public int RelativeExpNext { get { return ExpNext - ExpPrev; } }
        /// <summary>
        /// Fraction of the way from expPrev to expNext: exp 150, expPrev 100 and expNext 300 give
        /// 50 over 200, which is 0.25. If expNext is not above expPrev it returns 1, so there is no
        /// divide by zero. The result is not clamped, so an exp outside that span gives a value
        /// outside 0 to 1.
        /// </summary>
        public float ExpProgress01 { get { return RelativeExpNext <= 0 ? 1.0f : (float)RelativeExp / (float)RelativeExpNext; } }
	}
}

/// <summary>
/// Reply to a comment update, reusing UserInfoModel.Param's fields.
/// </summary>
public class UserUpadateCommentModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/user/updatecomment";

	public class Param : UserInfoModel.Param
	{
	}
}

public class UserUpadateCommentSendParam
{
	public string comment = string.Empty;
}

/// <summary>
/// Name update reply: the deck list fields from DeckAllListModel.Param plus the refreshed user
/// info.
/// </summary>
public class UserUpdateNameModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/user/updatename";

	public class Param : DeckAllListModel.Param
	{
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
	}
}

public class UserUpdateNameSendParam
{
	public string name = string.Empty;
}
/// <summary>
/// Weapon record plus static helpers that build asset paths and pick a fallback weapon; result has
/// no initializer and stays null until assigned.
/// </summary>
public class WeaponModel : BaseModel
{
	public Param result;

	/// <summary>
	/// Pads the id to eight digits, so weapon id 1030205 gives Weapon/Prefabs/wep_01030205.prefab;
	/// longer ids are written in full. GetImagePath below pads the same way.
	/// </summary>
	public static string GetModelPath(int weaponId)
    {
        return string.Format("Weapon/Prefabs/wep_{0:D8}.prefab", weaponId);
    }

	public static string GetImagePath(int weaponId)
    {
        return string.Format("Weapon/ThumbnailTextures/wep_{0:D8}.png", weaponId);
    }

	/// <summary>
	/// Picks a default weapon by position: the enum value minus one is the index, so a type whose
	/// value is 3 takes the third entry. The index is clamped into the list's range, so
	/// out-of-range types get the first or last entry. The list must hold at least one weapon,
	/// because indexing an empty list throws.
	/// </summary>
	public static WeaponModel.Param GetDefaultWeapon(Refer.WeaponType weaponType)
    {
        var index = (int)weaponType-1;
        index = Mathf.Clamp(index, 0, Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons.Count-1);
        var w = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons[index];
		return w;
    }

	#region Param
    [Serializable]
	public class Param
	{
		/// <summary>
		/// wId packs data in its decimal digits: WeaponType reads the fifth digit from the right,
		/// and evolStep reads the last digit.
		/// </summary>
		public int			wId;
		public int			rar;
		public int			level;
		public int			levelMax;
		public int			cMoney;
		public int			sMoney;
		public int			eMoney;
		public int			evolMax;
		public int			evolve;
		public string		evolveName;
		public int			abil;
		public int			elem;
		public int			elemAtk;
		public int			knockBack;
		public int			faint;
		public int			stat;
		public int			statLv;
		public int			statGain;
		public int			statVal1;
		public int			statVal2;
		public int			atk;
		public int			def;
		public int			hit;
		public int			agi;

		public string uwId = 0.ToString();
		public ulong UwId
		{
			get { return ulong.Parse(uwId); }
			set { uwId = value.ToString(); }
		}

		/// <summary>
		/// Example: wId 1030205 gives evolStep 5. For the placeholder wId -1, the C# remainder
		/// keeps the sign, so evolStep is -1.
		/// </summary>
		public int evolStep { get { return wId % 10; } }

		public string 		name			= string.Empty;
		public List<ItemModel.Param>	itemCost	= new List<ItemModel.Param>();
		/// <summary>
		/// Fixed display label, shared as a static string.
		/// </summary>
		public static string ElementNoDamageLabel = "属性効果無し";
		/// <summary>
		/// wId starts at -1 to mark a placeholder; UnitModel.Param's Weapon setter swaps such a
		/// weapon for the card's default.
		/// </summary>
		public Param()
        {
			wId = -1;
        }

		/// <summary>
		/// Always returns true, whatever the fields hold.
		/// </summary>
		public bool IsValidDetail()
		{
			return true;
		}

		/// <summary>
		/// weaponId, rarity, attack and defense are plain aliases for wId, rar, atk and def.
		/// </summary>
		public int weaponId
		{
			get { return wId; }
			set { wId = value; }
		}

		public int rarity
		{
			get { return rar; }
			set { rar = value; }
		}

		public int attack
		{
			get { return atk; }
			set { atk = value; }
		}

		public int defense
		{
			get { return def; }
			set { def = value; }
		}

		// 武器の種類を返す
		public Refer.WeaponType WeaponType
		{
			// Dividing by 10000 and taking the remainder by 10 picks the fifth digit from the
			// right: wId 1030205 gives 103, then 3, cast to WeaponType. The placeholder -1 gives
			// 0.
			get { return (Refer.WeaponType)((wId/10000)%10); }
		}

        // 武器の属性を返す
		public Refer.WeaponAttribute WeaponAttribute
		{
			// abil is cast to WeaponAttribute without a range check; AttackType below returns the
			// same value.
			get { return (Refer.WeaponAttribute)abil;}
		}
        public Refer.WeaponAttribute AttackType { get { return WeaponAttribute; } }

        /// <summary>
        /// The instance forms pass this weapon's wId, type, element or status code to the static
        /// helpers of the same name.
        /// </summary>
        public string GetModelPath()
        {
            return WeaponModel.GetModelPath(wId);
        }
		
		public string GetImagePath()
        {
            return WeaponModel.GetImagePath(wId);
        }

        public string GetSpriteBGName()
		{
			return GetSpriteBGName(WeaponType);
		}

        /// <summary>
        /// The default label shares the Sword case, so any type outside the six, including 0 from a
        /// placeholder wId, gets the sword frame.
        /// </summary>
        public static string GetSpriteBGName(Refer.WeaponType type)
		{
			switch(type)
			{
				default:
				case Refer.WeaponType.Sword:
					return "pl_weaponframe_swd";
				case Refer.WeaponType.Glove:
					return "pl_weaponframe_glv";
				case Refer.WeaponType.Axe:	
					return "pl_weaponframe_axe";
				case Refer.WeaponType.Spear:
					return "pl_weaponframe_lnc";
				case Refer.WeaponType.Bow:
					return "pl_weaponframe_bow";
				case Refer.WeaponType.Rod:
					return "pl_weaponframe_rod";
			}
		}

		public string GetSpriteElmName()
		{
			return GetSpriteElmName(WeaponType);
		}

        /// <summary>
        /// Same scheme as the frame names, and it also falls back to the sword entry.
        /// </summary>
        public static string GetSpriteElmName(Refer.WeaponType type)
		{
			switch(type)
			{
				default:
				case Refer.WeaponType.Sword:
					return "elm_swd";
				case Refer.WeaponType.Glove:
					return "elm_glv";
				case Refer.WeaponType.Axe:	
					return "elm_axe";
				case Refer.WeaponType.Spear:
					return "elm_lnc";
				case Refer.WeaponType.Bow:
					return "elm_bow";
				case Refer.WeaponType.Rod:
					return "elm_rod";
			}
		}

        /// <summary>
        /// Rarity is written as two digits: rarity 3 gives icn_raritystar_03, or
        /// icn_raritystar_m_03 at the large size.
        /// </summary>
        public string GetRarityStarSpriteName(bool isLargeSize = false){
            return isLargeSize ? string.Format("icn_raritystar_m_{0:00}", rarity) : string.Format("icn_raritystar_{0:00}", rarity);
        }

        public string GetRarityFrameSpriteName(){
            // Rarities up to 4 get the normal frame, and 5 and above get the rare one.
            return rarity <= 4 ? "pl_weaponframe_normal" : "pl_weaponframe_rare";
        }

		public string GetSpriteElementName()
		{
			return GetSpriteElementName(elem);
		}

        /// <summary>
        /// Only element codes 1 to 3 have a sprite name; every other value, including 0, returns an
        /// empty string.
        /// </summary>
        public static string GetSpriteElementName(int value)
		{
			switch(value)
			{
				default:
					return string.Empty;
				case 1:
					return "txt_fire";
				case 2:
					return "txt_water";
				case 3:
					return "txt_thunder";
			}
		}

		public bool HasElementDamage()
		{
			return HasElementDamage(elem);
		}

        /// <summary>
        /// True only for 1 to 3, the same codes that GetSpriteElementName names.
        /// </summary>
        public static bool HasElementDamage(int value)
		{
			return (value > 0 && value < 4) ? true : false;
		}

		public string GetBadStatusLvText()
		{
			// Right-aligns the level in two characters: statLv 5 gives "Lv. 5" with a space, and
			// 12 gives "Lv.12".
			return string.Format("Lv.{0,2}", statLv);
		}

		public string GetBadStatusName()
		{
			return GetBadStatusName(stat);
		}

        /// <summary>
        /// Codes 1 to 6 each map to a fixed label; 0 and any other value fall to the default label.
        /// </summary>
        public static string GetBadStatusName(int value)
		{
			switch(value)
			{
				default:
					return "追加効果無し";
				case 1:
					return "炎上";
				case 2:
					return "重鈍";
				case 3:
					return "感電";
				case 4:
					return "毒";
				case 5:
					return "暗闇";
				case 6:
					return "凍結";				
			}
		}
		public string GetSpriteBadStatusName()
		{
			return GetSpriteBadStatusName(stat);
		}

		/// <summary>
		/// Covers the same code range as GetBadStatusName, and codes without a name give an empty
		/// string.
		/// </summary>
		public static string GetSpriteBadStatusName(int value)
        {
            switch (value) {
                default:
                    return string.Empty;
                case 1:
                    return "txt_burning";
                case 2:
                    return "txt_slow";
                case 3:
                    return "txt_shock";
                case 4:
                    return "txt_poison";
                case 5:
                    return "txt_darkness";
                case 6:
                    return "txt_freeze";
            }
		}

		public bool HasBadStatus()
		{
			return HasBadStatus(stat);
		}

		/// <summary>
		/// True for any positive code, including codes above 6 that have no label or sprite.
		/// </summary>
		public static bool HasBadStatus(int value)
		{
			return (value > 0) ? true : false;
		}
	}		
	#endregion
}
