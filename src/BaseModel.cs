/*
 * Base for every server response: holds the error code, tutorial step and asset versions, and
 * Apply pushes the last two into GlobalDataManager after a response is read.
 */
using System.Collections.Generic;

public class BaseModel
{
	public int error;
	/// <summary>
	/// -1 means no tutorial step was sent; Apply only writes values of 0 or above.
	/// </summary>
	public int tutorial = -1;

	/// <summary>
	/// アセットのバージョンを公開します。
	/// </summary>
	public List<AssetVersionInfo> assetVersion;

	public App.Network.Error Error
	{
		get { return (App.Network.Error)error; }
		set { error = (int)value; }
	}

	public void Apply()
	{
		if (tutorial >= 0)
		{
			Singleton<GlobalDataManager>.I.m_Tutorial.step = tutorial;
		}

		// アセットのバージョンを反映（nullの可能性もある）
		if (assetVersion != null)
		{
			Singleton<GlobalDataManager>.I.m_AssetVersionInfos = assetVersion;
		}
	}

	/// <summary>
	/// アセット情報のバージョン。
	/// </summary>
	[System.Serializable]
	public class AssetVersionInfo
	{
		/// <summary>
		/// アセットのバージョン。
		/// </summary>
		public int version;

		/// <summary>
		/// アセットの名前。
		/// </summary>
		public string name = string.Empty;
	}
}
