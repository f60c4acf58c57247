/*
 * Answer listing the worlds (without their areas).
 */
using System.Collections.Generic;

public class WorldListModel : BaseModel
{
	public static string URL = "ajax/world/list";

	[System.Serializable]
	public class Param
	{
		public List<WorldModel.Param> worlds = new List<WorldModel.Param>();
	}

	public Param result = new Param();
}
