/*
 * The player's tutorial step (the client's Tutorual.Step), which every answer to the player
 * carries (BaseModel.tutorial). A player is out of the tutorial (-1, nothing sent) until the dream
 * quest is fetched; from then on the steps follow the game's order: the dream and the first quest
 * (QuestDream), then the name (UpdateUserName, once the first quest is cleared), then the second
 * quest chosen on the area map (LocationSelect, once the name is set), then the soul board
 * (UnitEnhance, once that quest is cleared). The later steps are the inn's, gacha's and town's.
 */
using System.Text.Json.Serialization;

namespace GameServer
{
	public partial class Player
	{
		public const int TutorialNone = -1;
		public const int TutorialQuestDream = 10;
		public const int TutorialUpdateUserName = 20;
		public const int TutorialLocationSelect = 30;
		public const int TutorialUnitEnhance = 80;

		/// <summary>
		/// The tutorial step (TutorialNone: out of the tutorial).
		/// </summary>
		[JsonIgnore] public int tutorial = TutorialNone;

		/// <summary>
		/// Moves the tutorial from the step from to the step to (only when it stands at from).
		/// </summary>
		public void AdvanceTutorial(int from, int to)
		{
			if (tutorial == from)
			{
				tutorial = to;
			}
		}
	}
}
