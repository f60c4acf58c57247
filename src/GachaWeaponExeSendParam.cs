/// <summary>
/// Request body for a weapon pull: gId plus nowCrystal.
/// </summary>
public class GachaWeaponExeSendParam
{
	public int gId;

	public int nowCrystal;
}
