/*
 * Response holding AssetModel entries keyed by string, alongside BaseModel's shared fields; as the
 * answer of URL, the list of the server's asset bundles (name and version).
 */
using System.Collections.Generic;

public class AssetsModel : BaseModel
{
	public static string URL = "ajax/asset/list";

	// サーバーのアセットバンドル一覧 (名前と版数)
	public List<AssetVersionInfo> assetBundleList = new List<AssetVersionInfo>();

	public Dictionary<string, AssetModel> results = new Dictionary<string, AssetModel>();
}
