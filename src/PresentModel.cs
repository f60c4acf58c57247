/*
 * Describes one present from the server, keeping type as an int and id and val as strings. Typed
 * properties parse these fields on each read. val may be a single number or a comma-separated
 * pair. For items the pair is item ID then count, for cards and weapons the first part is the
 * master ID, the weapon's second part is its level, and the building's second part is a model ID.
 * Parse failures fall back to -1, an empty string, or a count of 1.
 */
using System;

public class PresentModel : BaseModel
{
	/// <summary>プレゼントのデータ</summary>
	public class Param
	{
		/// <summary>プレゼント内容 タイプ</summary>
		public enum TypeIndex
		{
			Card = 1, //!< カード
			Gold, //!< 所持金
			Eather, //!< 魔晶
			Mate, //!< なかま度
			Crystal, //!< クリスタル
			Weapon, //!< 真装備
			Building, //!< 建物
			Item, //!< アイテム
			Soul, //!< 魂
		}

		public int type;    //!< プレゼント内容 タイプ
		public string id = 0.ToString();      //!< プレゼントID
		public string name = string.Empty;    //!< 受け取り画面での文言
		public string comment = string.Empty; //!< 受け取りできなかった際の文言
		public string timeInfo = string.Empty; //!< 有効期限（現時点未使用）
		public string val = 0.ToString();                   //!< 金額、数量、ID等、値それぞれ

		/// <summary>プレゼントのIDプロパティ 数値で扱いたいとき用</summary>
		public ulong Id {
			get {
				// ulong.Parse throws on a non-numeric id; the default "0" gives 0.
				return ulong.Parse (id);
			}
			set {
				id = value.ToString ();
			}
		}

		/// <summary>プレゼンの種類のプロパティ</summary>
		public TypeIndex PresentType {
			get {
				return (TypeIndex)type;
			}
			set {
				type = (int)value;
			}
		}

		// 所持数
		public int Num {
			get {
				// val が複数の値を持つ場合は、数値を返す
				switch (PresentType) {
				case TypeIndex.Item:
					{
						// Example: val "5,3" gives 3, while "5" has no second part and falls
						// through to the count of 1.
						var splitValue = val.Split (',');
						int num = 0;
						if (splitValue.Length > 1 && int.TryParse (splitValue [1], out num)) {
							return num;
						}
						break;
					}
				case TypeIndex.Card:
				case TypeIndex.Weapon:
				case TypeIndex.Building:
					// Cards, weapons and buildings always count as 1.
					break;
				default:
					// 数値ならそのまま取得
					int localNum = 0;
					// Example: Gold with val "500" gives 500; a non-numeric val gives 1.
					if (int.TryParse (val, out localNum)) {
						return localNum;
					}
					break;
				}
				return 1;
			}
		}
		// mst.Card ID
		public int cId {
			get {
				switch (this.PresentType) {
				case TypeIndex.Card:
					{
						var splitValue = val.Split (',');
						int num = 0;
						// Example: val "12,1" gives 12. Any other type, or an unparsable first
						// part, gives -1.
						if (int.TryParse (splitValue [0], out num)) {
							return num;
						}
					}
					break;
				default:
					break;
				}
				return -1;
			}
		}

		// mst.Weapon ID
		public int wId {
			get {
				switch (this.PresentType) {
				case TypeIndex.Weapon:
					{
						var splitValue = val.Split (',');
						int num = 0;
						if (int.TryParse (splitValue [0], out num)) {
							return num;
						}
					}
					break;
				default:
					break;
				}
				return -1;
			}
		}

		// mst.Item ID
		public int iId {
			get {
				switch (this.PresentType) {
				case TypeIndex.Item:
					{
						var splitValue = val.Split (',');
						int num = 0;
						if (int.TryParse (splitValue [0], out num)) {
							return num;
						}
					}
					break;
				default:
					break;
				}
				return -1;
			}
		}

		// 施設 Model ID
		public string buildingModelId {
			get {
				switch (this.PresentType) {
				case TypeIndex.Building:
					{
						var splitValue = val.Split (',');
						// Example: val "3,abc" gives "abc"; without a comma the result is empty.
						if (splitValue.Length > 1) {
							return splitValue [1];
						}
					}
					break;
				default:
					break;
				}
				return string.Empty;
			}
		}

		// レベル (武器のレンジゲージMaxに使用)
		public int Level {
			get {
				switch (this.PresentType) {
				case TypeIndex.Weapon:
					{
						var splitValue = val.Split (',');
						int num = 0;
						// Example: weapon val "200,5" gives level 5; a missing or unparsable
						// second part gives -1.
						if (splitValue.Length > 1 && int.TryParse (splitValue [1], out num)) {
							return num;
						}
					}
					break;
				default:
					break;
				}
				return -1;
			}
		}
	}

	/// <summary>レスポンス内容</summary>
	public Param result = new Param ();
}
