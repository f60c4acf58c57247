/*
 * One map location: id, name, position, a link to the previous location, background and icon
 * names, and int flags, plus completion and asset bundle info kept only in memory. Helpers turn
 * bgImg into image and prefab paths and turn the flags into bools.
 */
using System;
using UnityEngine;

public class LocationModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public int locationId;

		public string name = string.Empty;

		public float posX;

		public float posY;

		public int prevLocationId;

		public string bgImg = string.Empty;

		public string iconName = string.Empty;

		public int secretFlag;

		public int lockBpLv;

		public string lockBpName;

		public int isolateFlag;		// ルートから離れた (孤立した) ロケーションか

		[NonSerialized]
		public bool completeFlag;		// 全クエスト完了 (クエスト一覧を受けたときに立てる)

		[NonSerialized]
		public BaseModel.AssetVersionInfo AssetBundle;	// このロケーションのアセットバンドル (location_<id>)

		/// <summary>
		/// 背景画像 (読み込み済みのとき; まだなら null)
		/// </summary>
		public UnityEngine.Object BackgroundImage
		{
			get
			{
				// Loads through ResourceManager on every get; a bgImg of forest gives
				// Location/forest.png.
				return Singleton<ResourceManager>.I.Load(this.GetImageAssetPath());
			}
		}

		public Vector2 Pos
		{
			get
			{
				return new Vector2(this.posX, this.posY);
			}
			set
			{
				// The casts truncate toward zero before storing, so (3.9, -1.5) saves 3 and -1.
				this.posX = (int)value.x;
				this.posY = (int)value.y;
			}
		}

		public string GetImageAssetPath()
		{
			return string.Format("Location/{0}.png", this.bgImg);
		}

		public string GetPrefabAssetPath()
		{
			return string.Format("Location/Prefab/{0}.prefab", this.bgImg);
		}

		public bool IsSecret()
		{
			// Any nonzero value, not just 1, counts as set; the same rule holds for IsIsolated.
			return this.secretFlag != 0;
		}

		public bool IsIsolated()
		{
			return this.isolateFlag != 0;
		}

		public void SetCompleteFlag(bool flag)
		{
			this.completeFlag = flag;
		}

		public bool IsEventBgImage()
		{
			// A substring test, so any bgImg that contains this text anywhere counts; the default
			// empty bgImg gives false.
			return this.bgImg.Contains("a_bg_eq");
		}
	}

	public global::LocationModel.Param result = new global::LocationModel.Param();
}
