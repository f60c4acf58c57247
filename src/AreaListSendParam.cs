/*
 * Request body of the area list: the world's id.
 */
public class AreaListSendParam
{
	public int wid;		// WorldID
}
