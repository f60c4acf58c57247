/*
 * City greet and talk-event-end calls: each sends a card ucId to its own path. The response has
 * the card and achievements list.
 */
using System.Collections.Generic;

public class TownCitizenGreetModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public CardModel.Param card;
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}

	public class RequestGreet
	{
		public string ucId;
		public static string path = "ajax/city/greet";
	}

	public class RequestTalkEventEnd
	{
		public string ucId;
		public static string path = "ajax/city/endtalkevent";
	}
}
