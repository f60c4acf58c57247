using UnityEngine;

/// <summary>
/// Sits in the scene that was booted: names it as the start scene (m_StartScene, OutGame in
/// normal play) and brings up Common, whose SceneManager.Start then loads the start scene.
/// </summary>
public class BootSceneChecker : MonoBehaviour
{
	// The scene that was booted; SceneManager.Start loads it.
	public static SceneManager.Scene m_StartScene = SceneManager.Scene.OutGame;

	// The scene this checker sits in.
	[SerializeField]
	SceneManager.Scene m_BootScene = SceneManager.Scene.OutGame;

	void Awake()
	{
		// Common is already up (this scene was loaded by SceneManager): nothing to do.
		if (SceneManager.IsValid())
		{
			return;
		}
		m_StartScene = m_BootScene;
		Application.LoadLevel(SceneManager.Scene.Common.ToString());
	}
}
