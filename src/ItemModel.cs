/*
 * Item record plus static builders that turn an item number into image, large-image and prefab
 * paths; Param's instance methods pass their own iId to these builders.
 */
using System;


public class ItemModel : BaseModel
{
	public static string GetImagePath(int iId)
	{
		// D6 zero-pads to at least six digits, so iId 42 gives Item/Images/item_000042.png, and
		// longer ids print in full.
		return string.Format("Item/Images/item_{0:D6}.png", iId);
	}

	public static string GetLargeImagePath(int iId)
	{
		return string.Format("Item/Images/item_{0:D6}_l.png", iId);
	}

	public static string GetModelPath(int iId)
	{
		return string.Format("Item/Prefabs/item_{0:D6}.prefab", iId);
	}

	public Param result;

	[Serializable]
	public class Param
	{
		public int iId;
		public int rar;
		public int num;
		public int price;
		public string name = string.Empty;
		public string text = string.Empty;
		/// <summary>
		/// Read-only alias with no field of its own; it always returns text.
		/// </summary>
		public string desc { get { return text; } }

		public string GetImagePath()
		{
			return ItemModel.GetImagePath(iId);
		}

		public string GetLargeImagePath()
		{
			return ItemModel.GetLargeImagePath(iId);
		}

		public string GetModelPath()
		{
			return ItemModel.GetModelPath(iId);
		}
	}
}
