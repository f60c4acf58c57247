// The action editor: the ActionEditor scene booted as the developer plays it brings up Common,
// spawns the test enemy of 100 HP and loads the placement object and effect data.
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ActionEditorTests
{
	[Fact]
	public void TheActionEditorSceneSpawnsATestEnemyAndLoadsTheActionData()
	{
		using (GameWorld game = new GameWorld(false))
		{
			Host.Boot(SceneManager.Scene.ActionEditor);
			Assert.True(game.Until(() => game.Find<Monster>() != null && EffectManager.I.IsReady && GlobalDataManager.I.placementObjectDatas != null, 20));
			Assert.Equal(SceneManager.Scene.ActionEditor, SceneManager.CurrentScene);
			Assert.Null(game.Find<OutGameManager>());
			Monster enemy = game.Find<Monster>();
			Assert.Equal(100, enemy.Hp);
			Assert.Equal(100, enemy.MaxHp);
			// it stands on the editor's floor
			Engine.Run(60);
			Assert.Equal(100, enemy.Hp);
			Assert.Equal(0f, enemy.transform.position.y, 3);
		}
	}
}
