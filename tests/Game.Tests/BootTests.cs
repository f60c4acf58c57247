// Boot, scene switch, OutGame start-up, screen change, soft reset and cache clear, start-up
// download: the game as the example boots it, with the server stand-in answering.
using System.Linq;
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
			Assert.NotNull(GameObject.Find("Common"));
			Assert.True(MessageManager.I.IsReady());
			Assert.True(EffectManager.I.IsReady);
			Assert.NotNull(OutGameManager.I.Menu);
			Assert.Equal(OutGameManager.Scene.Title, OutGameManager.I.GetCurrentScene());
			Assert.NotNull(game.Find<UI_Title>());
			Assert.Null(game.Find<UI_Inn>());
		}
	}

	[Fact]
	public void ChangingTheTopSceneReplacesTheSceneAndOutGameComesBackAtItsDefaultScreen()
	{
		using (GameWorld game = new GameWorld())
		{
			// Switching to the action editor unloads OutGame.
			SceneManager.ChangeScene(SceneManager.Scene.ActionEditor);
			Assert.True(game.Until(() => game.Find<ActionEditor>() != null));
			Assert.Null(GameObject.Find("OutGame"));
			// OldScene keeps the scene that was switched away from.
			Assert.Equal(SceneManager.Scene.OutGame, SceneManager.OldScene);
			Assert.Equal(SceneManager.Scene.ActionEditor, SceneManager.CurrentScene);

			// the old title stays under Common's UI, as nothing closed it
			UI_Title title = game.Find<UI_Title>();
			SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
			// Any title other than the old one shows that OutGame came back and built a fresh
			// title screen.
			Assert.True(game.Until(() => Object.FindObjectsOfType<UI_Title>().Any(t => t != title)));
			Assert.Null(GameObject.Find("ActionEditor"));
			Assert.Equal(SceneManager.Scene.OutGame, SceneManager.CurrentScene);
		}
	}

	[Fact]
	public void AnotherOutGameScreenReplacesTheTitle()
	{
		using (GameWorld game = new GameWorld(false))
		{
			// RegisteredDevice saves a fresh token before BootToTitle runs, so the title signs in
			// with it.
			game.RegisteredDevice();
			game.BootToTitle();
			// A positive player id means the sign-in has finished.
			Assert.True(game.Until(() => GlobalDataManager.I.m_Player.info.id > 0), "signed in");
			UI_Title title = game.Find<UI_Title>();
			OutGameManager.I.ChangeScene(OutGameManager.Scene.World);
			Assert.True(game.Until(() => game.Find<UI_World>() != null));
			Assert.Equal(OutGameManager.Scene.World, OutGameManager.I.GetCurrentScene());
			// Unity's == reports a destroyed object as null while the reference itself stays set,
			// so Assert.Null would not see the removal.
			Assert.True(title == null);
		}
	}

	[Fact]
	public void CacheClearOnTheTitleGoesThroughTheEmptySceneBackToTheTitle()
	{
		using (GameWorld game = new GameWorld())
		{
			UI_Title title = game.Find<UI_Title>();
			game.Tap("Button Cache Clear", "UI_Title.OnClick");
			game.Tap("Button (Yes) Dialog", "UI_Common.OnClick");
			bool empty = false;
			// |= latches the empty scene once it has been seen, because the title replaces it; the
			// wait ends only when the empty scene was seen and a title is present again.
			Assert.True(game.Until(() => (empty |= game.Find<EmptyScene>() != null) && game.Find<UI_Title>() != null));
			Assert.True(title == null);
			// The clear-cache flag is reset by the time the title is back.
			Assert.False(EmptyScene.IsClearCache);
			Assert.Equal(OutGameManager.Scene.Title, OutGameManager.I.GetCurrentScene());
		}
	}

	[Fact]
	public void TheStartupDownloadLoadsItsListAndGoesOn()
	{
		using (GameWorld game = new GameWorld())
		{
			// A start-up list of two entries, one per line.
			game.AddResource("List/BulkDownload/Startup.txt", "Data/Effect.bytes\nData/TownMaster.json\n");
			OutGameManager.I.ChangeScene(OutGameManager.Scene.StartupDownload);
			// The test first waits for the download screen to be entered, then for it to be left.
			Assert.True(game.Until(() => OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.StartupDownload));
			Assert.True(game.Until(() => OutGameManager.I.GetCurrentScene() != OutGameManager.Scene.StartupDownload));
			// Data/Effect.bytes is loaded already (EffectManager) and is not loaded again
			Assert.Equal(1, NetworkManager.I.requestCompleteNum);
			// The download then hands on to the Dream screen.
			Assert.Equal(OutGameManager.Scene.Dream, OutGameManager.I.GetCurrentScene());
		}
	}
}
