/*
 * Event location data: Param extends a location with limit-time text and two image names, and
 * turns those names into asset paths. Each instance getter passes its own field to the matching
 * static method, which defers to AreaModel.GetEventImageAssetPath. That way, callers holding only
 * a name get the same path.
 */
using System;

public class LocationEventModel
{
	[Serializable]
	public class Param : global::LocationModel.Param
	{
		public string limitTimeInfo = string.Empty;

		public string advertiseImg = string.Empty;

		public string bannerImg = string.Empty;

		public string GetBannerImgPath()
		{
			return global::LocationEventModel.Param.GetBannerImgPath(this.bannerImg);
		}

		public static string GetBannerImgPath(string bannerImg)
		{
			return global::AreaModel.GetEventImageAssetPath(bannerImg);
		}

		public string GetAdvertiseImgPath()
		{
			return global::LocationEventModel.Param.GetAdvertiseImgPath(this.advertiseImg);
		}

		public static string GetAdvertiseImgPath(string advertiseImg)
		{
			return global::AreaModel.GetEventImageAssetPath(advertiseImg);
		}

		public static string GetAdvertiseNotFoundImgPath()
		{
			return global::LocationEventModel.Param.GetAdvertiseImgPath("a_eqbanner_noevent");
		}
	}

	public global::LocationEventModel.Param result = new global::LocationEventModel.Param();
}
