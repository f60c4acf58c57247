/// <summary>
/// Request body for a pull: the gacha id plus nowCrystal.
/// </summary>
public class GachaExeSendParam
{
	public int id;

	public int nowCrystal;
}
