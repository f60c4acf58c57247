/*
 * Send parameter naming one unit for a co-op deck update; SetUeid copies a unit's ueId.
 */
using UnityEngine;

public class CoopUpdateDeckSendParam{
	// ユニットユニークID(-1は削除)
	public string ueid = (-1).ToString();

	public void SetUeid(UnitModel.Param handUnit)
	{
		ueid = handUnit.ueId;
	}
}
