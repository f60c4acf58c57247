/*
 * One stat row of the unit detail's parameter window: the card's base value, the weapon's and the
 * town's additions and the total, each a label that UI_UnitDetailParameterWindow fills.
 */
using UnityEngine;

public class UI_UnitDetailParameterItem : MonoBehaviour
{
	[SerializeField]
	public UILabel baseValue;
	[SerializeField]
	public UILabel weaponValue;
	[SerializeField]
	public UILabel townValue;
	[SerializeField]
	public UILabel totalValue;

	public void InitParam()
	{
		baseValue.text = string.Empty;
		weaponValue.text = string.Empty;
		townValue.text = string.Empty;
		totalValue.text = string.Empty;
	}
}
