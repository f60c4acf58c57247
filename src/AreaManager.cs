using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the area screen's assets: UpdateAssetsModel loads the icon pictures of the current area's
/// locations and hands them over as one AssetsModel keyed by path.
/// </summary>
public class AreaManager : Singleton<AreaManager>
{
	public IEnumerator UpdateAssetsModel(Action<AssetsModel> onComplete)
	{
		AssetsModel assets = new AssetsModel();
		AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;
		List<string> paths = new List<string>();
		if (area != null && area.questList != null && area.questList.locations != null)
		{
			foreach (LocationModel.Param location in area.questList.locations)
			{
				if (string.IsNullOrEmpty(location.iconName))
				{
					continue;
				}
				string path = AreaModel.GetImageIconPath(area.areaId, location.iconName);
				if (!paths.Contains(path))
				{
					paths.Add(path);
				}
			}
		}
		if (paths.Count > 0)
		{
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, loaded =>
			{
				if (loaded != null)
				{
					assets = loaded;
				}
			}));
		}
		if (onComplete != null)
		{
			onComplete(assets);
		}
	}
}
