// Job 1 (boot) and job 3 (the OutGame start-up): the booted game brings up Common, OutGame and the title.
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BootTests
{
	[Fact]
	public void TheGameBootsThroughCommonAndOutGameToTheTitle()
	{
		using (GameWorld game = new GameWorld())
		{
			Assert.Equal(SceneManager.Scene.OutGame, SceneManager.CurrentScene);
			Assert.True(MessageManager.I.IsReady());
			Assert.NotNull(game.Find<UI_Title>());
		}
	}
}
