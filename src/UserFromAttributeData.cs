/// <summary>
/// Holds three strings describing where a user came from, all null until set; printData writes them
/// to the Unity log on one line.
/// </summary>
public class UserFromAttributeData
{
	public string fromCode = null; //最初のユーザーの出自 (storeFrom)
	public string fromParam = null; //ユーザーデータ記載のFrom属性 (partnerFrom)
	public string fromAffiliate = null; //アフィリエイト判定 (storeFromAffiliate)

	public UserFromAttributeData()
	{
	}

	public void printData()
	{
		UnityEngine.Debug.Log("fromCode: " + fromCode
							+ ", fromParam: " + fromParam 
							+ ", fromAffiliate: " + fromAffiliate);
	}
}
