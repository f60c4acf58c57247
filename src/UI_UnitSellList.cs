using UnityEngine;

public class UI_UnitSellList : UI_UnitSelectList
{
	[SerializeField]
	protected UILabel m_LabelTotalPrice;
}
