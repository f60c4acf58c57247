/*
 * One world, and the answer to the area list of a world (AreaListSendParam.wid): the world with
 * its areas.
 */
using System.Collections.Generic;

public class WorldModel : BaseModel
{
	public static string URL = "ajax/area/list";

	[System.Serializable]
	public class Param
	{
		public int id;
		public int worldId;
		public string name = string.Empty;
		public List<AreaModel.Param> areas = new List<AreaModel.Param>();
	}

	public Param result = new Param();
}
