/*
 * The common save data (GlobalDataManager.CommonSaveData) as an entry of the local cache, saved
 * by UI_Area with GlobalDataManager.SaveCache<LocalCommonSaveData>(URL). URL is the entry's key
 * on the device, not a server address.
 */
public class LocalCommonSaveData : BaseModel
{
	public static string URL = "local/commonsavedata";

	public GlobalDataManager.CommonSaveData result = new GlobalDataManager.CommonSaveData();
}
