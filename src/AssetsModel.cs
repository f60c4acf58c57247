/*
 * Response holding AssetModel entries keyed by string, alongside BaseModel's shared fields.
 */
using System.Collections.Generic;

public class AssetsModel : BaseModel
{
	public Dictionary<string, AssetModel> results = new Dictionary<string, AssetModel>();
}
