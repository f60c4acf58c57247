// The fatal screen, the common dialogs with their error texts, the news page.
using App.Network;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BootScreenTests
{
	[Fact]
	public void TheFatalScreenSaysSoAndOkGoesBackToTheTitle()
	{
		using (GameWorld game = new GameWorld())
		{
			// The old title is kept to check that a new one is made.
			UI_Title title = game.Find<UI_Title>();
			OutGameManager.I.ChangeScene(OutGameManager.Scene.Fatal);
			Assert.True(game.Until(() => UIManager.I.CommonUI.CurrentDialog.IsEnable()));
			// The doubled backslash makes the expected text hold a literal backslash and n where
			// the dialog breaks its lines.
			Assert.Contains("Fatal Error!\\nreturn to title menu.", Host.Screen());
			game.Tap("Button (OK) Dialog", "UI_Common.OnClick");
			Assert.True(game.Until(() => game.Find<UI_Title>() != null && game.Find<UI_Title>() != title));
			Assert.Equal(OutGameManager.Scene.Title, OutGameManager.I.GetCurrentScene());
		}
	}

	[Fact]
	public void AnErrorDialogShowsTheErrorsTextAndHandsOverTheAnswer()
	{
		using (GameWorld game = new GameWorld())
		{
			Dialog.Result answer = Dialog.Result.None;
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Error.TimeOut, sel => answer = sel);
			Engine.Run(2);
			// The text is the error's message key, then its code as eight decimal digits with
			// leading zeros, then the retry question; a code of 5 would read 00000005.
			Assert.Contains("ERR_TIMEOUT\\n" + ((int)Error.TimeOut).ToString("D8") + "\\n\\nリトライしますか？", Host.Screen());
			// A Yes/No dialog shows the Yes button and no OK button.
			Assert.Contains("m_ButtonYes", Host.Screen());
			Assert.DoesNotContain("m_ButtonOK", Host.Screen());
			game.Tap("Button (No) Dialog", "UI_Common.OnClick");
			Assert.True(game.Until(() => answer != Dialog.Result.None));
			Assert.Equal(Dialog.Result.No, answer);
			Assert.False(UIManager.I.CommonUI.CurrentDialog.IsEnable());
		}
	}

	[Theory]
	[InlineData(Error.DecryptFailed, "ERR_COMUNICATION")]
	[InlineData(Error.DetectHttpError, "ERR_COMUNICATION")]
	[InlineData(Error.ERR_MAINTENANCE, "ERR_MAINTENANCE")]
	[InlineData(Error.ERR_AUTH_FAILED, "ERR_AUTH_FAILED")]
	public void NetworkErrorsMapToTheirMessages(Error error, string message)
	{
		using (GameWorld game = new GameWorld())
		{
			// Decrypt and HTTP failures share one communication message, while the maintenance and
			// auth errors keep their own.
			Assert.Equal(message, UI_Common.GetNetworkErrorMessage(error));
		}
	}

	[Fact]
	public void ASecondDialogAnswersTheFirstWithNo()
	{
		using (GameWorld game = new GameWorld())
		{
			Dialog.Result first = Dialog.Result.None;
			Dialog.Result second = Dialog.Result.None;
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, "first", sel => first = sel);
			// Opening the second dialog answers the first with No, without any tap.
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, "second", sel => second = sel);
			Assert.True(game.Until(() => first != Dialog.Result.None));
			Assert.Equal(Dialog.Result.No, first);
			Assert.True(game.Until(() => Host.Screen().Contains("second")));
			game.Tap("Button (OK) Dialog", "UI_Common.OnClick");
			// OK on the remaining dialog answers Yes.
			Assert.True(game.Until(() => second == Dialog.Result.Yes));
		}
	}

	[Fact]
	public void TheNewsButtonOpensTheNewsPageUntilThePageClosesIt()
	{
		using (GameWorld game = new GameWorld())
		{
			game.Tap("Button (News) CommonMenu", "UI_Menu.OnButton");
			WebViewObject view = game.Find<WebViewObject>();
			Assert.Equal(NetworkManager.APP_HOST + "news", view.url);
			Assert.True(view.visibility);
			// This stands for the page asking to close through its JavaScript bridge.
			view.CallFromJS("close:");
			Engine.Run(2);
			Assert.Null(game.Find<WebViewObject>());
		}
	}
}
