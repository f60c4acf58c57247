/*
 * One loaded asset, as ResourceManager hands it (LoadAsync of one path) and AssetsModel.results
 * holds it: the asset itself, or the asset bundle it comes in (its assets loaded from it by
 * path), with BaseModel's error code; isDone once the loader is through with it. The nested
 * classes build the asset paths of the kinds of asset that the game loads by id or name.
 */
using UnityEngine;

public class AssetModel : BaseModel
{
	/// <summary>
	/// The loaded asset (null when it comes in a bundle and was not loaded from it yet).
	/// </summary>
	public Object asset;

	/// <summary>
	/// The asset bundle the asset comes in (null when it was loaded without one).
	/// </summary>
	public AssetBundle assetBundle;

	/// <summary>
	/// Set by the loader when the load has finished, well or not.
	/// </summary>
	public bool isDone;

	/// <summary>
	/// Unloads the asset bundle (with the assets loaded from it when unloadAllLoadedObjects).
	/// </summary>
	public void UnloadAssetBundle(bool unloadAllLoadedObjects)
	{
		if (assetBundle != null)
		{
			assetBundle.Unload(unloadAllLoadedObjects);
			assetBundle = null;
		}
	}

	/// <summary>
	/// Soul board parts by name: "SoulBoard/Prefabs/AtkGem.prefab".
	/// </summary>
	public static class SoulBoard
	{
		public static string GetAssetPath(string name)
		{
			return string.Format("SoulBoard/Prefabs/{0}.prefab", name);
		}
	}

	/// <summary>
	/// Map chips by their 8-digit number, grouped by its first four digits:
	/// chip 90000001 is "MapChip/9000/Prefabs/mdl_bg_90000001.prefab".
	/// </summary>
	public static class MapChip
	{
		public static string GetPrefabAssetPath(int chipNo)
		{
			return string.Format("MapChip/{0}/Prefabs/mdl_bg_{1:D8}.prefab", chipNo / 10000, chipNo);
		}

		public static string GetAttributeTextureAssetPath(int chipNo)
		{
			return string.Format("MapChip/{0}/Textures/attr_{1:D8}.png", chipNo / 10000, chipNo);
		}

		public static string GetMiniMapTextureAssetPath(int chipNo)
		{
			return string.Format("MapChip/{0}/Textures/minimap_{1:D8}.png", chipNo / 10000, chipNo);
		}

		public static string GetMiniMapLineTextureAssetPath(int chipNo)
		{
			return string.Format("MapChip/{0}/Textures/minimapline_{1:D8}.png", chipNo / 10000, chipNo);
		}

		/// <summary>
		/// What the chips of a group share (chipNo / 10000): "MapChip/9000/Common".
		/// </summary>
		public static string GetCommonAssetPath(int group)
		{
			return string.Format("MapChip/{0}/Common", group);
		}
	}

	/// <summary>
	/// Binary master data by name: "Data/Effect.bytes".
	/// </summary>
	public static class Data
	{
		public static string GetBytesAssetPath(string name)
		{
			return string.Format("Data/{0}.bytes", name);
		}
	}

	/// <summary>
	/// Effects by id: "Effect/eff_0255.prefab"; with asset bundles they all come in the bundle
	/// "Effect".
	/// </summary>
	public static class Effect
	{
		public static string GetAssetPath(int id)
		{
			return string.Format("Effect/eff_{0:D4}.prefab", id);
		}

		public static string GetUnionAssetPath()
		{
			return "Effect";
		}
	}

	/// <summary>
	/// Map chip layouts (text) by map chip id: "FieldTable/00001234.txt".
	/// </summary>
	public static class FieldTable
	{
		public static string GetAssetPath(int mapChipId)
		{
			return string.Format("FieldTable/{0:D8}.txt", mapChipId);
		}
	}

	/// <summary>
	/// Stage data (StageData assets) by map id: "StageData/00001234.asset".
	/// </summary>
	public static class StageData
	{
		public static string GetAssetPath(int mapId)
		{
			return string.Format("StageData/{0:D8}.asset", mapId);
		}
	}

	/// <summary>
	/// Placement objects by their 8-digit id: "PlacementObject/Prefabs/obj_00010002.prefab".
	/// </summary>
	public static class PlacementObject
	{
		public static string GetPrefabAssetPath(int id)
		{
			return string.Format("PlacementObject/Prefabs/obj_{0:D8}.prefab", id);
		}
	}

	/// <summary>
	/// Lists of asset paths (text, one path a line).
	/// </summary>
	public static class List
	{
		public static class BulkDownload
		{
			/// <summary>
			/// The assets to download at start-up: "List/BulkDownload/Startup.txt".
			/// </summary>
			public static string GetStartupAssetPath()
			{
				return "List/BulkDownload/Startup.txt";
			}
		}
	}
}
