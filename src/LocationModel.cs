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

		public Vector2 Pos
		{
			get
			{
				return new Vector2(this.posX, this.posY);
			}
			set
			{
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
			return this.secretFlag != 0;
		}

		public bool IsEventBgImage()
		{
			return this.bgImg.Contains("a_bg_eq");
		}
	}

	public global::LocationModel.Param result = new global::LocationModel.Param();
}
