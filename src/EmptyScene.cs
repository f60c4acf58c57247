/*
 * Runs as a coroutine in an intermediate scene. It frees unused assets, waits three frames and,
 * when the static IsClearCache flag is set, clears the asset cache once. It then sets Title as the
 * default out-game scene and switches to the Common scene.
 */
using UnityEngine;
using System.Collections;

public class EmptyScene : MonoBehaviour {

    // 次のシーンに進むまで軽く待つ
    private IEnumerator Start()
    {
        // 不要なアセットを解放する
        Resources.UnloadUnusedAssets();

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

		// Cache clear.
		if (IsClearCache)
		{
			// The flag is reset before clearing, so each time it is set it triggers one clear.
			IsClearCache = false;
			
			// Waits frame by frame until caching is enabled before clearing.
			while (!Caching.enabled)
			{
				yield return new WaitForEndOfFrame();
			}
			Caching.CleanCache();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
		}

        OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
        SceneManager.ChangeScene(SceneManager.Scene.Common);
    }

	/** キャッシュクリアするかどうか. */
	public static bool IsClearCache
	{
		get;
		set;
	}
}
