using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cache asset (Resources "AssetCache") that loads sets of asset paths for their owners: Add
/// registers an owner's paths, Emit starts loading them one after another through the
/// ResourceManager, IsLoading tells whether some are still coming, GetAssets gives what has come
/// so far, and an entry's loader tells which paths are in (IsCached).
/// </summary>
public class AssetCache : ScriptableObject
{
	public class Data
	{
		public Object owner;

		public List<string> paths = new List<string>();

		public Loader assetsLoader = new Loader();
	}

	public class Loader
	{
		public AssetsModel assets = null;

		public int requested = 0;

		public bool IsCached(string path)
		{
			return assets != null && assets.results.ContainsKey(path);
		}

		public bool IsLoading
		{
			get { return assets != null && assets.results.Count < requested; }
		}
	}

	List<Data> m_Entries = new List<Data>();

	public Data Add(Object owner, List<string> paths)
	{
		Data entry = Find(owner);
		if (entry == null)
		{
			entry = new Data();
			entry.owner = owner;
			m_Entries.Add(entry);
		}
		foreach (string path in paths)
		{
			if (!entry.paths.Contains(path))
			{
				entry.paths.Add(path);
			}
		}
		return entry;
	}

	public void Emit(Object owner)
	{
		Data entry = Find(owner);
		if (entry == null)
		{
			return;
		}
		Loader loader = entry.assetsLoader;
		loader.assets = new AssetsModel();
		loader.requested = entry.paths.Count;
		foreach (string path in entry.paths)
		{
			string requestPath = path;
			Singleton<ResourceManager>.I.LoadAsyncRequest(requestPath, owner, asset =>
			{
				loader.assets.results[requestPath] = asset;
			});
		}
	}

	public bool IsLoading(Object owner)
	{
		Data entry = Find(owner);
		return entry != null && entry.assetsLoader.IsLoading;
	}

	public AssetsModel GetAssets(Object owner)
	{
		Data entry = Find(owner);
		return entry != null ? entry.assetsLoader.assets : null;
	}

	Data Find(Object owner)
	{
		return m_Entries.Find(entry => entry.owner == owner);
	}
}
