/*
 * The soul board's "open with crystals" button: the button itself and the label of the crystals
 * it costs, which UI_UnitEnhanceDetail sets, places and enables.
 */
using UnityEngine;

public class CrystalUseButton : MonoBehaviour
{
	[SerializeField]
	public UIButton button;
	[SerializeField]
	public UILabel num;
}
