/*
 * Serial list response: each serial has an id, a name and an end date given as a nested object
 * with date and timezone fields.
 */
using System.Collections.Generic;

public class SerialListModel : BaseModel
{
	public Param result = new Param();
	public static string URL = "ajax/serial/list";
	public class Param
	{
		public List<Serial> serials = new List<Serial>();
	}
	public class Serial
	{
		public int id;
		public string name;
		public EndDate endDate;
	}
	
	public class EndDate
	{
		public string date;
		public int timezone_type;
		public string timezone;
	}
}
