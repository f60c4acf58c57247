/*
 * The server stand-in's in-memory state: the players (by token) with their profile, status, cards,
 * weapons, items, decks, presents, town and progress. The records are laid out as the client's
 * models read them (same field names), so an answer hands them over as they are. Ids of owned
 * things (ucId, uwId, ueId, ubId, present id) are unique over the whole state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
	public partial class State
	{
		public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();

		private int nextUserId = 1;
		private long nextId = 1;

		/// <summary>
		/// The clock of the state (tests may set it).
		/// </summary>
		public Func<DateTime> Now = () => DateTime.Now;

		/// <summary>
		/// The draws of the gachas.
		/// </summary>
		public readonly Random Random = new Random();

		public Player FindByToken(string token)
		{
			Player player;
			return (token != null && Players.TryGetValue(token, out player)) ? player : null;
		}

		public Player FindByUserId(int userId)
		{
			return Players.Values.FirstOrDefault(p => p.info.id == userId);
		}

		public string NewId()
		{
			return (nextId++).ToString();
		}

		public int NewNumber()
		{
			return (int)(nextId++);
		}

		public static string NewToken()
		{
			return Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// A new player with the starter cards, weapons and decks (Master.Starter), under token.
		/// </summary>
		public Player CreatePlayer(string token)
		{
			Player player = new Player();
			player.token = token;
			player.info.id = nextUserId++;
			player.info.name = "Player" + player.info.id;
			player.info.inviteCode = "INV" + player.info.id.ToString("D6");
			player.info.codeDispFlag = true;
			player.info.communityFlag = true;
			player.info.lastLogin = Now().ToString("yyyy-MM-dd HH:mm:ss");
			player.status = Master.NewStatus();
			for (int i = 0; i < Master.DeckNum; i++)
			{
				player.decks.Add(new Deck());
			}
			foreach (int cId in Master.StarterCards)
			{
				AddCard(player, cId);
			}
			foreach (int wId in Master.StarterWeapons)
			{
				AddWeapon(player, wId);
			}
			foreach (Deck deck in player.decks)
			{
				for (int i = 0; i < deck.units.Count && i < 4; i++)
				{
					deck.units[i].odrNo = i;
				}
			}
			player.town = Master.NewTown();
			Players.Add(token, player);
			return player;
		}

		/// <summary>
		/// Gives player a card of the master's cId, as a unit (one ueId) of every deck (out of the party).
		/// </summary>
		public Card AddCard(Player player, int cId)
		{
			Card card = Master.Clone(Master.GetCard(cId));
			card.ucId = NewId();
			player.cards.Add(card);
			string ueId = NewId();
			foreach (Deck deck in player.decks)
			{
				deck.units.Add(new Unit { ueId = ueId, ucId = card.ucId, uwId = "0", odrNo = -1 });
			}
			return card;
		}

		public Weapon AddWeapon(Player player, int wId)
		{
			Weapon weapon = Master.Clone(Master.GetWeapon(wId));
			weapon.uwId = NewId();
			player.weapons.Add(weapon);
			return weapon;
		}

		public Item AddItem(Player player, int iId, int num)
		{
			Item item = player.items.FirstOrDefault(i => i.iId == iId);
			if (item == null)
			{
				item = Master.Clone(Master.GetItem(iId));
				item.num = 0;
				player.items.Add(item);
			}
			item.num += num;
			return item;
		}

		public Present AddPresent(Player player, int type, string val, string name)
		{
			Present present = new Present { type = type, id = NewId(), val = val, name = name };
			player.presents.Add(present);
			player.status.presentNum = player.presents.Count;
			return present;
		}
	}

	public partial class Player
	{
		[JsonIgnore] public string token;

		public UserInfo info = new UserInfo();
		public UserStatus status = new UserStatus();
		public AddParameter addParameter = new AddParameter();
		public List<Card> cards = new List<Card>();
		public List<Weapon> weapons = new List<Weapon>();
		public List<Item> items = new List<Item>();
		public List<Deck> decks = new List<Deck>();
		public List<Present> presents = new List<Present>();
		public Town town = new Town();

		// 引き継ぎアカウント・設定 (クライアントには送らない)
		[JsonIgnore] public string deviceId = string.Empty;
		[JsonIgnore] public string accountMail = string.Empty;
		[JsonIgnore] public string accountPassword = string.Empty;
		[JsonIgnore] public int secretQuestionType;
		[JsonIgnore] public string secretQuestionAnswer = string.Empty;
		[JsonIgnore] public string parentPassword = string.Empty;

		// 進行
		[JsonIgnore] public Dictionary<int, QuestProgress> quests = new Dictionary<int, QuestProgress>();
		[JsonIgnore] public string questToken;		// 生成したクエストのトークン
		[JsonIgnore] public int questId;			// 生成したクエスト
		[JsonIgnore] public string continueToken;
		[JsonIgnore] public HashSet<int> follows = new HashSet<int>();
		[JsonIgnore] public HashSet<int> usedSerials = new HashSet<int>();
		[JsonIgnore] public string inputInviteCode;
		[JsonIgnore] public DateTime boostEnd = DateTime.MinValue;
		[JsonIgnore] public DateTime lastLoginBonus = DateTime.MinValue;
		[JsonIgnore] public int loginCount;
		[JsonIgnore] public Present loginBonus;		// today's bonus, not shown yet

		public Card FindCard(string ucId)
		{
			return cards.FirstOrDefault(c => c.ucId == ucId);
		}

		public Weapon FindWeapon(string uwId)
		{
			return weapons.FirstOrDefault(w => w.uwId == uwId);
		}

		public QuestProgress Quest(int questId)
		{
			QuestProgress progress;
			if (!quests.TryGetValue(questId, out progress))
			{
				progress = new QuestProgress();
				quests.Add(questId, progress);
			}
			return progress;
		}
	}

	public class QuestProgress
	{
		public int status;		// QuestModel.Param.Status: 0 Lock, 1 New, 2 Normal, 3 ClearedHalfway, 4 ClearedComplete
		public int beforeRead;
		public int afterRead;
		public int[] subMissions = new int[3];
	}

	public class UserInfo
	{
		public int id;
		public string name = string.Empty;
		public string comment = string.Empty;
		public string birthday = string.Empty;
		public string lastLogin = string.Empty;
		public string inviteCode = string.Empty;
		public bool codeDispFlag;
		public bool inputInviteFlag;
		public bool communityFlag;
		public int modiedName;
		public int advanced;
		public bool isAdvancedUser;
		public string advancedUserMail = string.Empty;
		public int stopper;
		public int parentPass;
	}

	public class BoostDate
	{
		public string date = "2000-01-01 00:00:00";
		public int timezone_type = 3;
		public string timezone = "UTC";
	}

	public class UserStatus
	{
		public int level;
		public int exp;
		public int expPrev;
		public int expNext;
		public int crystal;
		public int money;
		public int soul;
		public int deckNo;
		public int maxCost;
		public int maxWeapon;
		public int maxFollow;
		public int presentNum;
		public int noReadNum;
		public int canInviteCount;
		public int boostType;
		public int boostEffectTime;
		public BoostDate boostEndDate = new BoostDate();
		public int boostItemId;
		public int bp;
		public string bpName = string.Empty;
		public int bpLevel;
		public int bpPrev;
		public int bpNext;
	}

	public class AddParameter
	{
		public int costUp;
		public int weaponUp;
		public int followUp;
		public int addTotalMoneyMax;
	}

	public class Card
	{
		public string ucId = "0";
		public int cId;
		public int modelId;
		public int rar;
		public int cost;
		public string name = string.Empty;
		public string preName = string.Empty;
		public string cvName = string.Empty;
		[JsonIgnore] public string desc = string.Empty;	// a detail: the lists leave it out (CardDetail's text is the master card's)
		public int lv = 1;
		public int exp;
		public int hp;
		public int sp;
		public int atk;
		public int def;
		public int hit;
		public int agi;
		public int motionType;
		public int comboLevel = 1;
		public int comboNum = 3;
		public int exceedCnt;
		public int exceedMaxCnt = 5;
		public int addHp;
		public int addSp;
		public int addAtk;
		public int addDef;
		public int addHit;
		public int addAgi;
		public int love;
		public int loveMax = 100;
		public int loveLevel = 1;
		public int loveMaxLevel = 5;
		public int lovePrev;
		public int loveNext = 100;
		public int awakeFlag;
		public int evolveStep;
		public int eventStep;
		public int addLove;				// 挨拶で増える好感度
		public string talkEventName0;		// 街の会話イベント (0-4: 好感度で開放, 5: 覚醒)
		public int talkEventName0Status;	// CardModel.Param.TalkEventStatus: 0 Lock, 1 Open, 2 EventEnd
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
		public int lsId = -1;
		public string lsName = string.Empty;
		public string lsDesc = string.Empty;
		public int asId1 = -1;
		public string asName1 = string.Empty;
		public string asDesc1 = string.Empty;
		public int asSp1;
		public float asRange1;
		public int asId2 = -1;
		public string asName2 = string.Empty;
		public string asDesc2 = string.Empty;
		public int asSp2;
		public float asRange2;
		[JsonIgnore] public List<int> learnedSkills = new List<int>();
	}

	public class Item
	{
		public int iId;
		public int rar;
		public int num;
		public int price;
		public string name = string.Empty;
		public string text = string.Empty;
	}

	public class Weapon
	{
		public string uwId = "0";
		public int wId;
		public int rar;
		public int level = 1;
		public int levelMax = 20;
		public int cMoney;
		public int sMoney;
		public int eMoney;
		public int evolMax;
		public int evolve;				// the wId it evolves into (0: none)
		public string evolveName = string.Empty;
		public int elem;
		public int elemAtk;
		public int knockBack;
		public int faint;
		public int stat;
		public int statLv;
		public int atk;
		public int def;
		public int hit;
		public int agi;
		public string name = string.Empty;
		public List<Item> itemCost = new List<Item>();
	}

	public class Unit
	{
		public string ueId = "0";
		public string ucId = "0";
		public string uwId = "0";
		public int odrNo = -1;
	}

	public class Deck
	{
		public List<Unit> units = new List<Unit>();
	}

	public class Present
	{
		public int type;		// PresentModel.Param.TypeIndex: 1 Card, 2 Gold, 3 Aether, 4 Mate, 5 Crystal, 6 Weapon, 7 Building, 8 Item, 9 Soul
		public string id = "0";
		public string name = string.Empty;
		public string comment = string.Empty;
		public string timeInfo = string.Empty;
		public string val = "0";	// 数量、ID ("id,数" など)
	}

	public class Town
	{
		public int carpenterNum = 1;
		public int crystalForCarpenter = 100;
		public int regionId = 1;
		public int levelUpFlaga;
		public List<Building> userCityBuildingArr = new List<Building>();
		public List<WalkCard> walkCardArr = new List<WalkCard>();
	}

	public class Building
	{
		public int ubId;
		public int bId;
		public int bLevel;
		public int posX;
		public int posZ;
		public int status;				// BuiltBuildingModel.Status: 0 Construct, 1 Built, 2 Storage
		public string buildRestTime = "0";	// 完成までの残り秒
		public string spendTime = "0";
		[JsonIgnore] public DateTime completeAt;
		[JsonIgnore] public DateTime collectedAt;
	}

	public class WalkCard
	{
		public string ucId = "0";
		public bool evolevFlag;
		public int greetFlag;
		public List<EvoluCost> costs = new List<EvoluCost>();
	}

	public class EvoluCost
	{
		public int iId;
		public string name = string.Empty;
		public int num;
	}
}
