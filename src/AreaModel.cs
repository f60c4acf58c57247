/*
 * One area of a world: its id, name and state as the area list sends them, the local event icon
 * placement (AreaTable), and the quest list the area screen loads into it. The static helpers give
 * the asset paths of an area's location icons and of event pictures.
 */
using System;

public class AreaModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int areaId;
		public string name = string.Empty;
		public int areaStatus;		// Status
		public int eventIconPosX;
		public int eventIconPosY;
		public string eventIconName = string.Empty;
		public QuestListModel.Param questList = new QuestListModel.Param();

		public Status AreaStatus
		{
			get { return (Status)areaStatus; }
		}

		public enum Status
		{
			Lock = 0,		// 未解放
			Open = 1,		// 挑戦中
			Cleared = 2,	// 全クエストクリア
		}
	}

	public static string GetImageIconPath(int areaId, string iconName)
	{
		return string.Format("Area/{0:D3}/{1}.png", areaId, iconName);
	}

	public static string GetEventImageAssetPath(string imageName)
	{
		return string.Format("Area/Event/{0}.png", imageName);
	}
}
