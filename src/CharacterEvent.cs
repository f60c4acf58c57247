/// <summary>
/// A card's character (talk) events. Status holds the values of a card's talkEventName*Status:
/// a locked event is unreleased, an opened one is released (ready to be talked); they are the
/// values of CardModel.Param.TalkEventStatus.
/// </summary>
public static class CharacterEvent
{
	public static class Status
	{
		public const int UnReleased = (int)CardModel.Param.TalkEventStatus.Lock;
		public const int Released = (int)CardModel.Param.TalkEventStatus.Open;
	}
}
