/*
 * Result of a gacha pull: crystal and present counts, the units, cards and weapons received,
 * present items, the order list, and which gacha was drawn. It also holds the asset paths for the
 * replacement result picture and text.
 */
using System;
using System.Collections.Generic;

public class GachaExeModel : global::BaseModel
{
	public class PresentItem
	{
		public int iId;

		public string name;

		public int rar;

		public int price;

		public string text;

		public int tt;		// 数 (text が数でないとき)
	}

	public class OrderItem
	{
		public int cId;

		public int iId;

		public int stars;	// レアリティ (星の数)
	}

	/// <summary>
	/// 引いたガチャ: グループ (ggId) と結果画面の種類 (wave, 0 は通常)
	/// </summary>
	public class GachaData
	{
		public int ggId;

		public int wave;
	}

	[Serializable]
	public class Param
	{
		public int crystal;

		public int presentNum;

		public List<global::UnitModel.Param> units = new List<global::UnitModel.Param>();

		public List<global::CardModel.Param> userCards = new List<global::CardModel.Param>();

		public List<global::WeaponModel.Param> userWeapons = new List<global::WeaponModel.Param>();

		public List<global::GachaExeModel.PresentItem> presentItems = new List<global::GachaExeModel.PresentItem>();

		public List<global::GachaExeModel.OrderItem> order = new List<global::GachaExeModel.OrderItem>();

		public global::GachaExeModel.GachaData gd = new global::GachaExeModel.GachaData();

		public bool isGachaCharaDownloaded;	// 引いたキャラを予めダウンロード済みか
	}

	public static string URL = "ajax/gacha/exe";

	// 結果画面の差し替え画像とテキスト (__VALUE1__: wave, __VALUE2__: 地域コード)
	public static string gachaCharaResultPictPath = "Gacha/CharaResult/Textures/result___VALUE1_____VALUE2__.png";

	public static string gachaCharaResultTextPath = "Gacha/CharaResult/Texts/result___VALUE1__.asset";

	// キャラ以外に貰ったアイテムを知らせるか (ggId で絞る)
	public static bool GET_ITEM_ETC_POP = true;

	public global::GachaExeModel.Param result = new global::GachaExeModel.Param();
}
