/*
 * Holds the shapes of the quest-generate exchange. The send form carries quest, deck, friend and
 * difficulty IDs, and there is a separate coop request. The Param response carries the quest and
 * coop tokens plus every stage, monster, skill, attack and status record a run needs.
 * CreateQuestToken turns an int into a lowercase hex MD5 string, and its parameterless form seeds
 * that int from the current clock. Each Stage can gather the weapon and item IDs dropped by its
 * enemies, treasure boxes and placement objects, in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

public class QuestGenerateModel : BaseModel
{
	/// <summary>
	/// Response body; its list fields start as empty lists, so a Param that was never filled reads
	/// as zero entries rather than null.
	/// </summary>
	[System.Serializable]
	public
	class Param		// レスポンスの構造
	{
		public string qt;					// Quest Token
		public string ct;					// Coop Token
		public int scenarioFlag = 0;		// Scenarioの有り無し
		public List<SubMission> subMission = new List<SubMission>();// sub misson数
		public List<Stage> stageDatas = new List<Stage>();			// stage数
		public List<Monster> monsters = new List<Monster>();		// モンスター
		public List<ActonSkill> actionSkills = new List<ActonSkill>();
		public List<Attack> attacks = new List<Attack>();
		public List<Status> statuses = new List<Status>();
		public ContinueCostList continueCostList = new ContinueCostList();
		/// <summary>
		/// Starts at int.MaxValue, so a Param that never received a limit puts no practical cap on
		/// continues.
		/// </summary>
		public int maxContinueCount = int.MaxValue;//コンティニュー回数
	}

	//コンティニューコスト
	[Serializable]
	public class ContinueCostList
	{
		public int one;
		public int all;
	}

	/// <summary>
	/// Request body for the call at addres; hard takes the QuestModel.DifficultyType values, 0 or
	/// 1.
	/// </summary>
	public class RequestSendForm
	{
		public string qt;	// questToken
		public int qid;		// QuestID
		public int did;		// DeckID
		public int fid;		// FriendID
		public int fcid;	// フレンド:FriendClusterID
		public int hard;//難易度
	}

	/// <summary>
	/// Coop variant of generation: it sends a room id and a quest token to its own static path
	/// instead of addres.
	/// </summary>
	public class RequestCoop
	{
		public string id;
		public string questToken;
		public static string path = "ajax/coop/coopgenerate";
	}

	public Param result = new Param();

	public static string addres = "ajax/quest/generate";
	/// <summary>
	/// 現在時刻を基に、MD5でハッシュ化したクエストトークンを生成する
	/// </summary>
	public static string CreateQuestToken()
	{
		// Equal DateTime values have equal hashes, so two calls that read the same clock value
		// return the same token.
		return CreateQuestToken(DateTime.Now.GetHashCode()); // 現在の時刻を基にハッシュ化する
	}

	/// <summary>
	/// int値から、MD5でハッシュ化する
	/// ※マルチ部屋生成時に、ルームクラスタへの負荷を分散する為
	/// </summary>
	public static string CreateQuestToken(int key)
	{
		// The key is hashed through its decimal text, so -5 becomes the UTF-8 bytes of "-5" and
		// the sign is part of the input.
		byte[] unhashed = Encoding.UTF8.GetBytes(key.ToString());

		byte[] hashed = MD5.Create().ComputeHash(unhashed);
		// MD5 yields 16 bytes and "x2" writes each as two lowercase hex digits, so byte 10 becomes
		// "0a" and the token is always 32 characters.
		return string.Join("", hashed.Select(i => i.ToString("x2")).ToArray() );
	}


	//-------------------
	// データの構造
	//-------------------
	[System.Serializable]
	public
	class SubMission
	{
		public int id;					// サブミッションID
		public int category;			// サブミッションカテゴリ
		public string listenerObjectName;	// サブミッション用リスナーオブジェクト名
		public int checkValue;				// チェック用数値
		public string comparer;			// 比較子
		public int clearFlag = 0;		// クリアフラグ（この時点では常に0）
	}

	[System.Serializable]
	public class Stage {
		public int stageId;
		public int mapId;
		public string ev;
		public string evArg;
		public string sTalk;
		public string eTalk;
		public int routeId;
		public int atkId;

		public List<EnemyParam> stageEnemyParams = new List<EnemyParam>();
		public List<Enemy> stageEnemies = new List<Enemy>();
		public List<Warp> stageWarps = new List<Warp>();
		public List<TreasureBox> stageTreasures = new List<TreasureBox>();
		public List<PlacementObject> stageObjects = new List<PlacementObject>();
		public List<Door> stageDoors = new List<Door>();

		/// <summary>
		/// Walks enemies, then treasure boxes, then placement objects, and skips only 0, so
		/// duplicates stay and negative IDs pass through. For example, enemies with 5 and 0 plus a
		/// box with 5 give [5, 5].
		/// </summary>
		public List<int> DropWeaponIds() {
			List<int> weaponIds = new List<int>();
			foreach(var enemy in stageEnemies) {
				if(enemy.weaponId == 0) continue;
				weaponIds.Add(enemy.weaponId);
			}
			foreach(var box in stageTreasures) {
				if(box.weaponId == 0) continue;
				weaponIds.Add(box.weaponId);
			}
			foreach(var obj in stageObjects) {
				if(obj.weaponId == 0) continue;
				weaponIds.Add(obj.weaponId);
			}
			return weaponIds;
		}

		/// <summary>
		/// Same walk as DropWeaponIds, but it keeps only itemId &gt; 0, so zero and negative IDs
		/// are both dropped. For example, enemy itemIds 3 and -1 plus an object with 0 give [3].
		/// </summary>
		public List<int> DropItemIds() {
			List<int> itemIds = new List<int>();
			foreach(var enemy in stageEnemies.FindAll(i => i.itemId > 0)) {
				itemIds.Add(enemy.itemId);
			}
			foreach(var box in stageTreasures.FindAll(i => i.itemId > 0)) {
				itemIds.Add(box.itemId);
			}
			foreach(var obj in stageObjects.FindAll(i => i.itemId > 0)) {
				itemIds.Add(obj.itemId);
			}
			return itemIds;
		}

		[System.Serializable]
		public class EnemyParam {
			public int smonId;
			public int monsterId;
			public int strongFlag;
			public int hp;
			public int atk;
			public int def;
			public int hit;
			public int agi;
			public int exp;
			public int gold;
			public int aether;
			public int ai;
			public float range;
			public float scale;
			public int level;
			public int weaponId;
			/// <summary>
			/// True when the eighth decimal digit from the right is 3. For 31234567, dividing by
			/// 10000000 gives 3 and 3 % 10 is 3, so true; for 131234567 it gives 13 % 10 = 3, also
			/// true.
			/// </summary>
			public bool IsHuman {
				get { return (monsterId / 10000000 % 10) == 3; }
			}
		}

		[System.Serializable]
		public class Enemy {
			public int id;
			public int spawnId;
			public int group;
			public int smonId;
			public int dropId;
			public int dropNum;
			public int cardId;
			public int cardNum;
			public int weaponId;
			public int ornamentId;
			public int itemId;
			public int appear;
			public int val1;
			public int val2;
			public int boss;
			/// <summary>
			/// Any nonzero boss value counts, not only 1.
			/// </summary>
			public bool IsBoss() {
				return boss != 0;
			}
		}

		[System.Serializable]
		public class Warp {
			public int id;
			public int mapId;
			public int spawnId;
			public int warpStageId;
			public int moveId;
		}

		[System.Serializable]
		public class TreasureBox {
			public int id;
			public int mapId;
			public int spawnId;
			public int dropId;
			public int dropNum;
			public int cardId;
			public int weaponId;
			public int ornamentId;
			public int itemId;
			public int rarity;
		}

		[System.Serializable]
		public class PlacementObject {
			public int id;
			public int spawnId;
			public string name;
			public int hp;
			public int atk;
			public int def;
			public int dropId;
			public int dropNum;
			public int cardId;
			public int cardNum;
			public int weaponId;
			public int ornamentId;
			public int itemId;
			public int target;
		}

		[System.Serializable]
		public class Door {
			public int spawnId;
			public string name;
			public int  open0;
			public int  open0_val1;
			public int  open0_val2;
			public int  close0;
			public int  close0_val1;
			public int  close0_val2;
		}
	}

	[System.Serializable]
	public class Monster {
		public int id;
		public string name;
		public int fireBlock;
		public int waterBlock;
		public int thunderBlock;
		public int slashBlock;
		public int beatBlock;
		public int stabBlock;
		public int magicBlock;
		public float range;
		public float angle;
		public float speed;
		public int knockBack1;
		public int knockBack2;
		public int knockBack3;
		public int faint;
		public int flame;
		public int slow;
		public int shock;
		public int poison;
		public int dark;
		public int freeze;
		public int modelId;
		public float height;
	}

	public class ActonSkill {
		public int skillId;
		public string name;
		public int sp;
		public float range;
		public int cancel;
		public int recast;
		public int hitFlg;
		public int atkId1;
		public int atkId2;
		public int atkId3;
		public int atkId4;
		public int atkId5;
		public int superArmor;
		public int invincible;
		public int category;
	}

	public class Attack {
		public int atkId;
		public string name;
		public string actId;
		public List<HitInfo> hits = new List<HitInfo>();
		public class HitInfo {
			public int orderId;
			public int knockBack;
			public int knockBackSpeed;
			public int faint;
			public int stat;
			public int statGain;
			public int statVal1;
			public int statVal2;
			public int val;
			public int num0;
			public int num1;
			public int target;
			public int effect;
			public int type;
			public string placementObjectId;
			public int elem;
			public int elemAtk;
		}
	}

	public class Status {
		public int id;
		public int effectId;
		public int type;
		public float time;
		public float val1;
		public float val2;
		public float val3;
	}
}
