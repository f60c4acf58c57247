/*
 * Event list response from a fixed quest path. It pairs location events with quests, and both
 * lists start empty.
 */
using System;
using System.Collections.Generic;

public class QuestEventListModel : BaseModel
{
	public static string URL = "ajax/quest/eventlist";

	[Serializable]
	public class Param
	{
		public List<LocationEventModel.Param> events = new List<LocationEventModel.Param>();
		public List<QuestModel.Param> quests = new List<QuestModel.Param>();
	}

	public Param result = new Param();
}
