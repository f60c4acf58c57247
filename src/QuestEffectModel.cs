/// <summary>
/// Response with stamina, gold and drop ratios plus begin and end dates.
/// </summary>
public class QuestEffectModel : BaseModel
{
	public class Param
	{
		public float required_stamina_ratio;
		public float won_gold_ratio;
		public float drop_item_ratio;
		public string begin_date;
		public string end_date;
	}

	public Param result;
}
