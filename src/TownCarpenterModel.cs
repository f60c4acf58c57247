/// <summary>
/// City carpenter add: sends current carpenter and crystal counts and returns the new counts.
/// </summary>
public class TownCarpenterModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public int carpenterNum;
		public int crystal;
		public int crystalForCarpenter;
	}

	public class RequestAddCarpenter
	{
		public int nowCarpenterNum;
		public int nowCrystal;
		public static string path = "ajax/city/carpenter";
	}
}
