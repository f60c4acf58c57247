/// <summary>
/// Serial code input: the request sends id and code, and the response returns a message string.
/// </summary>
public class SerialInputModel : BaseModel
{
	public Param result = new Param();
	public class Param
	{
		public string message;
	}
	
	public class Request
	{
		public int id;
		public string code;
		public static string URL = "ajax/serial/input";
	}
}
