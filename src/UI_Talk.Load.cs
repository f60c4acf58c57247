/*
 * Gathers the asset paths of all given talk commands, skipping commands that name none, and loads
 * them with one request to ResourceManager. A failed load asks whether to retry, which resends the
 * same paths, or leaves for the fatal scene. On success the results are kept for Load, which
 * answers null for a path not among them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;


public partial class UI_Talk : MonoBehaviour
{
    private void LoadAsync(List<CommandBase> commands, System.Action onComplete)
    {
        List<string> paths = new List<string>();
        foreach (var command in commands)
        {
            List<string> commandPaths = command.GetAssetPaths();
            if (commandPaths == null || commandPaths.Count <= 0)
            {
                continue;
            }
            paths.AddRange(commandPaths);
        }
        LoadAsync(paths, onComplete);
    }

	private void LoadAsync(List<string> paths, Action onComplete)
	{
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assets) =>
		{
			if (assets.Error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						LoadAsync(paths, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			// Replaces the earlier results, so Load finds only the assets of this batch.
			m_Resource = assets.results;

			if (onComplete != null)
			{
				onComplete();
			}
		}, true, false);
	}
	
	private UnityEngine.Object Load(string path)
	{
		if (!m_Resource.ContainsKey(path))
		{
			return null;
		}

		return m_Resource[path].asset;
	}
}
