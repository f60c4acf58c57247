/*
 * Response for the quest list call at URL: area status and clear info, locations, quests, helper
 * friends, a banner list and a world-clear flag. Helpers turn the raw ints into enums or bools and
 * build banner image paths.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestListModel : BaseModel
{
	public static string URL = "ajax/quest/list";

	[System.Serializable]
	public
	class Param		// レスポンスの構造
	{
		public int areaStatus;		// エリア状態
		public AreaClear areaClear;	// エリアクリア状態
		public List<LocationModel.Param> locations = new List<LocationModel.Param>();	// ロケーション
		public List<QuestModel.Param> quests = new List<QuestModel.Param>();	// クエスト
		public List<HelperInfo> friends = new List<HelperInfo>();
		public BannerList banner = new BannerList();		// バナー
		public int worldClear;		// ワールドを全クリアしたか

		/// <summary>
		/// Casts the raw int directly, so a number with no named member still comes back as a
		/// Status value.
		/// </summary>
		public AreaModel.Param.Status AreaStatus {get {return (AreaModel.Param.Status)areaStatus;}}

		public bool IsWorldClear() { return worldClear != 0; }

		// バナーの一覧と、表示するバナー画像
		public class BannerList : List<Banner> {
			/// <summary>
			/// Marked NonSerialized so the loaded texture is kept only on the client and is
			/// excluded from serialization.
			/// </summary>
			[System.NonSerialized]
			public Texture2D BannerInfoTexture;
		}

		public class Banner{
			public int id;
			public string bannerImg = string.Empty;

			/// <summary>
			/// Starts at None (-1), so a banner whose link type is never set reads as None through
			/// LinkType.
			/// </summary>
			public int linkType = (int)LinkTypeIndex.None;

			public LinkTypeIndex LinkType {get {return (LinkTypeIndex)linkType;}}

			public enum LinkTypeIndex {
				None = -1,
				GachaChara = 0,
				GachaWeapon = 1,
				Item = 2,
				EventQuest = 3,
				Portal = 4,
				News = 5,
				Shop = 6	//魔晶石ショップ
			}

			/// <summary>
			/// "abc" becomes "Area/Banner/abc.png", and an empty name gives "Area/Banner/.png".
			/// </summary>
			public static string GetImagePath(string bannerImg)
			{
				return string.Format("Area/Banner/{0}.png", bannerImg);
			}

			public string GetImagePath()
			{
				return GetImagePath(bannerImg);
			}
		}
	}

	public class AreaClear{
		public string areaTalkEventName;	//エリアクリア後のフレーバーを取得
		public CardModel.Param card;		//エリアの最終クリア後の報酬カード
	}

	public Param result = new Param();

}
